namespace EmployeeRota.Views;

public partial class broganleavemessages : ContentPage
{
	string m_szID = "-1";
	string m_szName = "";

	public broganleavemessages()
	{
		InitializeComponent();
	}	
	
	public broganleavemessages(string szID, string szName)
	{
		InitializeComponent();
		// BrandPage reads settings colours with Color.FromArgb, so those settings must hold valid
		// colour strings. The parameterless constructor skips branding and loading.
		BrandPage();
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
		// An ID that does not parse to a positive number means no employee is linked, and no
		// server call is made.
		if (App.mp.Int32Parse(m_szID)>0)
			App.mp.CallServerFunctionRetry("BroganLeaveMessageResponse?nID=" + m_szID + "&nMessID=0&bCheck=0&declinereason=" + App.Encrypt(" "), false, HandleReturn, HandleFail, true);
		else
			DisplayAlert("Warning", "An employee name is not attached to this user", "Close");
	}

	/// <summary>
	/// Sends a response for message messid with action act, then redraws the table from the reply
	/// through HandleReturn.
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
		// The old table is cleared before the null and empty checks, so a null or empty reply
		// leaves the panel blank.
		mainPanel.Children.Clear();

		if (szIn != null)
		{
			string[][] dd = App.mp.getReturnedRows(szIn);
			if (dd.Length > 0)
			{
				// Row 0 holds the header, so data rows start at grid row 1.
				int ye = 1;

				Grid myReturnedGrid = new Grid();
				// Batching defers layout until BatchCommit, so the grid is measured once instead
				// of once for every added cell.
				myReturnedGrid.BatchBegin();
				myReturnedGrid.Margin = 0;
				myReturnedGrid.RowSpacing = 0;
				myReturnedGrid.ColumnSpacing = 0;
				myReturnedGrid.Padding = 0;
				RowDefinition r1 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
				myReturnedGrid.RowDefinitions.Add(r1);

				string[] tops = new string[] { "Unpaid Leave", "From", "To", "Status", "View" };

				for (int loop = 0; loop < 5; loop++)
				{
					StackLayout sneee = new StackLayout();
					Frame frrr = new Frame { HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Color.FromArgb(App.mp.m_szColour), BorderColor = Colors.Black, Margin = new Thickness(1), Padding = 10 };
					Label nekkslab = new Label { TextColor = Colors.Black, Margin = new Thickness(0) };
					ColumnDefinition cd1 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
					myReturnedGrid.ColumnDefinitions.Add(cd1);
					nekkslab.VerticalTextAlignment = TextAlignment.Center;
                    nekkslab.FontAttributes = FontAttributes.Bold;
					nekkslab.HorizontalTextAlignment = TextAlignment.Start;
					nekkslab.HorizontalOptions = LayoutOptions.FillAndExpand;
                    nekkslab.Text = tops[loop];
					frrr.Content = nekkslab;
					sneee.Children.Add(frrr);
					myReturnedGrid.Children.Add(sneee);
					Grid.SetRow(sneee, (int)0);
					Grid.SetColumn(sneee, loop);
				}

				foreach (string[] row in dd)
				{
					r1 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
					myReturnedGrid.RowDefinitions.Add(r1);
					int defmv = 0;
					int loopcol = 0;
					string myid = "0";
					string myType = "General Message";

					// Field 0 is skipped, and fields 1 to 4 fill grid columns 0 to 3. Any later
					// field is read but never drawn. A row with fewer than 10 fields fails when
					// row[4] or the View handler indexes past its end.
					foreach (string bit in row)
					{
						if (defmv == 0)
						{
							defmv++;
						}
						else
						{
							StackLayout sne = new StackLayout();
							Label nekslab = new Label { TextColor = Colors.Black, Margin = new Thickness(0) };
							Frame frrf = new Frame { HorizontalOptions = LayoutOptions.Fill };
							// Every cell in a row takes its colour from row[4], whatever column
							// the cell is in. "Approved" gives green, "Declined" gives red, and
							// any other value, including pending, gives goldenrod.
							if (row[4]=="Approved")
								frrf.BackgroundColor = Colors.PaleGreen;
							else if (row[4] == "Declined")
								frrf.BackgroundColor = Colors.PaleVioletRed;
							else
								frrf.BackgroundColor = Colors.PaleGoldenrod;

							frrf.BorderColor = Colors.Black;
							frrf.Margin = new Thickness(1);
							frrf.Padding = 10;
							nekslab.VerticalTextAlignment = TextAlignment.Center;
							nekslab.HorizontalTextAlignment = TextAlignment.Start;
							nekslab.HorizontalOptions = LayoutOptions.FillAndExpand;
							nekslab.Text = bit;
							// The Status column (field 4) shows the status and field 0 joined by "
							// - ". For example, "Approved" and "Smith" give "Approved - Smith".
							if (defmv == 4)
							{
								nekslab.Text = row[4] + " - " + row[0];
							}

							if (defmv <= 4)
							{
								frrf.Content = nekslab;
								sne.Children.Add(frrf);
								myReturnedGrid.Children.Add(sne);
								Grid.SetRow(sne, ye);
								Grid.SetColumn(sne, loopcol);
								defmv++;
								loopcol++;
							}
						}
					}

					StackLayout sne2 = new StackLayout();
					MyButton btnbn = new MyButton { szTag = myid, szType = myType, Text = "View" };
					btnbn.HorizontalOptions = LayoutOptions.FillAndExpand;
					btnbn.VerticalOptions = LayoutOptions.FillAndExpand;
					btnbn.Pressed += (object sender, EventArgs args) =>
					{
						// The handler captures this row's array, so each View button opens its own
						// row. The last flag is true only when field 7 is "0", field 8 is not this
						// user's ID, and field 9 is "Awaiting".
						Navigation.PushAsync(new broganleaveresponsemessage(m_szID, row[5], row[6], row[7]=="0" && row[8] != m_szID && row[9]=="Awaiting",this));
					};
					Frame frrf2 = new Frame { HorizontalOptions = LayoutOptions.Fill };
					if (row[4] == "Approved")
						frrf2.BackgroundColor = Colors.PaleGreen;
					else if (row[4] == "Declined")
						frrf2.BackgroundColor = Colors.PaleVioletRed;
					else
						frrf2.BackgroundColor = Colors.PaleGoldenrod;
					
					frrf2.BorderColor = Colors.Black;
					frrf2.Margin = new Thickness(0);
					frrf2.Padding = new Thickness(0);
					frrf2.Content = btnbn;
					sne2.Children.Add(frrf2);
					myReturnedGrid.Children.Add(sne2);
					Grid.SetRow(sne2, ye);
					// loopcol is 4 here only when all four data columns were filled. A shorter row
					// puts the View button in an earlier column.
					Grid.SetColumn(sne2, loopcol);
					defmv++;
					loopcol++;

					ye++;
				}

				myReturnedGrid.BatchCommit();

				mainPanel.Children.Add(myReturnedGrid);


				myscroll.InvalidateMeasure();
			}
		}
		return true;
	}
}
