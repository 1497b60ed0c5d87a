/*
 * Login page that checks an employee number and PIN against server data. Entering the password or
 * tapping login clears App.szAreaRows, disables the inputs and asks the server for its version.
 * HandleVer reads the version and customer from the reply, then queries the employee's row by
 * employee number. HandleReturn compares the typed password with that row's fourth column and
 * opens the main page on a match. Each failure path re-enables the inputs, and the last user name
 * is shared through App.mp and Preferences.
 */
using Camera.MAUI;
using Microsoft.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;

namespace EmployeeRota.Views
{
    public partial class login : ContentPage
    {
        /// <summary>
        /// Rows from the employee query, with columns in query order: DOC_ID, surname, first name,
        /// then the stored PIN.
        /// </summary>
        private string[][] szTypeRows;

        public login()
        {
            InitializeComponent();
            BrandPage();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            // see if we have a default user
            if (Preferences.Default.ContainsKey("User"))
            {
                // A saved user replaces whatever name App.mp already held; with none saved, that
                // value is kept.
                App.mp.m_szLastUser = Preferences.Default.Get<string>("User", "");
            }

            tbName.Text = App.mp.m_szLastUser;
            // Pressing return in the password box starts the same sequence as Login_Tapped.
            tbPassword.Completed += (sender, e) =>
            {
                App.szAreaRows = new();
                App.mp.CallServerFunctionRetry("GetVersion", false, (result) => HandleVer(result), (result) => HandleFail(result), true);
                tbName.IsEnabled = false;
                tbPassword.IsEnabled = false;
                // The inputs stay disabled until HandleFail or HandleReturn turns them back on, so
                // a second request can't start while one is pending.
                btnLogin.IsEnabled = false;
            };
        }

        public void BrandPage()
        {
            lblCompany.Text = App.mp.m_szName;
            btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnLogin.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        }

        void Back_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        public void SetMainPage(string szID, string szName)
        {
            Navigation.PushAsync(new main(szID, szName) { Title = "Main", IconImageSource = "tab_feed.png" });
        }

        void Login_Tapped(System.Object sender, System.EventArgs e)
        {
            App.szAreaRows = new();
            App.mp.CallServerFunctionRetry("GetVersion", false, (result) => HandleVer(result), (result) => HandleFail(result), true);
            tbName.IsEnabled = false;
            tbPassword.IsEnabled = false;
            btnLogin.IsEnabled = false;
        }

        public bool HandleVer(string szIn)
        {
            if (szIn != null)
            {

                // The reply is split on ";;;": for "x;;;2.1;;;C1;;;", iPos0=1 and iPos1=7 give the
                // version "2.1", and iPos2=12 gives the customer "C1".
                int iPos0 = szIn.IndexOf(";;;");
                if (iPos0 >= 0)
                {
                    int iPos1 = szIn.IndexOf(";;;", iPos0 + 3);
                    if (iPos1 >= 0)
                    {
                        App.m_szServiceVer = szIn.Substring(iPos0 + 3, iPos1 - iPos0 - 3);
                        Preferences.Set("Ver", App.m_szServiceVer);

                        int iPos2 = szIn.IndexOf(";;;", iPos1 + 3);

                        // Without a third delimiter the customer keeps its previous value, and
                        // login still goes on.
                        if (iPos2 >= 0)
                        {
                            App.m_szCustomer = szIn.Substring(iPos1 + 3, iPos2 - iPos1 - 3);
                        }

                        // Doubling single quotes keeps the typed name inside the SQL string
                        // literal, and the query text is passed through App.Encrypt before
                        // sending.
                        App.mp.CallServerFunctionRetry("GetSQLData?TID=1006&szSQL=" + App.Encrypt("select DOC_ID, CARERSSurname, CARERSFirstName, CARERSDefaultProbe from TEMPLATE_1006 where CARERSFORMERRESIDENT<>1 and CARERSEmployeeNo='" + (tbName.Text ?? "").Replace("'", "''") + "'"), false, (result) => HandleReturn(result), (result) => HandleFail(result), true);
                        return true;
                    }
                }
            }
            // A null reply, or one without the first two delimiters, is treated as a
            // communications failure.
            return HandleFail(null);
        }

        public bool HandleFail(FailData fd)
        {
            // The FailData argument is not read, so every failure shows the same message.
            DisplayAlert("Communications Problem", "Server not found", "Close");
            tbName.IsEnabled = true;
            tbPassword.IsEnabled = true;
            btnLogin.IsEnabled = true;
            return true;
        }

        public bool HandleReturn(string szIn)
        {
            if (szIn != null)
            {
                // When no row comes back, control falls through to the "not recognised" alert
                // below.
                szTypeRows = App.mp.getReturnedRows(szIn);
                if (szTypeRows.Length > 0)
                {
                    string szCorrectPassword = szTypeRows[0][3];

                    // An empty stored PIN is rejected before any comparison, so a blank password
                    // can't match it.
                    if (szCorrectPassword == "")
                    {
                        DisplayAlert("Password Authority", "PIN has not been set - Please check your details are correct and try again", "OK");
                        tbName.IsEnabled = true;
                        tbPassword.IsEnabled = true;
                        btnLogin.IsEnabled = true;
                        return true;
                    }

                    if (tbPassword.Text == szCorrectPassword)
                    {
                        // The name is stored both in Preferences and in m_szLastUser, so the next
                        // launch pre-fills it.
                        Preferences.Default.Set("User", App.mp.m_szLastUser = tbName.Text);
                        tbPassword.Text = "";

                        Waiter.start();
                        tbName.IsEnabled = false;
                        tbPassword.IsEnabled = false;
                        btnLogin.IsEnabled = false;
                        // The ID comes from DOC_ID, and the display name is the first name
                        // followed by the surname.
                        SetMainPage(szTypeRows.First()[0], szTypeRows[0][2] + " " + szTypeRows[0][1]);

                        // PushAsync is not awaited, so the token is created while navigation may
                        // still be in progress.
                        App.mp.CreateToken();
                        return true;
                    }
                }
            }
            DisplayAlert("Password Authority", "Either your username or password has not been recognised - Please check your details are correct and try again", "OK");
            tbName.IsEnabled = true;
            tbPassword.IsEnabled = true;
            btnLogin.IsEnabled = true;
            return true;

        }

        /// <summary>
        /// Any input Int32.Parse rejects, such as null or "12a", yields 0 instead of throwing.
        /// </summary>
        int Int32Parse(string szIn)
        {
            try
            {
                return Int32.Parse(szIn);
            }
            catch
            {
                return 0;
            }
        }
    }
}
