/*
 * Shows a staff member's name and a start-date picker, and on search opens a holiday report for
 * that staff ID and date. The two-argument constructor brands the page from App.mp, hides
 * navigation, and stores the ID and name that Search_Tapped passes on.
 */
namespace EmployeeRota.Views;

using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class holidays : ContentPage
{
    /// <summary>
    /// Stays "-1" when the parameterless constructor is used.
    /// </summary>
    private string m_szID = "-1";
    private string m_szName = "";

    public holidays()
    {
        InitializeComponent();
    }

    public holidays(string szID,string szName)
    {
        InitializeComponent();
        // Must follow InitializeComponent, since it sets properties on the page's controls.
        BrandPage();
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);

        m_szID = szID;
        m_szName = szName;
        lblStaffName.Text = szName;

        DateTime DT = DateTime.Now;
        // The picker starts at today's date.
        DateFrom.Date = DT.Date;
    }

    public void BrandPage()
    {
        lblCompany.Text = App.mp.m_szName;
        btnSearch.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
    }

    #region Network Comms

    public bool HandleFail(FailData fd)
    {
        DisplayAlert("Communications Problem", "Server not found", "Close");
        // Returns true whatever the failure data holds.
        return true;
    }

    #endregion

    #region Toolbar

    private void Back_Tapped(object sender, EventArgs e)
    {
        Navigation.PopAsync();
    }

    #endregion

    private void Search_Tapped(object sender, EventArgs e)
    {
        //  This will return all holidays for selected staff...
        string szDT = DateFrom.Date.Value.ToString("yyyy-MM-dd 00:00:00");

        Navigation.PushAsync(new holidayreport(szDT,m_szID,m_szName));
    }

}
