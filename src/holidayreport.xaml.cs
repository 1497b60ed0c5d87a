/*
 * Shows an employee's holiday report fetched from the server. The constructor with date, ID and
 * name brands the page, fills the staff label and, only if the ID parses above zero and the
 * service version above 1015, requests the report with HandleReturn and HandleFail as callbacks.
 * HandleReturn trims the reply after the first "</body>", parses it as XML and, for each "table"
 * element, adds an optional name label and a grid of framed cell labels to mainPanel. While
 * building rows it also collects their ID attributes into the IDs field, which each call resets.
 */
using System.Xml.Linq;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EmployeeRota.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class holidayreport : ContentPage
{
    /// <summary>
    /// Comma-separated ID attribute values of the rendered rows, e.g. rows with IDs 4 and 9 give
    /// "4,9".
    /// </summary>
    string IDs = "";

    public holidayreport()
	{
		InitializeComponent();
    }
    /// <summary>
    /// Needs btnBack to exist, so it must run after InitializeComponent.
    /// </summary>
    public void BrandPage()
    {
        btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
    }

    public bool HandleReturn(string szIn)
    {
        IDs = "";


        // A null reply leaves the panel as it was and still returns true.
        if (szIn != null)
        {
            string szHoliday = szIn;
            int index = szHoliday.IndexOf("</body>");

            if (index != -1)
            {
                // Adding 7, the length of "</body>", keeps the closing tag and drops anything
                // after it so the text can parse as XML; a reply without "</body>" renders
                // nothing.
                szHoliday = szHoliday.Substring(0, index + 7);

                var Holidays = XDocument.Parse(szHoliday);
                // The first descendant of the document is its root element, and its Descendants
                // reach tables nested at any depth.
                var theTables = Holidays.Descendants().ElementAt(0).Descendants();

                // Clearing only once a body is found lets a new reply replace the old report
                // instead of appending to it.
                mainPanel.Children.Clear();

                foreach (var Table in theTables)
                {
                    if (Table.Name == "table")  //holidays found
                    {
                        foreach (XAttribute attr in Table.Attributes())
                        {
                            if (attr.Name == "empname")
                            {
                                // An empty empname gives no heading label.
                                if (attr.Value.Length > 0)
                                {
                                    Label l = new Label();

                                    l.TextColor = Colors.Black;
                                    l.Margin = new Thickness(0);
                                    l.Text = attr.Value;
                                    mainPanel.Children.Add(l);
                                }
                            }
                        }

                        // i counts tr rows and is the grid row; row 0 is treated as the header.
                        int i = 0;
                        Grid g = new Grid();
                        g.Margin = new Thickness(0);
                        g.RowSpacing = 0;
                        g.ColumnSpacing = 0;
                        g.Padding = new Thickness(0);

                        foreach (var TableRow in Table.Descendants())
                        {
                            if (TableRow.Name == "tr")
                            {
                                // Every row gets an equal star share of the height.
                                g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });

                                foreach (XAttribute attr in TableRow.Attributes())
                                {
                                    if (attr.Name == "ID")
                                    {
                                        if (IDs == "")
                                        {
                                            IDs = IDs + attr.Value;
                                        }
                                        else
                                        {
                                            IDs = IDs + "," + attr.Value;
                                        }
                                    }
                                }

                                // j is the column index, restarted for each row.
                                int j = 0;
                                foreach (var TableCell in TableRow.Descendants())
                                {
                                    if (TableCell.Name == "td")  //find the child elements in the users details
                                    {
                                        StackLayout sl = new StackLayout();
                                        Frame f = new Frame();
                                        f.HorizontalOptions = LayoutOptions.Fill;

                                        // Header cells take the brand colour; later rows are
                                        // transparent.
                                        if (i == 0)
                                        {
                                            f.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
                                        }
                                        else
                                        {
                                            f.BackgroundColor = Colors.Transparent;
                                        }

                                        f.BorderColor = Colors.Black;
                                        f.Margin = new Thickness(1);
                                        f.Padding = new Thickness(10);


                                        Label l = new Label();
                                        l.TextColor = Colors.Black;
                                        l.Margin = new Thickness(0);

                                        foreach (XAttribute attr in TableCell.Attributes())
                                        {
                                            // Text is bold only when the Column attribute's value
                                            // is exactly "Column".
                                            if (attr.Name == "Column")
                                            {
                                                if (attr.Value == "Column")
                                                {
                                                    l.FontAttributes = FontAttributes.Bold;
                                                }
                                            }
                                        }

                                        // Columns are defined only while reading the first row, so
                                        // the grid has as many columns as that row has td cells.
                                        if (i == 0)
                                        {
                                            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
                                        }

                                        l.VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center;
                                        l.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Start;
                                        l.HorizontalOptions = LayoutOptions.FillAndExpand;
                                        // Value joins the text of all nodes inside the cell.
                                        l.Text = TableCell.Value; 

                                        f.Content = l;
                                        sl.Children.Add(f);

                                        g.Children.Add(sl);
                                        Grid.SetRow(sl, i);
                                        Grid.SetColumn(sl, j);

                                        j = j + 1;
                                    }
                                }

                                i = i + 1;
                            }
                        }

                        // The grid is added only after all its rows are built, and the scroll view
                        // is told to measure again so it fits the new content.
                        mainPanel.Children.Add(g);
                        ((IView)myscroll).InvalidateMeasure();
                    }
                }
            }
        }

        // Returns true on every path, including null input or a missing body.
        return true;
    }




    public holidayreport(string szDateFrom, string szID, string szName)
	{
		InitializeComponent();

		BrandPage();

        lblStaffName.Text = szName;

        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);

        // An ID that does not parse above zero shows a warning and makes no request.
        if (App.mp.Int32Parse(szID) > 0)
        {
            // Version 1015 or below lacks the report call, so only a warning is shown.
            if (App.mp.Int32Parse(App.m_szServiceVer) > 1015)
            {
                // The server call gets the employee ID as nID and the start date as from, and
                // routes its reply to HandleReturn or its failure to HandleFail.
                App.mp.CallServerFunctionRetry("AndroidHolidayReport?nID=" + szID + "&from=" + szDateFrom, false, HandleReturn, HandleFail, true);
            }
            else
            {
                DisplayAlert("Warning", "The web service does not contain the functionality you require - Contact sytaVan", "Close");
            }
        }
        else
        {
            DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
        }
	}


	/// <summary>
	/// The failure details are not used; the same alert is shown for any failure.
	/// </summary>
	public bool HandleFail(FailData fd)
	{
		DisplayAlert("Communications Problem", "Server not found", "Close");
		return true;
	}


    private void Back_Tapped(object sender, EventArgs e)
    {
        // Returns to the previous page without awaiting the navigation.
        Navigation.PopAsync();
    }
}
