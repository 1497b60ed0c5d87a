/*
 * Builds the staff member's home menu. The constructor stores the staff ID and name, hides the
 * navigation bar and brands the page. Each button's tap handler then pushes a page for its
 * feature, passing the same ID and name along. Branding reads shared settings on App.mp. For one
 * customer value it recolours, hides and re-lays the buttons into one column and returns early, so
 * the per-feature enable flags are never applied in that case. Two handlers also check that
 * customer value and open different pages for it.
 */
namespace EmployeeRota.Views;

public partial class main : ContentPage
{
    /// <summary>
    /// The default of "-1" lasts only until the constructor overwrites it; every handler passes the
    /// stored value unchanged to the page it pushes.
    /// </summary>
    private string m_szID = "-1";
    private string m_szName = "";
    public main(string szID, string szName)
	{
        InitializeComponent();
        BrandPage();

        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);

        m_szID = szID;
        m_szName = szName;

        lblStaffName.Text = szName;

        // Expenses are disabled when the service version parses below 1012, for example "1011".
        // This runs after BrandPage, so it can turn off a button that the portal flags left
        // enabled.
        if (App.mp.Int32Parse(App.m_szServiceVer) < 1012) { btnExpenses.IsEnabled = false; }
    }

    public void BrandPage()
    {
        lblCompany.Text = App.mp.m_szName;

        if (App.m_szCustomer == "Evretor") // temporary measure until we have a good brand solution
        {
            btnMessages.Source = "holidayrequests.png";
            btnClockings.Source = "leave.png";
            btnRota.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnExpenses.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnHolidays.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnMessages.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnClockings.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);

            btnRota.IsVisible = false;
            btnClockings.IsVisible = true;
            btnHolidays.IsVisible = true;
            btnMessages.IsVisible = true;
            btnExpenses.IsVisible = false;

            // The added star row gives the grid a fifth row, so Messages, Clockings, Holidays and
            // Back can each take rows one to four across both columns.
            Main.RowDefinitions.Add(new RowDefinition(new GridLength(1, GridUnitType.Star))); // fix for odd number of buttons
            Grid.SetColumn(btnMessages, 0); Grid.SetRow(btnMessages, 1); Grid.SetColumnSpan(btnMessages, 2);
            Grid.SetColumn(btnClockings, 0); Grid.SetRow(btnClockings, 2); Grid.SetColumnSpan(btnClockings, 2);
            Grid.SetColumn(btnHolidays, 0); Grid.SetRow(btnHolidays, 3); Grid.SetColumnSpan(btnHolidays, 2);
            Grid.SetColumn(btnBack, 0); Grid.SetRow(btnBack, 4); Grid.SetColumnSpan(btnBack, 2);

            return;
        }

        btnRota.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnExpenses.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnHolidays.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnMessages.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnClockings.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);

        // A zero flag disables its button but leaves it visible; any nonzero value leaves the
        // button as set in XAML.
        if (App.mp.m_nPortalRota == 0) { btnRota.IsEnabled = false; }
        if (App.mp.m_nPortalClockings == 0) { btnClockings.IsEnabled = false; } 
        if (App.mp.m_nPortalHolidayReport == 0) { btnHolidays.IsEnabled = false; }
        if (App.mp.m_nPortalMessages == 0) { btnMessages.IsEnabled = false; }
        if (App.mp.m_nPortalExpenses == 0) { btnExpenses.IsEnabled= false; }
    }

    private void Back_Tapped(object sender, EventArgs e)
    {
        // Pops back to the root of the navigation stack rather than just one page.
        Navigation.PopToRootAsync();
    }

    private void Rota_Tapped(object sender, EventArgs e)
    {
        Navigation.PushAsync(new rota(m_szID, m_szName) { Title = "Main", IconImageSource = "tab_feed.png" });
    }

    private void Clockings_Tapped(object sender, EventArgs e)
    {
        // Under the customer-specific branding this button shows the leave image, so it opens a
        // leave-messages page instead of clockings.
        if (App.m_szCustomer == "Evretor")
        {
            Navigation.PushAsync(new broganleavemessages(m_szID, m_szName) { Title = "Main", IconImageSource = "tab_feed.png" });
            return;
        }

        Navigation.PushAsync(new clockings(m_szID, m_szName) { Title = "Main", IconImageSource = "tab_feed.png" });
    }

    private void Holidays_Tapped(object sender, EventArgs e)
    {
        Navigation.PushAsync(new holidays(m_szID, m_szName) { Title = "Main", IconImageSource = "tab_feed.png" });
    }

    private void Messages_Tapped(object sender, EventArgs e)
    {
        // As with Clockings, the same customer check swaps in a different messages page, matching
        // the holiday-requests image set in BrandPage.
        if (App.m_szCustomer == "Evretor")
        {
            Navigation.PushAsync(new broganmessages(m_szID, m_szName) { Title = "Main", IconImageSource = "tab_feed.png" });
            return;
        }

        Navigation.PushAsync(new messages(m_szID, m_szName) { Title = "Main", IconImageSource = "tab_feed.png" });
    }

    private void Expenses_Tapped(object sender, EventArgs e)
    {
        Navigation.PushAsync(new expenses(m_szID, m_szName) { Title = "Main", IconImageSource = "tab_feed.png" });
    }
}
