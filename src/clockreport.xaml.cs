/*
 * Shows a staff member's clocking report for a date range, built from markup the server returns.
 * The parameterised constructor checks the employee ID and service version, then requests the
 * report with HandleReturn and HandleFail as callbacks. HandleReturn trims the reply at its
 * closing body tag and parses it as XML. Each table element becomes its own Grid, each tr a row
 * and each td a bordered label cell, stacked in mainPanel. Row ID attributes are gathered into IDs
 * along the way.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using System.Xml.Linq;

namespace EmployeeRota.Views;

public partial class clockreport : ContentPage
{
	/// <summary>
	/// Comma-separated ID attribute values from the rows of the last parsed reply.
	/// </summary>
	string IDs = "";

	public clockreport()
	{
		InitializeComponent();
	}

	public void BrandPage()
	{
		btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
	}
    public bool HandleReturn(string szIn)
    {

		// Reset first so IDs from a previous reply do not carry over.
		IDs = "";

		if (szIn != null)
        {
            string szMsg = szIn;
            int index = szMsg.IndexOf("</body>");
            if (index != -1)
            {
                // Adding 7, the length of "</body>", keeps the closing tag and drops anything
                // after it, so the parser sees a single root element.
                szMsg = szMsg[..(index + 7)];
                var xdoc = XDocument.Parse(szMsg);
                // Document-order descendants start with the root element itself.
                var xRoot = xdoc.Descendants().ElementAt(0);
                // All descendants, so tables are found at any nesting depth.
                var theTables = xRoot.Descendants();

                // Old report content is removed only once a body tag is found; otherwise the page
                // keeps what it showed.
                mainPanel.Children.Clear();

				foreach (XElement Table in theTables)
                {
                    if (Table.Name == "table")
					{
                        // Row index within this table; row 0 is the header row.
                        int i = 0;

                        Grid g = new Grid();
                        g.Margin = new Thickness(0.0);

                        g.RowSpacing = 0;
                        g.ColumnSpacing = 0;
                        g.Padding = new Thickness(0);

                        //Add in rows
                        //<table><tr><td>

                        foreach (XElement TableRow in Table.Descendants())
                        {
                            if (TableRow.Name == "tr")
                            {
                                // Each tr adds one row that is sized to its content.
                                g.RowDefinitions
                                    .Add(
                                    new RowDefinition
                                    {
                                        Height = new GridLength(1, GridUnitType.Auto)
                                    });

                                foreach (XAttribute attr in TableRow.Attributes())
								{
									if (attr.Name == "ID")
									{
										// Builds the list without a leading comma, for example "5"
										// and then "5,9".
										if (IDs == "")
										{
											IDs += attr.Value;
										}
										else
										{
											IDs += "," + attr.Value;
										}
									}
								}

                                // Column index, restarted for every row.
                                int j = 0;

                                foreach (XElement TableCell in TableRow.Descendants())
                                {
                                    if (TableCell.Name == "td")
                                    {
                                        //each cell is added to a stacklayout
                                        //each table cell is a frame with a label in it

                                        StackLayout sl = new StackLayout
                                        {
                                        };
                                        Frame f2 = new Frame();
                                        f2.HorizontalOptions = LayoutOptions.Fill;

                                        // Header cells take the brand colour and later rows stay
                                        // transparent.
                                        if (i == 0)
                                        {
                                            f2.BackgroundColor = Color.FromArgb(App.mp.m_szColour);

                                        }
                                        else
                                        {
                                            f2.BackgroundColor = Colors.Transparent;
                                        }

                                        f2.BorderColor = Colors.Black;
                                        f2.Margin = new Thickness(1);
                                        f2.Padding = new Thickness(10);

                                        Label l = new Label();
                                        l.Margin = new Thickness(0, 0, 0, 0);
                                        l.TextColor = Colors.Black;
                                        foreach (XAttribute TextAttribute in TableCell.Attributes())
                                        {
                                            // Bold only when the cell has a Column attribute whose
                                            // value is "Column".
                                            if (TextAttribute.Name == "Column" && TextAttribute.Value == "Column")
                                            {
                                                l.FontAttributes = FontAttributes.Bold;
                                            }
                                        }

                                        // Columns are defined only while reading the header row,
                                        // so the first row fixes the column count.
                                        if (i == 0)
                                        {
                                            g.ColumnDefinitions
                                                .Add(
                                                    new ColumnDefinition
                                                    {
                                                        Width = new GridLength(1, GridUnitType.Auto)
                                                    }
                                                    );

                                        }

                                        l.VerticalTextAlignment = TextAlignment.Center;
                                        l.HorizontalTextAlignment = TextAlignment.Start;

                                        l.HorizontalOptions = LayoutOptions.FillAndExpand;

                                        // Value joins all text inside the cell, including nested
                                        // elements.
                                        l.Text = TableCell.Value;

                                        f2.Content = l;
                                        sl.Children.Add(f2);


                                        // put the stacklayout cell inside the grid

                                        g.Children.Add(sl);

                                        // Places the cell at row i and column j, for example the
                                        // third cell of the second row at row 1, column 2.
                                        Grid.SetRow(sl, i);
                                        Grid.SetColumn(sl, j);

                                        j++;
                                    }
                                }

                                i++;

                            }


                        }
                        // Each table gets its own Grid, added below any earlier ones.
                        mainPanel.Children.Add(g);

                        // Makes the scroll view measure again now that its content has grown.
                        myscroll.InvalidateMeasure();
                    }
				}
			}





			
		}
		// Returns true whether or not anything was parsed.
		return true;
	}


	public clockreport(string szDateFrom, string szDateTo, string szID, string szName)
    {

        InitializeComponent();

		BrandPage();

        lblStaffName.Text = szName;

        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);


        // An ID that does not parse to a positive number means no employee is linked, so a warning
        // is shown and no request is made.
        if (App.mp.Int32Parse(szID) > 0)
        {

            // The report is requested only when the service version is above 1013; otherwise the
            // page stays empty and no alert is shown.
            if (App.mp.Int32Parse(App.m_szServiceVer) > 1013)
            {
                // The ID and dates are joined into the query string exactly as passed in.
                App.mp.CallServerFunctionRetry("AndroidClockingReport?nID=" + szID + "&from=" + szDateFrom + "&to=" + szDateTo, false, HandleReturn, HandleFail, true);
            }
        }
        else
        {
            DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
        }


    }

    /// <summary>
    /// Shows the same alert for any failure and returns true.
    /// </summary>
    public bool HandleFail(FailData fd)
    {
        DisplayAlert("Communications Problem", "Server not found", "Close");

        return true;
    }


    /// <summary>
    /// Leaves the report by removing this page from the navigation stack.
    /// </summary>
    private void Back_Tapped(object sender, EventArgs e)
    {
        Navigation.PopAsync();

    }


}
