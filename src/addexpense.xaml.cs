/*
 * Lets a user record one expense for a given staff member and post it to the server. The
 * constructor stores the staff id, name and parent list page, then requests that employee's work
 * groups, which HandleReturnWG loads into the WG picker while keeping the rows for later lookup.
 * Save_Tapped packs the form into a key:::value;;; string, maps the picked name back to its row id
 * and posts the encrypted result. On success HandleReturn refreshes the parent list and closes
 * this page.
 */
using System;
using Microsoft.Maui.Controls;
using System.ComponentModel;
using Camera.MAUI;

namespace EmployeeRota.Views
{
    public partial class addexpense : ContentPage
    {
        expenses m_prnt;
        /// <summary>
        /// Rows of id and name from the work-group reply; null until HandleReturnWG succeeds.
        /// </summary>
        string[][] szTypeRows;
        string m_szID = "-1";

        string m_szName = "";

        byte[] bts = new byte[0];

      

        /// <summary>
        /// Sent as the image field on save; public and empty until set from outside this class.
        /// </summary>
        public string m_Expense = "";


        public addexpense(string szID, string szName, expenses prnt)
        {
            InitializeComponent();
            BrandPage();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

             m_szID = szID;
             m_szName = szName;
            m_prnt =prnt;
            lblStaffName.Text = szName;

            App.mp.CallServerFunctionRetry("GetBaseWorkGroupExp?empID=" + m_szID, false, HandleReturnWG, HandleFail, true);
        }

        public void BrandPage()
        {
            lblCompany.Text = App.mp.m_szName;

            btnSave.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
            btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);

            btnAddPhoto.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// This page is handed to the photo page, which receives a reference to it.
        /// </summary>
        private async void Photo_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new photo(this));

        }

        private void Save_Tapped(object sender, EventArgs e)
        {

            try
            {
                string szCompleted = "0";
                if(Enhancement.IsToggled)
                {
                    szCompleted = "1";
                }

                // Value is stored in pence, e.g. pounds "12" and pence "5" give 12 * 100 + 5 =
                // 1205.
                int nValue = App.mp.Int32Parse(ValuePounds.Text) * 100 + App.mp.Int32Parse(ValuePence.Text);

                // Each field is written as name:::value and ended with ;;;, so values containing
                // those markers would break the record's layout.
                string szIn = "ExpensesEmployeeDescription:::" + Description.Text + ";;;";
                szIn = szIn + "ExpensesEmployeeReason:::" + Reason.Text + ";;;";
                // The date is always sent in the fixed yyyy-MM-dd HH:mm:ss format.
                szIn = szIn + "ExpensesEmployeeDateRecieved:::" + DateFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + ";;;";
                szIn = szIn + "ExpensesEmployeeMileage:::" + App.mp.Int32Parse(Mileage.Text).ToString() + ";;;";
                szIn = szIn + "ExpensesEmployeeApproved:::" + szCompleted + ";;;";
                szIn = szIn + "ExpensesEmployeeRefId:::" + m_szID + ";;;";
                szIn = szIn + "ExpensesEmployeeValue:::" + nValue.ToString() + ";;;";

         



                string szTypeID = "0";

                if (WG.SelectedIndex >= 0)
                {
                    // Finds the id by matching display names, so with duplicate names the last
                    // match wins, and no match leaves the id as "0".
                    foreach (string[] row in szTypeRows)
                    {
                        if (row[1] == WG.Items[WG.SelectedIndex])
                        {
                            szTypeID = row[0];
                        }
                    }
                }

                szIn = szIn + "ExpensesEmployeeClientId:::" + szTypeID + ";;;";
                szIn = szIn + "ExpensesEmployeeImage:::" + m_Expense+ ";;;";

                // post record
                App.mp.CallServerFunctionRetry("AddExpensesData?TID=60148&szSQL=" + App.Encrypt(szIn) + "&name="+ App.Encrypt(m_szName), false, HandleReturn, HandleFail, false);

            }
            catch (Exception ex)
            {
                // Any exception while building or sending the record ends up here.
                _ = DisplayAlert("Problem sending expenses", ex.Message, "Close");
            }


        }
        public bool HandleFail(FailData fd)
        {
            _ = DisplayAlert("Communications Problem", "Server not found", "Close");
            return (true);
        }

        public bool HandleReturn(string szIn)
        {
            // Any reply other than the literal "Error" counts as success.
            if (szIn != "Error")
            {
                m_prnt.Search();

                Navigation.PopAsync();
            }
            else
            {
                _ = DisplayAlert("Communications Problem", "Web Service Error", "Close");
            }

            return (true);
        }

        public bool HandleReturnWG(string szIn)
        {
            if (szIn != "Error")
            {
                szTypeRows = App.mp.getReturnedRows(szIn);

                foreach (string[] row in szTypeRows)
                {
                    WG.Items.Add(row[1]);
                }

                // The first work group is preselected so a save without touching the picker still
                // sends a real id rather than "0".
                if (szTypeRows.Length > 0)
                {
                    WG.SelectedIndex = 0;
                }
            }
            else
            {
                _ = DisplayAlert("Communications Problem", "Web Service Error", "Close");
            }

            return (true);
        }

    }
}
