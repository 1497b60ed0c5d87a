/*
 * Shows an employee's shifts on offer as tables of framed cells, with a request button on each
 * data row, built from markup text. The constructor sends a GetShiftsOnOffer query for the given
 * employee ID and passes HandleReturn and HandleFail to CallServerFunctionRetry. HandleReturn
 * clears the panel and builds one Grid per table element. While it builds, it fills the DID and
 * status lists from two hidden cells in each row, and each button finds its row in those lists by
 * index. A button press sends the same query with that row's DID and the opposite status, passing
 * HandleReturn again, so the page is rebuilt from the new reply.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using System.Xml.Linq;
using Microsoft.Maui.Controls.Xaml;

namespace EmployeeRota.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class requests
{
    /// <summary>
    /// Colours the back button with the shared brand colour string, the same one used for header
    /// cells and row buttons.
    /// </summary>
    public void BrandPage()
    {
        btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
    }

    /// <summary>
    /// Holds the comma-separated ID attribute values of every tr element in the last reply, in
    /// document order; rows with ID 3 then 8 give "3,8".
    /// </summary>
    string IDs = "";

    /// <summary>
    /// Rebuilds the page from reply text and always returns true. The lists and IDs are reset first
    /// so that index tags start from zero again for each reply. A null reply, or one without a
    /// closing body tag, leaves the panel as it was.
    /// </summary>
    public bool HandleReturn(string szIn)
    {
        // add all the good stuff
        DID=new List<string>();
        status = new List<string>();
        IDs = "";

        // String to parse
        if (szIn!=null)
        {
            string szParse = szIn;

            int index=szParse.IndexOf("</body>");
            if (index != -1)
            {
                // The cut keeps the seven characters of the closing body tag itself, so nothing
                // that follows it in the reply is parsed.
                szParse = szParse.Substring(0, index + 7);
                // ElementAt(0) is the document's root element, and its Descendants cover every
                // element below it at any depth, so tables are found however deeply they are
                // nested.
                IEnumerable<XElement> root = XDocument.Parse(szParse).Descendants().ElementAt(0).Descendants();
                mainPanel.Children.Clear();

                // Iterate through the names
                foreach (XElement Table in root)
                {
                    if (Table.Name == "table")
                    {
                        // Counts the tr rows within this table. Row 0 is the header: it takes the
                        // brand colour, defines the grid's columns and gets no button.
                        int rowCount = 0;
                        // add a grid
                        Grid g1 = new Grid();
                        g1.Margin = new Thickness(0);
                        g1.RowSpacing = 0; g1.ColumnSpacing = 0;
                        g1.Padding = new Thickness(0);

                        // Iterate through the rows
                        foreach (XElement row in Table.Descendants())
                        {
                            if (row.Name == "tr")
                            {
                                RowDefinition r = new RowDefinition();
                                r.Height = new GridLength(1, GridUnitType.Star);
                                g1.RowDefinitions.Add(r);

                                foreach (XAttribute atr in row.Attributes())
                                {
                                    if (atr.Name == "ID")
                                    {
                                        if (IDs == "") { IDs += atr.Value; } else { IDs += "," + atr.Value; }

                                    }
                                }

                                // Iterate through the columns
                                int colCount = 0;
                                // posCount counts every td in the row, hidden ones included, while
                                // colCount counts only the cells placed in the grid. In a six-cell
                                // row, cells 0 to 3 land in columns 0 to 3, cells 4 and 5 are held
                                // back, and colCount ends at 4.
                                int posCount = 0;
                                foreach (XElement cell in row.Descendants())
                                {
                                    if (cell.Name == "td")
                                    {
                                        StackLayout myStack = new StackLayout();
                                        myStack.HorizontalOptions = LayoutOptions.Fill;
                                        Frame myFrame = new Frame();
                                        myFrame.HorizontalOptions = LayoutOptions.Fill;
                                        if (rowCount == 0) { myFrame.BackgroundColor = Color.FromArgb(App.mp.m_szColour); }
                                        else
                                        { myFrame.BackgroundColor = Colors.Transparent; }
                                        myFrame.BorderColor = Colors.Black;

                                        myFrame.Margin = new Thickness(1);
                                        myFrame.Padding = new Thickness(10, 10, 10, 10);

                                        Label myLabel = new Label();
                                        myLabel.TextColor = Colors.Black;
                                        myLabel.Margin = new Thickness(0);

                                        foreach (XAttribute atr in cell.Attributes())
                                        {
                                            // Only a Column attribute whose value is also Column
                                            // makes the text bold. border is accepted and ignored,
                                            // and COLOUR or BACKCOLOUR values other than those
                                            // listed keep the defaults.
                                            if (atr.Name == "Column") { if (atr.Value == "Column") { myLabel.FontAttributes = FontAttributes.Bold; } }
                                            else
                                                if (atr.Name == "border") { }
                                            else
                                                    if (atr.Name == "COLOUR")
                                            {
                                                if (atr.Value == "red") { myLabel.TextColor = Colors.Red; }
                                                else
                                                    if (atr.Value == "green") { myLabel.TextColor = Colors.Green; }
                                            }
                                            else
                                                        if (atr.Name == "BACKCOLOUR")
                                            {
                                                if (atr.Value == "lightpink") { myFrame.BackgroundColor = Colors.LightPink; }

                                            }

                                        }

                                        // Columns come from every header cell, hidden positions
                                        // included, so a six-cell header gives six star columns
                                        // and leaves room for the button at column 4.
                                        if (rowCount == 0)
                                        {
                                            ColumnDefinition c = new ColumnDefinition();
                                            c.Width = new GridLength(1, GridUnitType.Star);
                                            g1.ColumnDefinitions.Add(c);
                                        }

                                        myLabel.VerticalTextAlignment = TextAlignment.Center;
                                        myLabel.HorizontalTextAlignment = TextAlignment.Start;
                                        myLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                                        myLabel.Text = cell.Value;
                                        // Cell positions 4 and 5 are never shown. Position 4 goes
                                        // to status and position 5 goes to DID. colCount does not
                                        // advance for them, so the visible cells stay side by
                                        // side. The header row of each table fills both lists too,
                                        // so the last entry of each belongs to the current row.
                                        if (posCount == 5)
                                        { DID.Add(cell.Value); posCount++; }
                                        else
                                            if (posCount == 4) { status.Add(cell.Value); posCount++; }
                                        else
                                            {
                                                if (myLabel.Text == "") { myLabel.Text = " "; }

                                                myFrame.Content = myLabel;
                                                myStack.Children.Add(myFrame);

                                                g1.Children.Add(myStack);
                                                Grid.SetRow(myStack, rowCount);
                                                Grid.SetColumn(myStack, colCount);
                                                colCount++;
                                                posCount++;
                                            }

                                    }
                                }


                                // Only data rows get a button. It goes in the column right after
                                // the last visible cell, which is colCount once the cell loop
                                // ends.
                                if (rowCount > 0)
                                {
                                    StackLayout b = new StackLayout();
                                    b.HorizontalOptions = LayoutOptions.StartAndExpand;

                                    MyButton btn = new MyButton();
                                    // The row's index in the status and DID lists, which run on
                                    // across tables, is kept as text in the tag and parsed back
                                    // when the button is pressed.
                                    btn.szTag = (status.Count - 1).ToString();
                                    btn.BackgroundColor = Color.FromArgb(App.mp.m_szColour);

                                    btn.BorderColor = Colors.Black;
                                    btn.Margin = new Thickness(1);
                                    btn.Padding = new Thickness(10, 10, 10, 10);
                                    // A status of "0" labels the button Request and any other
                                    // value labels it Cancel Request; the press handler below uses
                                    // the same test.
                                    if (status[App.mp.Int32Parse(btn.szTag)] == "0") { btn.Text = "Request"; } else { btn.Text = "Cancel Request"; }

                                    btn.HorizontalOptions = LayoutOptions.StartAndExpand;
                                    btn.VerticalOptions = LayoutOptions.FillAndExpand;

                                    btn.CornerRadius = 5;

                                    btn.Pressed += (sender, args) =>
                                    {
                                        // The flag sent is the opposite of the row's state: status
                                        // "0" sends 1 and any other value sends 0. For example, a
                                        // row with status "0" and DID "57" sends
                                        // reqID=57&status=1.
                                        string szFlag = "0";
                                        if (status[App.mp.Int32Parse(btn.szTag)] == "0")
                                        {
                                            szFlag = "1";
                                        }

                                        // HandleReturn is passed again, so the reply to this call
                                        // is handled the same way as the first one and the page is
                                        // rebuilt from it.
                                        App.mp.CallServerFunctionRetry("GetShiftsOnOffer?nID="+m_szID+"&reqID="+DID[App.mp.Int32Parse(btn.szTag)]+"&status="+szFlag, false, this.HandleReturn, this.HandleFail, true);

                                    };

                                    b.Children.Add(btn);

                                    g1.Children.Add(b);

                                    Grid.SetRow(b, rowCount);
                                    Grid.SetColumn(b, colCount);

                                }


                                rowCount++;
                            }
                        }

                        mainPanel.Children.Add(g1);
                        // Asks the scroll view to measure again now that its content has grown.
                        myscroll.InvalidateMeasure();
                    }
                }

            }
        }

        return true; // It's all good

    }

    /// <summary>
    /// Shows the same fixed message whatever the failure data holds, and returns true.
    /// </summary>
    public bool HandleFail(FailData fd)
    {
        DisplayAlert("Communications Problem", "Server not found", "Close");
        return true;
    }

    /// <summary>
    /// Employee ID from the constructor, reused as nID in every button's query.
    /// </summary>
    private string m_szID;
    /// <summary>
    /// DID and status run in parallel: entry n of each comes from the same row, header rows
    /// included, and button tags index into both.
    /// </summary>
    private List<string> DID = new List<string>();
    private List<string> status = new List<string>();

    public requests(string szID,string szName)
    {
        this.InitializeComponent();

        this.BrandPage();
        lblStaffName.Text = szName;

        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);

        m_szID = szID;

        // The query is sent only when App.mp.Int32Parse gives a positive value for the ID, and it
        // carries reqID=0 and status=0. Otherwise a warning is shown and no query is made.
        if (App.mp.Int32Parse(szID) > 0)
        {
            App.mp.CallServerFunctionRetry("GetShiftsOnOffer?nID=" + szID + "&reqID=0&status=0", false, this.HandleReturn, this.HandleFail, true);
        }
        else
        {
            DisplayAlert("Warning", "An employee name is not attached to this user", "Close");

        }
    }
    /// <summary>
    /// Returns to the previous page on the navigation stack; the call is not awaited.
    /// </summary>
    private void Back_Tapped(object sender, EventArgs e)
    {
        Navigation.PopAsync();


    }


}
