// Stand-in for Camera.MAUI's CameraView: the phone's camera. It offers one camera once the view is
// on a page, and a photo is the image file that CAMERA_MAUI_PHOTO names, else a blank PNG.
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace Camera.MAUI;

public enum CameraResult { Success, AccessError, NoCameraSelected, NotInitiated }

public enum ImageFormat { JPEG, PNG }

public class CameraInfo
{
    public string Name { get; set; }
    public string DeviceId { get; set; }
}

public class CameraView : View
{
    bool started;

    public ObservableCollection<CameraInfo> Cameras { get; } = new();

    public CameraInfo Camera { get; set; }

    public event EventHandler CamerasLoaded;

    protected override void OnParentSet()
    {
        base.OnParentSet();
        if (Parent == null || Cameras.Count > 0) return;
        Cameras.Add(new CameraInfo { Name = "Back camera", DeviceId = "0" });
        Dispatcher.Dispatch(() => CamerasLoaded?.Invoke(this, EventArgs.Empty));
    }

    public Task<CameraResult> StartCameraAsync(Size size = default)
    {
        started = Camera != null;
        return Task.FromResult(started ? CameraResult.Success : CameraResult.NoCameraSelected);
    }

    public Task<CameraResult> StopCameraAsync()
    {
        started = false;
        return Task.FromResult(CameraResult.Success);
    }

    // Like the real camera, no photo until the camera has been started.
    public Task<Stream> TakePhotoAsync(ImageFormat imageFormat = ImageFormat.JPEG)
    {
        if (!started) return Task.FromResult<Stream>(null);
        string file = Environment.GetEnvironmentVariable("CAMERA_MAUI_PHOTO");
        Stream photo = string.IsNullOrEmpty(file)
            ? typeof(CameraView).Assembly.GetManifestResourceStream("blank.png")
            : File.OpenRead(file);
        return Task.FromResult(photo);
    }
}

public static class AppBuilderExtensions
{
    // The real package registers its platform handlers here; there is no platform to handle.
    public static MauiAppBuilder UseMauiCameraView(this MauiAppBuilder builder) => builder;
}
