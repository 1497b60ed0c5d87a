/*
 * Shows an employee's messages as a colour-coded grid and opens pages to add or view them. The
 * two-argument constructor brands the page, stores the employee id and name, and then asks the
 * server for messages. FindMessages and FindMessagesAndCheck send the same request; the second
 * also passes a message id, an action flag and an encrypted reason. Replies arrive at
 * HandleReturn, which rebuilds the panel from scratch, or at HandleFail, which shows an alert. The
 * stored id is used by every request and is passed to the add and view pages, which also receive
 * this page.
 */
using System;
using Microsoft.Maui.Graphics;

namespace EmployeeRota.Views
{
    public partial class broganmessages : ContentPage
    {
        /// <summary>
        /// Employee id sent with each request. It stays "-1" when the parameterless constructor is
        /// used, and any value that does not parse above zero blocks every server call with a
        /// warning.
        /// </summary>
        private string m_szID = "-1";
        private string m_szName = "";

        /// <summary>
        /// Builds the controls only, with no branding, stored employee or request, so the grid
        /// starts empty.
        /// </summary>
        public broganmessages()
        {
            InitializeComponent();
        }

        public broganmessages(string szID, string szName)
        {
            InitializeComponent();
            // BrandPage sets properties on the named controls, so it must run after
            // InitializeComponent.
            BrandPage();

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            m_szID = szID;
            m_szName = szName;

            lblStaffName.Text = szName;

            // Runs last so the request is sent with m_szID already set. Before that assignment the
            // id would still be "-1" and only the warning would show.
            FindMessages();
        }

        public void BrandPage()
        {
            lblCompany.Text = App.mp.m_szName;

            // m_szColour is parsed as a hex colour string. The same colour also fills the grid's
            // heading cells.
            btnSearch.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.mp.m_szColour);
            btnAdd.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.mp.m_szColour);
            btnBack.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.mp.m_szColour);
        }

        public bool HandleFail(FailData fd)
        {
            // The alert is not awaited, and true is returned whatever fd holds.
            DisplayAlert("Communications Problem", "Server not found", "Close");
            return true;
        }

        /// <summary>
        /// Pops this page off the navigation stack.
        /// </summary>
        private void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        public void FindMessages()
        {
            // Gate on the parsed id: zero, a negative value or the default -1 shows the warning
            // instead of calling the server.
            if (App.mp.Int32Parse(m_szID) > 0)
            {
                // Sends message id 0, check flag 0 and an encrypted single space as the reason, so
                // only the employee id varies between these calls.
                App.mp.CallServerFunctionRetry("EvretorMessageResponse?nID=" + m_szID + "&nMessID=0&bCheck=0&declinereason=" + App.Encrypt(" "), false, HandleReturn, HandleFail, true);
            }
            else
            {
                DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
            }
        }

        public void FindMessagesAndCheck(string messid, int act, string declinereason)
        {
            if (App.mp.Int32Parse(m_szID) > 0)
            {
                // Same request as FindMessages, but it carries the given message id, the act flag
                // as integer text and the encrypted reason. The reply also goes to HandleReturn,
                // so the grid is redrawn afterwards.
                App.mp.CallServerFunctionRetry("EvretorMessageResponse?nID=" + m_szID + "&nMessID=" + messid + "&bCheck=" + act + "&declinereason=" + App.Encrypt(declinereason), false, HandleReturn, HandleFail, true);
            }
            else
            {
                DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
            }
        }

        private void Search_Tapped(object sender, EventArgs e)
        {
            FindMessages();
        }

        private void Add_Tapped(object sender, EventArgs e)
        {
            // Passes this page along with the id and name, so the add page holds a reference back
            // to it.
            Navigation.PushAsync(new broganaddmessage(m_szID, m_szName, this));
        }

        public bool HandleReturn(string szIn)
        {
            // Cleared first, so a null reply or zero rows leaves the panel empty rather than
            // keeping the old grid.
            mainPanel.Children.Clear();

            if (szIn != null)
            {
                string[][] szDat = App.mp.getReturnedRows(szIn);
                if (szDat.Length > 0)
                {
                    // Data rows start at grid row 1 because row 0 holds the headings.
                    int nRow = 1;

                    Grid mg = new Grid();
                    // Layout updates are held until BatchCommit below, after all children have
                    // been added.
                    mg.BatchBegin();
                    mg.Margin = new Thickness(0);
                    mg.RowSpacing = 0;
                    mg.ColumnSpacing = 0;
                    mg.Padding = new Thickness(0);

                    RowDefinition r = new RowDefinition();
                    r.Height = new GridLength(1, GridUnitType.Star);
                    mg.RowDefinitions.Add(r);

                    string[] Headings = { "Holiday", "From", "To", "Status", "View" };

                    // Each heading adds one star-width column, giving five equal columns: four for
                    // data and one for the View button.
                    for (int i = 0; i < Headings.Length; i++)
                    {
                        StackLayout sp2 = new StackLayout();

                        Frame f2 = new Frame();
                        f2.HorizontalOptions = LayoutOptions.Fill;
                        f2.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.mp.m_szColour);
                        f2.BorderColor = Microsoft.Maui.Graphics.Colors.Black;
                        f2.Margin = new Thickness(1);
                        f2.Padding = new Thickness(10);

                        Label l2 = new Label();
                        l2.TextColor = Colors.Black;
                        l2.Margin = new Thickness(0);

                        ColumnDefinition mc = new ColumnDefinition();
                        mc.Width = new GridLength(1, GridUnitType.Star);
                        mg.ColumnDefinitions.Add(mc);

                        l2.VerticalTextAlignment = TextAlignment.Center;
                        l2.FontAttributes = FontAttributes.Bold;
                        l2.HorizontalTextAlignment = TextAlignment.Start;
                        l2.HorizontalOptions = LayoutOptions.FillAndExpand;

                        l2.Text = Headings[i];

                        f2.Content = l2;
                        sp2.Children.Add(f2);
                        mg.Children.Add(sp2);
                        Grid.SetRow(sp2, 0);
                        Grid.SetColumn(sp2, i);
                    }

                    // Each returned row becomes one grid row. Fields are read by index: field 4
                    // for every shown cell, and fields 5 through 9 when the row's View button is
                    // pressed.
                    foreach (var row in szDat)
                    {
                        r = new RowDefinition();
                        r.Height = new GridLength(1, GridUnitType.Star);
                        mg.RowDefinitions.Add(r);

                        int nCol = 0;
                        int nThisCol = 0;
                        string szMessID = "0";
                        string szMessType = "General Message";

                        foreach (var cell in row)
                        {
                            // The first field gets no cell of its own. It is only appended to the
                            // status text in column 3.
                            if (nCol == 0)
                            {
                                nCol++;
                            }
                            else
                            {
                                StackLayout sp = new StackLayout();

                                Label l = new Label();
                                l.TextColor = Colors.Black;
                                l.Margin = new Thickness(0);

                                Frame f = new Frame();
                                f.HorizontalOptions = LayoutOptions.Fill;

                                // Colour follows the status in field 4: Approved is green,
                                // Declined is red and anything else is gold. The View cell below
                                // repeats this test.
                                if (row[4] == "Approved")
                                {
                                    f.BackgroundColor = Colors.PaleGreen;
                                }
                                else if (row[4] == "Declined")
                                {
                                    f.BackgroundColor = Colors.PaleVioletRed;
                                }
                                else
                                {
                                    f.BackgroundColor = Colors.PaleGoldenrod;
                                }
                                f.BorderColor = Colors.Black;
                                f.Margin = new Thickness(1);
                                f.Padding = new Thickness(10);

                                l.VerticalTextAlignment = TextAlignment.Center;
                                l.HorizontalTextAlignment = TextAlignment.Start;
                                l.HorizontalOptions = LayoutOptions.FillAndExpand;

                                l.Text = cell;

                                // Trace: fields 1, 2 and 3 land in columns 0, 1 and 2. Field 4
                                // goes in column 3 as "status - field 0"; for example, field 0 "A"
                                // gives "Approved - A".
                                if (nCol == 4)
                                {
                                    l.Text = row[4] + " - " + row[0];
                                }
                                // nCol only advances inside this branch. After field 4 it stays at
                                // 5, so every later field builds controls that are never added to
                                // the grid.
                                if (nCol <= 4)
                                {
                                    f.Content = l;
                                    sp.Children.Add(f);
                                    mg.Children.Add(sp);
                                    Grid.SetRow(sp, nRow);
                                    Grid.SetColumn(sp, nThisCol);
                                    nCol++;
                                    nThisCol++;
                                }
                            }
                        }

                        StackLayout sp1 = new StackLayout();

                        // After four data cells nThisCol is 4, so the button takes the View
                        // column. Its tag and type keep the initial values set above, because the
                        // cell loop never changes them.
                        MyButton b = new MyButton();
                        b.szTag = szMessID;
                        b.szType = szMessType;
                        b.Text = "View";
                        b.HorizontalOptions = LayoutOptions.FillAndExpand;
                        b.VerticalOptions = LayoutOptions.FillAndExpand;

                        b.Pressed += (sender, args) =>
                        {
                            // The lambda captures this iteration's row, so each button opens its
                            // own message. The flag is true only when field 7 is "0", field 8
                            // differs from this employee id and field 9 is "Awaiting".
                            Navigation.PushAsync(new broganresponsemessage(m_szID, row[5], row[6], (row[7] == "0" && row[8] != m_szID && row[9] == "Awaiting"), this));
                        };

                        Frame f1 = new Frame();
                        f1.HorizontalOptions = LayoutOptions.Fill;

                        if (row[4] == "Approved")
                        {
                            f1.BackgroundColor = Microsoft.Maui.Graphics.Colors.PaleGreen;
                        }
                        else if (row[4] == "Declined")
                        {
                            f1.BackgroundColor = Microsoft.Maui.Graphics.Colors.PaleVioletRed;
                        }
                        else
                        {
                            f1.BackgroundColor = Microsoft.Maui.Graphics.Colors.PaleGoldenrod;
                        }

                        f1.BorderColor = Microsoft.Maui.Graphics.Colors.Black;
                        
                        // Zero margin and padding let the button fill its cell, unlike the data
                        // frames, which use margin 1 and padding 10.
                        f1.Margin = new Thickness(0);
                        f1.Padding = new Thickness(0);

                        f1.Content = b;
                        sp1.Children.Add(f1);
                        mg.Children.Add(sp1);
                        Grid.SetRow(sp1, nRow);
                        Grid.SetColumn(sp1, nThisCol);
                        nCol++;
                        nThisCol++;

                        nRow++;
                    }

                    // The grid is added to the panel only after the batch is committed. The scroll
                    // view is then told to remeasure for the new content.
                    mg.BatchCommit();
                    mainPanel.Children.Add(mg);
                    myscroll.InvalidateMeasure();

                }
            }
            // Returns true whether or not any rows were found.
            return true;
        }
    }
}
