/*
 * Shows one staff member's expenses for a chosen date range as a table built in code. The
 * constructor records the staff ID and name and sets a default range. Search sends a query through
 * App.mp.CallServerFunctionRetry, which is handed HandleReturn and HandleFail as callbacks.
 * HandleReturn rebuilds the grid from the returned rows each time, so repeated searches replace
 * earlier results rather than adding to them.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using static Microsoft.Maui.Controls.Button;

namespace EmployeeRota.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class expenses : ContentPage
{
    /// <summary>
    /// Holds the ID as text; Search parses it to a long, and a non-numeric value gives 0.
    /// </summary>
    private string m_szID = "-1";
    private string m_szName = "";
    
    public expenses(string szID,string szName)
	{
        InitializeComponent();
        BrandPage();
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);

        m_szID = szID;
        m_szName = szName;
        lblStaffName.Text = szName;

        DateTime dt = DateTime.Now;
        // The default range covers seven whole days ending today, because both ends count: today
        // minus six days through today.
        DateFrom.Date = dt.Date.AddDays(-6);
        DateTo.Date = dt.Date;
    }
    public void BrandPage()
    {
        lblCompany.Text = App.mp.m_szName;

        btnSearch.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnAdd.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
    }
    /// <summary>
    /// The FailData argument is not read; every failure shows the same alert and reports true.
    /// </summary>
    public bool HandleFail(FailData fd)
    {
        DisplayAlert("Communications Problem", "Server not found", "Close");
        return true;
    }
    /// <summary>
    /// Clears the panel first, so a null input or an empty row set leaves the panel empty rather
    /// than showing stale results.
    /// </summary>
    public bool HandleReturn(string szIn)
    {
        mainPanel.Children.Clear();
        if (szIn != null)
        {
            string[][] szRet = App.mp.getReturnedRows(szIn);
            if (szRet.Length > 0)
            {
                // Row 0 holds the headers, so data rows start at 1.
                int iRow = 1;
                Grid grd= new Grid();
                grd.Margin = new Thickness(0);
                grd.RowSpacing = 2;
                grd.ColumnSpacing = 2;
                grd.Padding = new Thickness(0);

                RowDefinition rowDef = new RowDefinition();
                rowDef.Height = new GridLength(1, GridUnitType.Star);
                grd.RowDefinitions.Add(rowDef);

                string[] headers = new string[] { "Date", "Description", "Approved" };
                // Columns are created only in this loop, giving three equal star-width columns;
                // the data loop below places cells by index into these columns.
                for (int j = 0; j < headers.Length; j++)
                {
                    StackLayout sl = new StackLayout();
                    Label lblGen = new Label();
                    lblGen.TextColor = Colors.Black;
                    lblGen.Margin = new Thickness(0);

                    Frame efGen = new Frame();
                    efGen.HorizontalOptions = LayoutOptions.Fill;
                    efGen.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
                    efGen.BorderColor = Colors.Black;
                    efGen.Margin = new Thickness(1);
                    efGen.Padding = new Thickness(10, 10, 10, 10);

                    ColumnDefinition colDef = new ColumnDefinition();
                    colDef.Width = new GridLength(1, GridUnitType.Star);
                    grd.ColumnDefinitions.Add(colDef);

                    lblGen.VerticalTextAlignment = TextAlignment.Center;
                    lblGen.FontAttributes = FontAttributes.Bold; 
                    lblGen.HorizontalTextAlignment = TextAlignment.Start;
                    lblGen.HorizontalOptions = LayoutOptions.FillAndExpand;
                    lblGen.Text = headers[j];
                    efGen.Content = lblGen;
                    sl.Children.Add(efGen);
                    grd.Children.Add(sl);
                    grd.SetRow(sl, 0);
                    grd.SetColumn(sl, j);

                }

                // Each row's values are expected in the query's select order: received date,
                // description, approved date.
                foreach (string[] szArr in szRet)
                {
                    rowDef = new RowDefinition();
                    rowDef.Height = new GridLength(1, GridUnitType.Star);
                    grd.RowDefinitions.Add(rowDef);
                    int iCol = 0;

                    foreach (string szCol in szArr)
                    {
                        StackLayout sl = new StackLayout();
                        Label lblGen = new Label();
                        lblGen.TextColor = Colors.Black;
                        lblGen.Margin = new Thickness(0);

                        Frame efGen = new Frame();
                        efGen.HorizontalOptions = LayoutOptions.Fill;
                        efGen.BackgroundColor = Colors.Transparent;
                        efGen.BorderColor = Colors.Black;
                        efGen.Margin = new Thickness(1);
                        efGen.Padding = new Thickness(10, 10, 10, 10);

                        lblGen.VerticalTextAlignment = TextAlignment.Center;
                        lblGen.HorizontalTextAlignment = TextAlignment.Start;
                        lblGen.HorizontalOptions = LayoutOptions.FillAndExpand;

                        // A received date shows as day/month/year only when it parses and falls
                        // after 1 January 1971; an unparsable or earlier value shows as blank.
                        if (iCol == 0)
                        {
                            string szOut = "";
                            try
                            {
                                DateTime dt = DateTime.Parse(szCol);
                                if (dt > new DateTime(1971, 1, 1))
                                {
                                    szOut = dt.ToString("dd/MM/yyyy");
                                }
                            } catch
                            {
                                szOut = "";
                            }
                            lblGen.Text = szOut;
                        }
                        else if (iCol == 2)
                        {
                            string szOut = "No";
                            try
                            {
                                DateTime dt = DateTime.Parse(szCol);
                                if (dt > new DateTime(1971, 1, 1))
                                {
                                    szOut = "Yes";
                                }
                            }
                            catch
                            {
                                szOut = "No";
                            }
                            lblGen.Text = szOut;
                        }
                        else
                        {
                            lblGen.Text = szCol;
                        }
                        efGen.Content = lblGen;
                        sl.Children.Add(efGen);
                        grd.Children.Add(sl);
                        grd.SetRow(sl, iRow);
                        grd.SetColumn(sl, iCol);
                        iCol = iCol + 1;
                    }
                    iRow = iRow + 1;
                }
                mainPanel.Children.Add(grd);
                // Asks the scroll view to measure again so it picks up the size of the new grid.
                myscroll.InvalidateMeasure();
            }
        }
        return true;
    }

    private void Back_Tapped(object sender, EventArgs e)
    {
        this.Navigation.PopAsync();
    }

    private void Add_Tapped(object sender, EventArgs e)
    {
        // Passes the staff ID, the staff name and this page to the add-expense page.
        Navigation.PushAsync(new addexpense(m_szID, m_szName, this));
    }

    private void Search_Tapped(object sender, EventArgs e)
    {
        Search();
    }

    public void Search()
    {
        // Padding the start to 00:00:00 and the end to 23:59:59 makes the text comparisons in the
        // query include both end days in full.
        string szFrom = DateFrom.Date.Value.ToString("yyyy-MM-dd 00:00:00");
        string szTo = DateTo.Date.Value.ToString("yyyy-MM-dd 23:59:59");

        // The date pickers' handlers already keep the start on or before the end, but this check
        // stops a reversed range before any request is sent.
        if (DateTo.Date < DateFrom.Date)
        {
            DisplayAlert("Warning", "End date cannot be before start date", "Close");
            return;
        }

        long lRefId;
        long.TryParse(m_szID, out lRefId);

        // The query text is passed through App.Encrypt before it is added to the request; results
        // arrive in HandleReturn and failures in HandleFail.
        App.mp.CallServerFunctionRetry(
                   "GetSQLData?TID=60148&szSQL=" + App.Encrypt("select ExpensesEmployeeDateRecieved, ExpensesEmployeeDescription, ExpensesEmployeeDateApproved from TEMPLATE_60148 where ExpensesEmployeeRefId=" + lRefId + " and ExpensesEmployeeDateRecieved>='" + szFrom + "' and ExpensesEmployeeDateRecieved<='" + szTo + "'"), false,
                   HandleReturn, HandleFail, true);
    }

    private void DateTo_DateSelected(object sender, DateChangedEventArgs e)
    {
        // Moving the end date before the start pulls the start back to match, so the range becomes
        // that single day.
        if (DateTo.Date < DateFrom.Date)
        {
            DateFrom.Date = DateTo.Date;
        }
    }

    private void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
    {
        // Moving the start date after the end pushes the end forward to match, keeping the start
        // on or before the end.
        if (DateTo.Date < DateFrom.Date)
        {
            DateTo.Date = DateFrom.Date;
        }
    }
}
