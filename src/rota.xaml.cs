/*
 * A staff member picks a date range on this page and is sent to a shifts page for that range, or
 * to a requests page. The constructor that takes an ID and name fills in the staff name and a
 * default one-week range. It then asks the server for the rota publish date. HandleReturn stores
 * that date and clamps both pickers to it. The two date-selected handlers keep From no later than
 * To and both no later than the publish date. Search_Tapped passes the range, ID and name on to
 * the shifts page.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace EmployeeRota.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class rota : ContentPage
    {

        String m_szID = "-1";
        String m_szName = "";
        /// <summary>
        /// Starts a year ahead, so the publish-date clamps leave the pickers alone until the server
        /// supplies the real date.
        /// </summary>
        System.DateTime dtPublish = System.DateTime.Today.AddYears(1);

        public rota()
        {
            InitializeComponent();
        }

        public rota(String szID, String szName)
        {
            m_szID = "-1";
            m_szName = "";
            dtPublish = System.DateTime.Today.AddYears(1);

            InitializeComponent();
            BrandPage();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            m_szID = szID;
            m_szName = szName;
            lblStaffName.Text = szName;

            DateTime dtNow = DateTime.Now;



            DateFrom.Date = dtNow.Date;
            // The default range covers seven days: opened on the 10th, it shows the 10th through
            // the 16th.
            DateTo.Date = dtNow.Date.AddDays(6);

            // HandleReturn receives the reply and HandleFail is passed as the failure handler.
            App.mp.CallServerFunctionRetry("GetSQLData?TID=60144&szSQL=" + App.Encrypt("select RotaPublishDate from TEMPLATE_60144"), false, HandleReturn, HandleFail, true);
            //also get the template publish date
            
        }

        public void BrandPage()
        {
            lblCompany.Text = App.mp.m_szName;

            btnRequest.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnSearch.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        }

        public bool HandleFail(FailData fd)
        {
            // Not much to do here.
            this.DisplayAlert("Communications Problem", "Server not found", "Close");
            return (true);
        }

        public bool HandleReturn(String szIn)
        {
            if (szIn == null)
                return (true);


            String[][] aResults = App.mp.getReturnedRows(szIn);

            if (aResults.Length < 1)
                return (true);

            // Only the first column of the first returned row is used. For example, a publish date
            // of the 12th turns a 10th–16th range into 10th–12th.
            dtPublish = System.DateTime.Parse(aResults[0][0]);


            //set the min/max for the dates
            lblPublish.Text = "Rota has been published up to " + dtPublish.ToString("dd/MM/yyyy");

            if (dtPublish < DateFrom.Date)
            {
                DateFrom.Date = dtPublish;
            }

            if (dtPublish < DateTo.Date)
            {
                DateTo.Date = dtPublish;
            }




            return (true);

        }

        void Back_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
            return;
        }

        private void Search_Tapped(System.Object sender, System.EventArgs e)
        {
            // The start is set to midnight and the end to the last second of its day, so the whole
            // of both days is included.
            String szFrom = DateFrom.Date.Value.ToString("yyyy-MM-dd 00:00:00");
            String szTo = DateTo.Date.Value.ToString("yyyy-MM-dd 23:59:59");

            //check to date is not before from date
            if (DateTo.Date < DateFrom.Date)
            {
                this.DisplayAlert("Warning", "End date cannot be before start date", "Close");
                return;
            }

            Navigation.PushAsync(new shifts(szFrom, szTo, m_szID, m_szName));

        }

        private void DateTo_DateSelected(System.Object sender, DateChangedEventArgs e)
        {
            // The two dates are put in order before the publish-date clamps run, so both end up on
            // or before the publish date.
            if (DateTo.Date < DateFrom.Date)
            {
                DateFrom.Date = DateTo.Date;
            }

            if (dtPublish < DateFrom.Date)
            {
                DateFrom.Date = dtPublish;
            }

            if (dtPublish < DateTo.Date)
            {
                DateTo.Date = dtPublish;
            }

        }

        private void DateFrom_DateSelected(System.Object sender, DateChangedEventArgs e)
        {
            //set end date to start date if end date is before start date
            if (DateTo.Date < DateFrom.Date)
            {
                DateTo.Date = DateFrom.Date;
                
            }

            if (dtPublish < DateFrom.Date)
            {
                DateFrom.Date = dtPublish;
            }

            if (dtPublish < DateTo.Date)
            {
                DateTo.Date = dtPublish;
            }


        }

        private void btnRequest_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new requests(m_szID, m_szName));
        }
    }
    
}
