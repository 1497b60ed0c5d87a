/*
 * Collects an employee's leave dates and handover details and sends them to the server as an
 * encrypted leave message. The constructor asks the server for the employee's dependents, and
 * HandleReturn1006 fills the pickers from the reply. The toggle handlers show or hide follow-up
 * questions, and AllowSend checks every visible question before Save_Tapped builds the record.
 * Cover_Tapped must get an "OK" reply through HandleCover, which sets CoverOK, before saving is
 * allowed. Any change to either date clears CoverOK again.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.Shapes;

namespace EmployeeRota.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class broganleaveaddmessage : ContentPage
    {
        /// <summary>
        /// Employee id sent in every server query; stays "-1" when the parameterless constructor is
        /// used.
        /// </summary>
        string m_szID = "-1";
        string m_szName = "";
        /// <summary>
        /// List page that is refreshed through FindMessages after a successful save; null under the
        /// parameterless constructor.
        /// </summary>
        broganleavemessages m_msgs;
        string[][] szEmployeeDetails;
        /// <summary>
        /// Parallel to the items of tbMobileGivenTo: entry i is the id for picker item i, and entry
        /// 0 is "0" for the "Please select..." item.
        /// </summary>
        List<string> PhoneGivenID = new List<string>();
        /// <summary>
        /// Parallel to the items of tbPhoneRedirectedTo, with "0" at index 0.
        /// </summary>
        List<string> PhoneRedirectID = new List<string>();
        /// <summary>
        /// Parallel to the items of tbWorkHandedTo, with "0" at index 0.
        /// </summary>
        List<string> WorkRedirectID = new List<string>();
        /// <summary>
        /// True only after HandleCover receives an "OK" reply for the current dates; cleared by
        /// either date handler.
        /// </summary>
        bool CoverOK;

        /// <summary>
        /// Only builds the UI; no branding, dependents or owning message list are set up, so saving
        /// from this instance has no list to refresh.
        /// </summary>
        public broganleaveaddmessage()
        {
            
            InitializeComponent();
        }

        

        public broganleaveaddmessage(string szID, string szName, broganleavemessages msgs)
        {
            InitializeComponent();
            BrandPage();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            m_szID = szID;
            m_szName = szName;
            m_msgs = msgs;
            lblStaffName.Text = szName;
            HolidayFrom.IsVisible = true;
            HolidayTo.IsVisible = true;
            hfrom.IsVisible = true;
            hto.IsVisible = true;
            // The dependents reply arrives in HandleReturn1006; failures go to HandleFail.
            App.mp.CallServerFunctionRetry("GetEvretorDependents?empID="+m_szID, false, HandleReturn1006, HandleFail, true);
        }

        public void BrandPage()
        {
            lblCompany.Text = App.mp.m_szName;
            btnSave.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnCover.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnCover.TextColor = Color.FromArgb(App.mp.m_szTextColour);
        }
        public bool HandleReturn1006(string szIn)
        {
            // Every picker gets "Please select..." at index 0, and the matching id list gets "0",
            // so SelectedIndex indexes both the picker and its id list.
            tbMobileGivenTo.Items.Add("Please select...");
            tbMobileGivenTo.SelectedIndex = 0;
            tbPhoneRedirectedTo.Items.Add("Please select...");
            tbPhoneRedirectedTo.SelectedIndex = 0;
            tbWorkHandedTo.Items.Add("Please select...");
            tbWorkHandedTo.SelectedIndex = 0;

            PhoneGivenID.Add("0");
            PhoneRedirectID.Add("0");
            WorkRedirectID.Add("0");

            // With a null reply, the pickers keep only the placeholder entry.
            if (szIn != null)
            {
                szEmployeeDetails = App.mp.getReturnedRows(szIn);
                string szDepends = "";
                int n = 0;
                foreach (string[] ss in szEmployeeDetails)
                {
                    szDepends += ss[0] + ss[1] + ss[2] + "\r\n";
                    // Row index 1 appears in lblDependents but is left out of all three pickers
                    // and id lists, so picker positions stay aligned with the id lists rather than
                    // with the rows.
                    if (n != 1)
                    {
                        // Columns 1 and 2 are joined with no separator for the display text, and
                        // column 3 is the id used on save.
                        tbMobileGivenTo.Items.Add(ss[1] + ss[2]);
                        tbPhoneRedirectedTo.Items.Add(ss[1] + ss[2]);
                        tbWorkHandedTo.Items.Add(ss[1] + ss[2]);
                        PhoneGivenID.Add(ss[3]);
                        PhoneRedirectID.Add(ss[3]);
                        WorkRedirectID.Add(ss[3]);
                    }
                    n++;
                }
                lblDependents.Text = szDepends;
            }

            // Yes/No pickers are ordered placeholder 0, Yes 1, No 2; the toggle handlers and the
            // SelectedIndex - 1 encoding in Save_Tapped depend on this order.
            swMobile.Items.Add("Please select...");
            swMobile.SelectedIndex = 0;
            swMobile.Items.Add("Yes");
            swMobile.Items.Add("No");

            // All follow-up questions start hidden until a toggle handler reveals them.
            tbMobileGivenTo.IsVisible = false;
            lblMobileGivenTo.IsVisible = false;
            tbPhoneRedirectedTo.IsVisible = false;
            lblPhoneRedirectedTo.IsVisible = false;

            swIwillhandle.Items.Add("Please select...");
            swIwillhandle.Items.Add("Yes");
            swIwillhandle.Items.Add("No");
            swIwillhandle.IsVisible = false;
            swIwillhandle.SelectedIndex = 0;
            lblIwillhandle.IsVisible = false;
            
            swCar.Items.Add("Please select...");
            swCar.SelectedIndex = 0;
            swCar.Items.Add("Yes");
            swCar.Items.Add("No");
            tbCar.IsVisible = false;
            tbCarKeys.IsVisible = false;
            lblCar.IsVisible = false;
            lblCarKeys.IsVisible = false;

            swLaptop.Items.Add("Please select...");
            swLaptop.SelectedIndex = 0;
            swLaptop.Items.Add("Yes");
            swLaptop.Items.Add("No");
            tbLaptop.IsVisible = false;
            lblLaptop.IsVisible = false;
            return true;
        }

        public bool HandleFail(FailData fd)
        {
            // Re-enables saving, which Save_Tapped disabled, so the user can retry. This handler
            // also serves the dependents and cover queries.
            btnSave.IsEnabled=true;
            DisplayAlert("Communications Problem", "Server not found", "Close");
            return true;
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Each visible picker left on index 0 and each visible empty text box blocks the send.
        /// Hidden controls are skipped. The cover check comes last and applies even when everything
        /// else is filled. Only the first problem found is reported.
        /// </summary>
        private bool AllowSend()
        {
            if (tbMobileGivenTo.IsVisible == true && tbMobileGivenTo.SelectedIndex == 0)
            {
                DisplayAlert("Incorrect selection", "You must select who is to receive your mobile phone", "Close");
                return false;
            }
            if (tbPhoneRedirectedTo.IsVisible == true && tbPhoneRedirectedTo.SelectedIndex == 0)
            {
                DisplayAlert("Incorrect selection", "You must select who your phone is to be redirected to", "Close");
                return false;
            }
            if (tbWorkHandedTo.IsVisible == true && tbWorkHandedTo.SelectedIndex == 0)
            {
                DisplayAlert("Incorrect selection", "You must select who your work is to be handed to", "Close");
                return false;
            }
            if (swMobile.IsVisible == true && swMobile.SelectedIndex == 0)
            {
                DisplayAlert("Incorrect selection", "You must select if you have a mobile phone", "Close");
                return false;
            }
            if (swIwillhandle.IsVisible == true && swIwillhandle.SelectedIndex == 0)
            {
                DisplayAlert("Incorrect selection", "You must select if you are to handle your calls while you are away", "Close");
                return false;
            }
            if (swCar.IsVisible == true && swCar.SelectedIndex == 0)
            {
                DisplayAlert("Incorrect selection", "You must select if you have a car", "Close");
                return false;
            }
            if (swLaptop.IsVisible == true && swLaptop.SelectedIndex == 0)
            {
                DisplayAlert("Incorrect selection", "You must select if you have a laptop", "Close");
                return false;
            }
            if (tbCar.IsVisible == true)
            {
                if (tbCar.Text == null || tbCar.Text == "")
                {
                    DisplayAlert("Incorrect selection", "You must indicate where your car will be left", "Close");
                    return false;
                }
            }
            if (tbCarKeys.IsVisible == true)
            {
                if (tbCarKeys.Text == null || tbCarKeys.Text == "")
                {
                    DisplayAlert("Incorrect selection", "You must indicate where your car keys will be left", "Close");
                    return false;
                }
            }
            if (tbLaptop.IsVisible == true)
            {
                if (tbLaptop.Text == null || tbLaptop.Text == "")
                {
                    DisplayAlert("Incorrect selection", "You must indicate where your laptop will be left", "Close");
                    return false;
                }
            }
            // Forces a successful Cover_Tapped check after the last date change.
            if (!CoverOK)
            {
                DisplayAlert("Incorrect selection", "You must confirm cover staff have no holiday or time off", "Close");
                return false;
            }
            return true;
        }

        private void Save_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (AllowSend())
                {
                    string szData = "";
                    // Fields are joined with ";;;", including a trailing one. Yes/No answers
                    // become SelectedIndex - 1, so Yes=0 and No=1, and a hidden picker still on
                    // its placeholder gives -1. A hidden id picker contributes "0". Null text from
                    // a hidden box concatenates as an empty string.
                    szData = (swMobile.SelectedIndex - 1).ToString() + ";;;" + (swIwillhandle.SelectedIndex-1).ToString() + ";;;" + PhoneGivenID[tbMobileGivenTo.SelectedIndex] + ";;;" + PhoneRedirectID[tbPhoneRedirectedTo.SelectedIndex] + ";;;" + (swCar.SelectedIndex - 1).ToString() + ";;;" + tbCar.Text + ";;;" + tbCarKeys.Text + ";;;" + (swLaptop.SelectedIndex - 1).ToString() + ";;;" + tbLaptop.Text + ";;;" + WorkRedirectID[tbWorkHandedTo.SelectedIndex] + ";;;";
                    // Dates use the "yyyy-MM-dd HH:mm:ss" pattern, TimeLogged is the device's
                    // local time, and only the record itself is encrypted.
                    App.mp.CallServerFunctionRetry("SendEvretorLeaveMessage?nID=" + m_szID + "&dtFrom=" + HolidayFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&dtTo=" + HolidayTo.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&TimeLogged=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&Record=" + App.Encrypt(szData), false, HandleReturn, HandleFail, true);
                    // Disabled after the request is issued to stop duplicate sends; HandleReturn
                    // or HandleFail turn it back on.
                    btnSave.IsEnabled = false;
                }
            }
            catch(Exception ex)
            {
                DisplayAlert("Problem sending message", ex.Message, "Close");
            }
        }

        public bool HandleReturn(string szIn)
        {
            // Any reply other than the exact string "Error" counts as success.
            if (szIn != "Error")
            {
                // Refreshes the calling list before leaving so the new message appears there.
                m_msgs.FindMessages();
                Navigation.PopAsync();
            }
            else
            {
                btnSave.IsEnabled = true;
                DisplayAlert("Communications Problem", "Web Service Error", "Close");
            }
            return true;
        }

        private void DateTo_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Changing dates invalidates an earlier cover check.
            CoverOK = false;
            // Keeps To on or after From by pulling From back to the new To date.
            if(HolidayTo.Date < HolidayFrom.Date)
                HolidayFrom.Date = HolidayTo.Date;
        }

        private void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
        {
            CoverOK = false;
            // Here the new From date pushes To forward instead.
            if (HolidayTo.Date < HolidayFrom.Date)
                HolidayTo.Date = HolidayFrom.Date;
        }

        private void swMobile_Toggled(object sender, EventArgs e)
        {
            if (swMobile.SelectedIndex == 1)
            {
                swIwillhandle.IsVisible = true;
                swIwillhandle.SelectedIndex = 0;
                lblIwillhandle.IsVisible = true;
                tbMobileGivenTo.IsVisible = false;
                lblMobileGivenTo.IsVisible = false;
                tbPhoneRedirectedTo.IsVisible = false;
                lblPhoneRedirectedTo.IsVisible = false;
            }
            else
            if (swMobile.SelectedIndex == 2)
            {
                swIwillhandle.IsVisible = false; 
                swIwillhandle.SelectedIndex = 0;
                lblIwillhandle.IsVisible = false;
                tbMobileGivenTo.IsVisible = false;
                lblMobileGivenTo.IsVisible = false;
                tbPhoneRedirectedTo.IsVisible = true;
                lblPhoneRedirectedTo.IsVisible = true;
            }
            else
            {
                swIwillhandle.IsVisible = false;
                swIwillhandle.SelectedIndex = 0;
                lblIwillhandle.IsVisible = false;
                tbMobileGivenTo.IsVisible = false;
                lblMobileGivenTo.IsVisible = false;
                tbPhoneRedirectedTo.IsVisible = false;
                lblPhoneRedirectedTo.IsVisible = false;
            }
        }

        private void swIwillhandle_Toggled(object sender, EventArgs e)
        {
            // Only No (2) asks who receives the mobile phone; Yes and the placeholder hide that
            // picker.
            if (swIwillhandle.SelectedIndex == 1)
            {
                tbMobileGivenTo.IsVisible = false;
                lblMobileGivenTo.IsVisible = false;
            }
            else
            if (swIwillhandle.SelectedIndex == 2)
            {
                tbMobileGivenTo.IsVisible = true;
                lblMobileGivenTo.IsVisible = true;
            }
            else
            {
                tbMobileGivenTo.IsVisible = false;
                lblMobileGivenTo.IsVisible = false;
            }
        }

        private void swCar_Toggled(object sender, EventArgs e)
        {
            // Only Yes shows the car and car-keys location boxes; No or the placeholder hides
            // them, so AllowSend skips them.
            if (swCar.SelectedIndex == 1)
            {
                tbCar.IsVisible = true;
                tbCarKeys.IsVisible = true;
                lblCar.IsVisible = true;
                lblCarKeys.IsVisible = true;
            }
            else
            {
                tbCar.IsVisible = false;
                tbCarKeys.IsVisible = false;
                lblCar.IsVisible = false;
                lblCarKeys.IsVisible = false;
            }
        }

        private void swLaptop_Toggled(object sender, EventArgs e)
        {
            // Only Yes shows the laptop location box.
            if (swLaptop.SelectedIndex == 1)
            {
                tbLaptop.IsVisible = true;
                lblLaptop.IsVisible = true;
            }
            else
            {
                tbLaptop.IsVisible = false;
                lblLaptop.IsVisible = false;
            }
        }

        private void Cover_Tapped(object sender, EventArgs e)
        {
            // The span is the To date plus one day minus the From date. A single day (From = To)
            // gives 24 hours, which is under 26, so nSingle=1. From the 1st to the 2nd gives 48
            // hours, so nSingle=0.
            if ((HolidayTo.Date + new TimeSpan(1, 0, 0, 0) - HolidayFrom.Date) < new TimeSpan(26, 0, 0))
            {
                App.mp.CallServerFunctionRetry("GetEvretorLeaveCover?nID=" + m_szID + "&dtFrom=" + HolidayFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&dtTo=" + HolidayTo.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&nSingle=1", false, HandleCover, HandleFail, true);
            }
            else
            {
                App.mp.CallServerFunctionRetry("GetEvretorLeaveCover?nID=" + m_szID + "&dtFrom=" + HolidayFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&dtTo=" + HolidayTo.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&nSingle=0", false, HandleCover, HandleFail, true);
            }
        }

        public bool HandleCover(string szIn)
        {
            // The reply counts as success only if its first two characters are "OK"; shorter
            // replies fall through to the row parsing.
            if (szIn.Length>=2 && szIn.Substring(0,2)=="OK")
            {
                DisplayAlert("No problems with allocation", "Please continue", "Close");
                CoverOK = true;
            }
            else
            {
                // Otherwise each returned row's first two columns are shown as "a - b" lines.
                // CoverOK is left unchanged here, so a date change is still the only thing that
                // clears it.
                string[][] szCoverDetails = App.mp.getReturnedRows(szIn);
	            string szDates="";
	            foreach (string[] ss in szCoverDetails)
	            {
		            szDates += ss[0] + " - " + ss[1] + "\r\n";
	            }
		        DisplayAlert("Unable to process allocation",szDates,"Close");  
            }
	        return true;
        }
    }
}
