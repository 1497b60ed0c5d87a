/*
 * Lists one employee's unpaid leave messages from the server as a colour-coded grid and rebuilds
 * that grid from each reply. The two-argument constructor brands the page, stores the employee ID
 * and name, and requests the list at once. FindMessages and FindMessagesAndCheck send the same
 * server call, with the answer going to HandleReturn or, when the call fails, to HandleFail. The
 * add and view pages get this page passed to them as an argument.
 */
namespace EmployeeRota.Views;

public partial class broganleavemessages : ContentPage
{
	/// <summary>
	/// Employee ID sent with every request; the parameterless constructor leaves it at this default
	/// and loads nothing.
	/// </summary>
	string m_szID = "-1";
	string m_szName = "";

	public broganleavemessages()
	{
		InitializeComponent();
	}	
	
	public broganleavemessages(string szID, string szName)
	{
		InitializeComponent();
		BrandPage();
		// With the navigation bar hidden, btnBack is how the user leaves the page.
		NavigationPage.SetHasNavigationBar(this, false);
		NavigationPage.SetHasBackButton(this, false);
		m_szID = szID;
		m_szName = szName;
		lblStaffName.Text = szName;
		FindMessages();
	}

	public void BrandPage()
	{
		lblCompany.Text = App.mp.m_szName;
		btnSearch.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
		btnAdd.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
		btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
	}

	/// <summary>
	/// Every failure gets the same alert; fd is not read.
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

	public void FindMessages()
	{
		// Requests go out only for an ID that parses above zero. This plain listing sends
		// nMessID=0, bCheck=0 and an encrypted single space as the decline reason.
		if (App.mp.Int32Parse(m_szID)>0)
			App.mp.CallServerFunctionRetry("BroganLeaveMessageResponse?nID=" + m_szID + "&nMessID=0&bCheck=0&declinereason=" + App.Encrypt(" "), false, HandleReturn, HandleFail, true);
		else
			DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
	}

	/// <summary>
	/// messid goes out as nMessID and act as bCheck, so the same reply handler redraws the list
	/// after the action.
	/// </summary>
	public void FindMessagesAndCheck(string messid, int act, string declinereason)
	{
		if (App.mp.Int32Parse(m_szID) > 0)
			App.mp.CallServerFunctionRetry("BroganLeaveMessageResponse?nID=" + m_szID + "&nMessID=" + messid + "&bCheck=" + act.ToString() + "&declinereason=" + App.Encrypt(declinereason), false, HandleReturn, HandleFail, true);
		else
			DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
	}

	private void Search_Tapped(object sender, EventArgs e)
	{
		FindMessages();
	}

	private void Add_Tapped(object sender, EventArgs e)
	{
		Navigation.PushAsync(new broganleaveaddmessage(m_szID,m_szName,this));
	}

	public bool HandleReturn(string szIn)
	{
		// The panel is cleared first, so a null reply or zero rows leaves the page empty.
		mainPanel.Children.Clear();

		if (szIn != null)
		{
			string[][] szDat = App.mp.getReturnedRows(szIn);
			if (szDat.Length > 0)
			{
				// Data starts at grid row 1 because row 0 holds the headings.
				int nRow = 1;

				Grid myReturnedGrid = new Grid();
				myReturnedGrid.BatchBegin();
				myReturnedGrid.Margin = 0;
				myReturnedGrid.RowSpacing = 0;
				myReturnedGrid.ColumnSpacing = 0;
				myReturnedGrid.Padding = 0;
				RowDefinition r1 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
				myReturnedGrid.RowDefinitions.Add(r1);

				// Each of the five headings gets its own star-width column, so all columns share
				// the width equally.
				string[] Headings = new string[] { "Unpaid Leave", "From", "To", "Status", "View" };

				for (int loop = 0; loop < Headings.Length; loop++)
				{
					StackLayout sp2 = new StackLayout();
					Frame f2 = new Frame { HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Color.FromArgb(App.mp.m_szColour), BorderColor = Colors.Black, Margin = new Thickness(1), Padding = 10 };
					Label l2 = new Label { TextColor = Colors.Black, Margin = new Thickness(0) };
					ColumnDefinition cd1 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
					myReturnedGrid.ColumnDefinitions.Add(cd1);
					l2.VerticalTextAlignment = TextAlignment.Center;
                    l2.FontAttributes = FontAttributes.Bold;
					l2.HorizontalTextAlignment = TextAlignment.Start;
					l2.HorizontalOptions = LayoutOptions.FillAndExpand;
                    l2.Text = Headings[loop];
					f2.Content = l2;
					sp2.Children.Add(f2);
					myReturnedGrid.Children.Add(sp2);
					Grid.SetRow(sp2, 0);
					Grid.SetColumn(sp2, loop);
				}

				foreach (string[] row in szDat)
				{
					r1 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
					myReturnedGrid.RowDefinitions.Add(r1);
					int nCol = 0;
					int nThisCol = 0;
					// These stay "0" and "General Message" for every button; the View action reads
					// its values from the row instead.
					string szMessID = "0";
					string szMessType = "General Message";

					foreach (string cell in row)
					{
						// Cell 0 is not shown in its own column. Instead it is appended to the
						// status: for a row whose cells 0 and 4 are "X" and "Approved", the fourth
						// column reads "Approved - X".
						if (nCol == 0)
						{
							nCol++;
						}
						else
						{
							StackLayout sp = new StackLayout();
							Label l = new Label { TextColor = Colors.Black, Margin = new Thickness(0) };
							Frame f = new Frame { HorizontalOptions = LayoutOptions.Fill };
							// Reads row[4], so each row needs at least five cells. Approved is
							// green, Declined is violet-red, and any other status is goldenrod.
							if (row[4]=="Approved")
								f.BackgroundColor = Colors.PaleGreen;
							else if (row[4] == "Declined")
								f.BackgroundColor = Colors.PaleVioletRed;
							else
								f.BackgroundColor = Colors.PaleGoldenrod;

							f.BorderColor = Colors.Black;
							f.Margin = new Thickness(1);
							f.Padding = 10;
							l.VerticalTextAlignment = TextAlignment.Center;
							l.HorizontalTextAlignment = TextAlignment.Start;
							l.HorizontalOptions = LayoutOptions.FillAndExpand;
							l.Text = cell;
							if (nCol == 4)
							{
								l.Text = row[4] + " - " + row[0];
							}

							// Only cells 1 to 4 are placed, in grid columns 0 to 3.
							if (nCol <= 4)
							{
								f.Content = l;
								sp.Children.Add(f);
								myReturnedGrid.Children.Add(sp);
								Grid.SetRow(sp, nRow);
								Grid.SetColumn(sp, nThisCol);
								nCol++;
								nThisCol++;
							}
						}
					}

					StackLayout sp1 = new StackLayout();
					MyButton b = new MyButton { szTag = szMessID, szType = szMessType, Text = "View" };
					b.HorizontalOptions = LayoutOptions.FillAndExpand;
					b.VerticalOptions = LayoutOptions.FillAndExpand;
					b.Pressed += (object sender, EventArgs args) =>
					{
						// Reads row[5] to row[9]. The flag is true only when row[7] is "0", row[8]
						// differs from this employee's ID, and row[9] is "Awaiting".
						Navigation.PushAsync(new broganleaveresponsemessage(m_szID, row[5], row[6], row[7]=="0" && row[8] != m_szID && row[9]=="Awaiting",this));
					};
					Frame f1 = new Frame { HorizontalOptions = LayoutOptions.Fill };
					if (row[4] == "Approved")
						f1.BackgroundColor = Colors.PaleGreen;
					else if (row[4] == "Declined")
						f1.BackgroundColor = Colors.PaleVioletRed;
					else
						f1.BackgroundColor = Colors.PaleGoldenrod;
					
					f1.BorderColor = Colors.Black;
					f1.Margin = new Thickness(0);
					f1.Padding = new Thickness(0);
					f1.Content = b;
					sp1.Children.Add(f1);
					myReturnedGrid.Children.Add(sp1);
					Grid.SetRow(sp1, nRow);
					// nThisCol is 4 here only when all four data columns were filled. A shorter row
					// puts the View button in an earlier column.
					Grid.SetColumn(sp1, nThisCol);
					nCol++;
					nThisCol++;

					nRow++;
				}

				// Ends the batch begun above, so the layout is applied once rather than once per
				// child.
				myReturnedGrid.BatchCommit();

				mainPanel.Children.Add(myReturnedGrid);


				// Makes the scroll view measure again to fit the new grid.
				myscroll.InvalidateMeasure();
			}
		}
		return true;
	}
}
