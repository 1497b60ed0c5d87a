namespace EmployeeRota.Views;

public partial class AboutPage : ContentPage
{
    public AboutPage()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
    }

    // The service version is known only after a login, so the labels are filled each time the tab shows.
    protected override void OnAppearing()
    {
        base.OnAppearing();
        lblCompany.Text = App.mp.m_szName;
        lblVersion.Text = "App version " + App.mp.m_szID;
        lblServiceVersion.Text = "Service version " + App.m_szServiceVer;
    }
}
