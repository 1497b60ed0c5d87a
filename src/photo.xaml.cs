/*
 * Camera page for an addexpense page: it starts the first camera once the view lists its cameras.
 * A taken photo is copied into memory, saved on the parent as Base64 in m_Expense and shown in its
 * image, then the page closes.
 */
using Camera.MAUI;

namespace EmployeeRota.Views;

public partial class photo : ContentPage
{
    private addexpense m_prnt;

    public photo(addexpense prnt)
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        App.photoPage = this;
        m_prnt = prnt;
        btnTake.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
    }

    private async void CameraView_CamerasLoaded(object sender, EventArgs e)
    {
        if (cameraView.Cameras.Count > 0)
        {
            cameraView.Camera = cameraView.Cameras.First();
            await cameraView.StartCameraAsync();
        }
    }

    private async void Take_Tapped(object sender, EventArgs e)
    {
        Stream stream = await cameraView.TakePhotoAsync();
        // No photo, as before the camera starts: the page stays open.
        if (stream == null) return;

        byte[] bytes;
        using (MemoryStream ms = new MemoryStream())
        {
            await stream.CopyToAsync(ms);
            bytes = ms.ToArray();
        }
        stream.Dispose();

        m_prnt.m_Expense = Convert.ToBase64String(bytes);
        // The factory builds a new stream from the bytes on each load, since the camera stream is
        // already disposed.
        m_prnt.image.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
        await Navigation.PopAsync();
    }
}
