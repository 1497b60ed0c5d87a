/*
 * Loads an employee's messages from the server and shows them as a grid in which the user can
 * action or clear messages sent by others. The two-argument constructor stores the employee id and
 * name, applies branding and calls FindMessages. FindMessages and FindMessagesAndCheck each post a
 * request through App.mp.CallServerFunctionRetry, with HandleReturn and HandleFail as callbacks.
 * HandleReturn rebuilds mainPanel from the returned rows. Its Action and Clear buttons call
 * FindMessagesAndCheck, so after any change the grid is redrawn from the server's reply.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EmployeeRota.Views;

public partial class messages : ContentPage
{
	/// <summary>
	/// Stays "-1" unless the two-argument constructor sets it; server calls are made only when
	/// App.mp.Int32Parse of it is above zero, and it is compared as a string with each row's sender
	/// id.
	/// </summary>
	private string m_szID="-1";
	private string m_szName="";

	/// <summary>
	/// Skips branding and loading, so the id stays "-1".
	/// </summary>
	public messages()
	{
		InitializeComponent();
	}

	public messages(string szID,string szName)
	{
		InitializeComponent();
		// BrandPage writes to controls created by InitializeComponent, so it must follow that
		// call.
		BrandPage();
		NavigationPage.SetHasNavigationBar(this, false);
		NavigationPage.SetHasBackButton(this, false);

		m_szID = szID;
		m_szName = szName;
		lblStaffName.Text = szName;

		// Runs only after m_szID is assigned, because the request is built from it.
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
    /// Shows the same alert for any failure without reading fd, and returns true.
    /// </summary>
    public bool HandleFail(FailData fd)
    {
        DisplayAlert("Communications Problem", "Server not found", "Close");
        return true;
    }

    void Back_Tapped(object sender, EventArgs e)
    {
        Navigation.PopAsync();
    }

	public void FindMessages()
	{
		if(App.mp.Int32Parse(m_szID)>0)
		{
			// Needs a service version above 1015: "1016" passes, "1015" shows the warning.
			if(App.mp.Int32Parse(App.m_szServiceVer) > 1015)
			{
				string szPost="WindowsCEAllMessages?nID="+m_szID+"";
				App.mp.CallServerFunctionRetry(szPost,false,HandleReturn,HandleFail,true);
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

	private void FindMessagesAndCheck(string messid,int act,int clr)
	{
		if(App.mp.Int32Parse(m_szID)>0)
		{
			if(App.mp.Int32Parse(App.m_szServiceVer) > 1015)
			{
				// Action sends bCheck=1&bClear=0 and Clear sends bCheck=0&bClear=1; the reply goes
				// to HandleReturn, which redraws the list.
				string szPost="WindowsCEMessagesAndCheck?nID="+m_szID+"&nMessID="+messid+"&bCheck="+act.ToString()+"&bClear="+clr.ToString()+"";
				App.mp.CallServerFunctionRetry(szPost,false,HandleReturn,HandleFail,true);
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

    private void Search_Tapped(object sender, EventArgs e)
    {
		FindMessages();
    }

	private void Add_Tapped(object sender, EventArgs e)
    {
		// Passes this page to addmessage along with the employee.
		Navigation.PushAsync(new addmessage(m_szID,m_szName,this));
    }

    public bool HandleReturn(string szIn)
	{
		// Clears the panel before checking the reply, so a null or empty reply leaves an empty
		// page.
		mainPanel.Children.Clear();
		if(szIn is null)
			return true;

		string[][] szMess=App.mp.getReturnedRows(szIn);
		if(szMess.Length==0)
			return true;

		// Row 0 holds the titles, so data starts at row 1.
		int nRows=1;
		Grid titleGrid=new Grid();
		titleGrid.Margin=new Thickness(0,0,0,0);
		titleGrid.RowSpacing=0;
		titleGrid.ColumnSpacing=0;
		titleGrid.Padding=new Thickness(0,0,0,0);
		RowDefinition row=new RowDefinition();
		row.Height=new GridLength(1,GridUnitType.Star);
		titleGrid.RowDefinitions.Add( row );
		// Each title adds one star-width column, giving nine columns.
		string[] szTitles={"Time Logged","Description","Type","Notes","Actioned","From","To","Action","Clear"};
		for(int i=0;i<szTitles.Length;i++)
		{
			StackLayout cellStack=new StackLayout();
			Frame cell=new Frame();
			cell.HorizontalOptions=LayoutOptions.Fill;
			cell.BackgroundColor=Color.FromArgb(App.mp.m_szColour);
			cell.BorderColor=Colors.Black;
			cell.Margin=new Thickness(1,1,1,1);
			cell.Padding=new Thickness(10,10,10,10);

			Label prcData=new Label();
			prcData.TextColor=Colors.Black;
			prcData.Margin=new Thickness(0,0,0,0);
			ColumnDefinition column=new ColumnDefinition();
			column.Width=new GridLength(1,GridUnitType.Star);
			titleGrid.ColumnDefinitions.Add( column );
			
			prcData.VerticalTextAlignment = TextAlignment.Center;
			prcData.FontAttributes = FontAttributes.Bold;
			prcData.HorizontalTextAlignment = TextAlignment.Start;
			prcData.HorizontalOptions = LayoutOptions.FillAndExpand;

			prcData.Text=szTitles[i];
			cell.Content=prcData;
			cellStack.Children.Add(cell);
			titleGrid.Children.Add(cellStack);
			Grid.SetRow(cellStack, 0);
			Grid.SetColumn(cellStack, i);
		}

		foreach(string[] rows in szMess)
		{
			row=new RowDefinition();
			row.Height=new GridLength(1,GridUnitType.Star);
			titleGrid.RowDefinitions.Add( row );
			int nCol=0;
			int nRealcol=0;
			string szActioned="No";
			string szMessID="0";
			string szSendID="0";
			string szMessType="General Message";
			foreach(string prc in rows)
			{
				StackLayout cellStack=new StackLayout();

				Label prcData=new Label();
				prcData.TextColor=Colors.Black;
				prcData.Margin=new Thickness(0,0,0,0);
				Frame cell=new Frame();
				cell.HorizontalOptions=LayoutOptions.Fill;
				cell.BackgroundColor=Colors.Transparent;
				cell.BorderColor=Colors.Black;
				cell.Margin=new Thickness(1,1,1,1);
				cell.Padding=new Thickness(10,10,10,10);
				
				prcData.VerticalTextAlignment = TextAlignment.Center;
				prcData.HorizontalTextAlignment = TextAlignment.Start;
				prcData.HorizontalOptions = LayoutOptions.FillAndExpand;
			
				// Fields 1 (sender id) and 6 (message id) are kept but not drawn, so nCol advances
				// without nRealcol. For example, field 2 lands in grid column 1 and field 7 in
				// column 5.
				if(nCol==1)
				{
					szSendID=prc;
					nCol++;
				}
				else if(nCol == 6)
				{
					szMessID=prc;
					nCol++;
				}
				else
				{
					if(nCol == 0)
					{
						string szDate="";
						try
						{
							// Unparsable dates and dates not after 1 January 1971 show blank.
							DateTime mt=DateTime.Parse(prc);
							if(mt>new DateTime(1971,1,1))
							{
								szDate=mt.ToString("dd/MM/yyyy");
							}
						}
						catch(Exception)
						{
							szDate="";
						}
						prcData.Text=szDate;
					}
					else if((nCol == 5))
					{
						// Codes "1", "2" and "3" map to labels, and any other value stays "No";
						// szActioned also decides whether the Action button appears.
						try
						{
							if(prc=="1")
							{
								szActioned="Yes";
							}
							else if(prc=="2")
							{
								szActioned="Authorised";
							}
							else if(prc=="3")
							{
								szActioned="Disallowed";
							}
						}
						catch(Exception)
						{
							szActioned="No";
						}
						prcData.Text=szActioned;
					}
					else if((nCol == 7))
					{
						// Field 7 is shown only for messages from someone else.
						if(szSendID==m_szID)
						{
							prcData.Text="";
						}
						else
						{
							prcData.Text=prc;
						}
					}
					else if((nCol == 8))
					{
						// Field 8 is shown only for messages this employee sent.
						if(szSendID==m_szID)
						{
							prcData.Text=prc;
						}
						else
						{
							prcData.Text="";
						}
					}
					else
					{
						// The type from field 3 is kept so the buttons can refuse Holiday Request
						// and Request messages.
						if(nCol == 3)
						{
							szMessType=prc;
						}

						prcData.Text=prc;
					}
					cell.Content=prcData;
					cellStack.Children.Add(cell);
					titleGrid.Children.Add(cellStack);
					Grid.SetRow(cellStack, nRows);
					Grid.SetColumn(cellStack, nRealcol);
					nCol++;
					nRealcol++;
				}

			}
			// The stack is always placed so that the cell exists, but it gets the Action button
			// only for unactioned messages from others.
			StackLayout buttonStack=new StackLayout();
			MyButton acc=new MyButton();
			acc.szTag=szMessID;
			acc.szType=szMessType;
			acc.Text="Action";
			acc.HorizontalOptions=LayoutOptions.FillAndExpand;
			acc.VerticalOptions=LayoutOptions.FillAndExpand;
			// The handler reads the tag and type from the pressed button rather than from loop
			// variables.
			acc.Pressed+=(sender,args)=>{
				if(((MyButton)sender).szType=="Holiday Request" || ((MyButton)sender).szType=="Request")
				{
					DisplayAlert("Messaging", "You cannot action this type of message from the app", "Close");
				}
				else
				{
				    FindMessagesAndCheck(((MyButton)sender).szTag,1,0);
				}
			};
			if(szActioned=="No" && szSendID!=m_szID)
			{
				buttonStack.Children.Add(acc);
			}
			titleGrid.Children.Add(buttonStack);
			Grid.SetRow(buttonStack, nRows);
			Grid.SetColumn(buttonStack, nRealcol);
			nCol++;
			nRealcol++;
			// A fresh stack is needed because the previous one is already in the grid.
			buttonStack=new StackLayout();
			MyButton del=new MyButton();
			del.szTag=szMessID;
			del.szType=szMessType;
			del.Text="Clear";
			del.HorizontalOptions=LayoutOptions.FillAndExpand;
			del.VerticalOptions=LayoutOptions.FillAndExpand;
			del.Pressed+=(sender,args)=>{
				if(((MyButton)sender).szType=="Holiday Request" || ((MyButton)sender).szType=="Request")
				{
					DisplayAlert("Messaging", "You cannot clear this type of message from the app", "Close");
				}
				else
				{
				    FindMessagesAndCheck(((MyButton)sender).szTag,0,1);
				}
			};
			// Only messages from others can be cleared.
			if(szSendID!=m_szID)
			{
				buttonStack.Children.Add(del);
			}
			titleGrid.Children.Add(buttonStack);
			Grid.SetRow(buttonStack, nRows);
			Grid.SetColumn(buttonStack, nRealcol);
			nCol++;
			nRealcol++;
			nRows++;
		}
		mainPanel.Children.Add(titleGrid);
		// Makes the scroll view remeasure after the new grid is added.
		myscroll.InvalidateMeasure();
		return true;
	}

}
