/*
 * The start page shows the customer branding from App.mp and opens login when tapped. It registers
 * itself as App.homePage, which Waiter's timeout pops back to.
 */
namespace EmployeeRota.Views;

public partial class home : ContentPage
{
    public home()
    {
        InitializeComponent();
        App.homePage = this;
        BrandPage();
        NavigationPage.SetHasNavigationBar(this, false);
    }

    public void BrandPage()
    {
        lblCompany.Text = App.mp.m_szName;
        lblFrontText.Text = App.mp.m_szfronttext;
        // An empty image name keeps whatever the page's markup sets.
        if (App.mp.m_szfrontimage != "") imgFront.Source = App.mp.m_szfrontimage;
        btnLogin.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
    }

    private void Login_Tapped(object sender, EventArgs e)
    {
        Navigation.PushAsync(new login());
    }
}
