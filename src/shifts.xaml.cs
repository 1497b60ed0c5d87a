/*
 * Shows a staff member's rota between two dates by asking the server for a marked-up table and
 * drawing it as native grids. The constructor stores the date range and staff ID, then sends a
 * request with HandleReturn and HandleFail as its callbacks. HandleReturn parses the reply, builds
 * one Grid per table element, collects the row ID attributes into IDs, and shows the Accept button
 * if any cell is marked red. Accept_Tapped sends those collected IDs, encrypted, for the same
 * staff member and dates. Its reply also goes to HandleReturn, so the page is redrawn with the
 * server's updated rota.
 */
using Microsoft.Extensions.Logging;
using System.Xml.Linq;

//Shows the rota between two dates for a staff member 


namespace EmployeeRota.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class shifts : ContentPage
{
    /// <summary>
    /// Gives both buttons the app's brand colour and hides Accept until HandleReturn finds a red
    /// cell. The constructor calls it after InitializeComponent, because the buttons must already
    /// exist.
    /// </summary>
    public void BrandPage()
    {
        btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnAccept.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnAccept.IsVisible = false;
    }

    /// <summary>
    /// The constructor's query values are kept here so that Accept_Tapped can send the same staff
    /// member and date range again.
    /// </summary>
    string m_szDateFrom;
    string m_szDateTo;
    string m_szID;

    /// <summary>
    /// Comma-separated ID attribute values from every tr in the latest reply, in document order.
    /// For example, rows with ID="5" and ID="9" give "5,9".
    /// </summary>
    string IDs = "";

    public bool HandleReturn(string szIn)
    {
        // IDs is cleared before the null check, so a null reply still empties the list that Accept
        // would send.
        IDs = "";
        if (szIn != null)
        {
            string szReturn = szIn;

            // Only the text up to and including the closing body tag is kept. The 7 added to the
            // index is the length of "</body>", so the tag itself survives. With the tag at index
            // 100, Substring(0, 107) is parsed. The result must be well-formed XML for
            // XDocument.Parse.
            int nLen = szReturn.IndexOf("</body>");

            if (nLen != -1)
            {
                szReturn = szReturn.Substring(0, (nLen + 7));
                XDocument doc;
                doc = XDocument.Parse(szReturn);

                // The first descendant of the document is its root element. Its descendants are
                // all nested elements in document order, so a table is found however deeply it is
                // nested.
                var items = doc.Descendants().ElementAt(0).Descendants();
                // Earlier content is removed and Accept is hidden before the rebuild, so each
                // reply fully replaces what was shown.
                mainPanel.Children.Clear();
                btnAccept.IsVisible = false;
                foreach (var Table in items)
                {
                    if (Table.Name == "table")
                    {
                        // Counts the tr elements in this table. Row 0 is treated as the header: it
                        // gets the brand background and decides how many grid columns exist.
                        int rows = 0;

                        Grid g = new Grid();
                        g.Margin = 0;
                        g.RowSpacing = 0;
                        g.ColumnSpacing = 0;
                        g.Padding = 0;

                        // Descendants also reaches rows inside wrappers such as tbody.
                        foreach (var TableRow in Table.Descendants())
                        {
                            if (TableRow.Name == "tr")
                            {

                                // add a new row
                                RowDefinition rd = new RowDefinition();
                                // Star heights split the grid's height equally among the rows.
                                rd.Height = new GridLength(1, GridUnitType.Star);
                                g.RowDefinitions.Add(rd);

                                foreach (var attr in TableRow.Attributes())
                                {
                                    if (attr.Name == "ID")
                                    {
                                        if(IDs=="")
                                        {
                                            IDs += attr.Value;
                                        }
                                        else
                                        {
                                            IDs = IDs + "," + attr.Value;
                                        }
                                    }
                                }

                                // The column index restarts for every row, so cells are placed
                                // left to right in the order they appear.
                                int nColumn = 0;

                                foreach (var TableCell in TableRow.Descendants())
                                {
                                    //<td Column="Column3" border="1" COLOUR="red"  BACKCOLOUR="lightpink">text</td>
                                    if (TableCell.Name == "td")                                    
                                    {
                                        StackLayout sl = new StackLayout();
                                        sl.HorizontalOptions = LayoutOptions.Fill;

                                        Frame f1 = new Frame();
                                        f1.HorizontalOptions = LayoutOptions.Fill;
                                        // Header cells take the brand colour. A BACKCOLOUR of
                                        // lightpink set further down still overrides this, because
                                        // the attributes are applied afterwards.
                                        if (rows == 0)
                                        {
                                            f1.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
                                        }
                                        else
                                        {
                                            f1.BackgroundColor = Colors.Transparent;
                                        }
                                        f1.BorderColor = Colors.Black;

                                        f1.Margin = 1;
                                        f1.Padding = 10;

                                        Label l1 = new Label();
                                        l1.TextColor = Colors.Black;
                                        l1.Margin = 0;
                                        foreach (var attr in TableCell.Attributes())
                                        {
                                            if (attr.Name == "Column")
                                            {
                                                // Only the exact value "Column" makes the text bold.
                                                // A value such as "Column3" leaves it normal.
                                                if (attr.Value == "Column")
                                                {
                                                    l1.FontAttributes = FontAttributes.Bold;
                                                }
                                            }
                                            else if(attr.Name == "border")
                                            {
                                                 
                                            }
                                            else if (attr.Name == "COLOUR")
                                            {
                                                // Only "red" and "green" change the text colour. Any
                                                // other value keeps the black set above.
                                                if (attr.Value == "red")
                                                {
                                                    l1.TextColor = Colors.Red;
                                                    // The Accept button appears only when some cell is
                                                    // marked red; it is hidden again whenever the table
                                                    // is redrawn.
                                                    btnAccept.IsVisible = true;
                                                }
                                                else if (attr.Value == "green")
                                                {
                                                    l1.TextColor = Colors.Green;
                                                }
                                            }
                                            else if (attr.Name == "BACKCOLOUR")
                                            {
                                                if (attr.Value == "lightpink")
                                                {
                                                    f1.BackgroundColor = Colors.LightPink;
                                                }
                                            }                                            
                                        }

                                        // Column definitions are added only while reading the
                                        // first row, one per header cell, all equal in width.
                                        if (rows == 0)
                                        {
                                            ColumnDefinition cd = new ColumnDefinition();
                                            cd.Width = new GridLength(1, GridUnitType.Star);
                                            g.ColumnDefinitions.Add(cd);
                                        }

                                        l1.VerticalTextAlignment = TextAlignment.Center;
                                        l1.HorizontalTextAlignment = TextAlignment.Start;
                                        l1.HorizontalOptions=LayoutOptions.FillAndExpand;
                                        // XElement.Value joins all text inside the cell, including
                                        // text in nested elements.
                                        l1.Text = TableCell.Value;
                                        if (l1.Text == "")
                                        {
                                            l1.Text = " ";
                                        }

                                        f1.Content = l1;

                                        sl.Children.Add(f1);

                                        // The row and column are attached positions set on the
                                        // child after it is added. They place the cell at (rows,
                                        // nColumn).
                                        g.Children.Add(sl);
                                        Grid.SetRow(sl, rows);
                                        Grid.SetColumn(sl, nColumn);
                                        nColumn++;
                                    }
                                }

                                rows++;
                            }
                        }

                        // Each table becomes its own Grid, stacked in mainPanel. The scroll view
                        // is told to remeasure so it fits the new content.
                        mainPanel.Children.Add(g);
                        myscroll.InvalidateMeasure();
                    }
                }
            }
        }

        return true;
    }

    public shifts(string szDateFrom, string szDateTo, string szID, string szName)
    {
        InitializeComponent();

        BrandPage();

        lblStaffName.Text = szName;
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);

        m_szDateFrom = szDateFrom;
        m_szDateTo = szDateTo;
        m_szID = szID;

        // Int32Parse must give a positive ID. Otherwise no request is sent and only a warning is
        // shown.
        if (App.mp.Int32Parse(szID) > 0)
        {
            // Services older than version 1014 get the endpoint without staff acceptance.
            // Accept_Tapped uses the same threshold, written as > 1013.
            if (App.mp.Int32Parse(App.m_szServiceVer) < 1014)
            {
                App.mp.CallServerFunctionRetry("AndroidRotaFromToNotes?nID=" + szID + "&from=" + szDateFrom + "&to=" + szDateTo, false, this.HandleReturn, HandleFail, true);
            }
            else
            {
                App.mp.CallServerFunctionRetry("AndroidRotaFromToNotesStaffAcceptance?nID=" + szID + "&from=" + szDateFrom + "&to=" + szDateTo, false, this.HandleReturn, HandleFail, true);
            }
        }
        else
        {
            DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
        }
    }

    /// <summary>
    /// Shows the same message whatever fd holds, and always returns true.
    /// </summary>
    public bool HandleFail(FailData fd)
    {
        DisplayAlert("Communications Problem", "Server not found", "Close");
        return true;
    }

    private void Back_Tapped(object sender, EventArgs e)
    {
        Navigation.PopAsync();
    }
    private void Accept_Tapped(object sender, EventArgs e)
    {
        if (App.mp.Int32Parse(m_szID) > 0)
        {
            // On services older than 1014 a tap does nothing. Since the constructor used the
            // non-acceptance endpoint for those services, no Accept request is sent.
            if (App.mp.Int32Parse(App.m_szServiceVer) > 1013)
            {
                // The IDs from the latest reply are encrypted with App.Encrypt before being sent.
                // The reply goes back through HandleReturn, which rebuilds IDs and decides again
                // whether Accept is shown.
                App.mp.CallServerFunctionRetry("AndroidRotaStaffAcceptance?nID=" + m_szID + "&from=" + m_szDateFrom + "&to=" + m_szDateTo + "&list=" + App.Encrypt( IDs), false, this.HandleReturn, HandleFail, true);
            }
        }
        else
        {
            DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
        }
    }
}
