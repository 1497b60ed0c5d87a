using System;
using System.Net.Sockets;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Collections.Generic;
#if ANDROID
using Firebase;
using Firebase.Messaging;
using Android.App;
using Android.Widget;
#endif
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace EmployeeRota.Views;

public partial class addmessage : ContentPage
{
	private messages m_msgs;
	private string m_szID = "-1";
	private string m_szName = "";
	private List<int> IDs = new System.Collections.Generic.List<int>();
	private string[][] szEmployeeDetails;
	private string[][] szHolidayBlockDetails;

	public addmessage()
	{
		InitializeComponent();
	}
	public addmessage(string szID, string szName, messages msgs)
	{
		InitializeComponent();
		BrandPage();


		NavigationPage.SetHasNavigationBar(this, false);
		NavigationPage.SetHasBackButton(this, false);
		m_szID = szID;
		m_szName = szName;
		m_msgs = msgs;
		lblStaffName.Text = szName;

		if (App.m_szCustomer != "Altemex Court" && App.m_szCustomer != "Dratevo House")
			cbType.Items.Add("General Message");
		cbType.Items.Add("Holiday Request");
		if (App.m_szCustomer == "Altemex Court" || App.m_szCustomer == "Dratevo House")
			cbType.Items.Add("Request");
		cbType.SelectedIndex = 0;

	}
	public void BrandPage()
	{
		lblCompany.Text = App.mp.m_szName;
		btnSave.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
		btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
	}
	public Boolean HandleReturn1006(string szIn)
	{
		if (szIn != null)
		{
			cbRecipient.Items.Clear();
			szEmployeeDetails = App.mp.getReturnedRows(szIn);

			cbRecipient.Items.Add("<Select Employee>");
			IDs.Clear();
			IDs.Add(0);
			string szOldName = "";
			foreach (string[] szRow in szEmployeeDetails)
			{
				if (szOldName != szRow[1] + ", " + szRow[2])
				{
					cbRecipient.Items.Add(szRow[1] + ", " + szRow[2]);
					IDs.Add(App.mp.Int32Parse(szRow[0]));
					szOldName = szRow[1] + ", " + szRow[2];
				}
			}
			cbRecipient.SelectedIndex = 0;
			if (App.m_szCustomer == "Altemex Court" || App.m_szCustomer == "Dratevo House")
			{
			 	//Get blocked days
				string szSQL = "select DOC_ID, BlockHolidayRequestsStart, BlockHolidayRequestsEnd from template_60210 order by BlockHolidayRequestsStart ";
				App.mp.CallServerFunctionRetry("GetSQLData?TID=60210&szSQL=" + App.Encrypt(szSQL), false, HandleReturn60210, HandleFail, true);
			}

		}
		return true;
	}
	public Boolean HandleReturn60210(string szIn)
	{
		if (szIn != null)
			szHolidayBlockDetails = App.mp.getReturnedRows(szIn);
		return true;
	}      
	public Boolean HandleFail(FailData fd)
	{
		DisplayAlert("Communications Problem", "Server not found", "Close");
		return true;

	}

	void Back_Tapped(System.Object sender, EventArgs e)
	{
		Navigation.PopAsync();
	}

	void Save_Tapped(System.Object sender, EventArgs e)
	{
		try
		{
			if (szHolidayBlockDetails != null)
			{
				bool Blocked = false;
				foreach (string[] sz in szHolidayBlockDetails)
				{
					DateTime from = DateTime.Parse(sz[1]);
					DateTime to = DateTime.Parse(sz[2]);

					if ((HolidayFrom.Date <= to.Date) && (HolidayTo.Date >= from.Date))
						Blocked = true;
				}
				if (Blocked)
				{
					DisplayAlert("Holiday Disallowed", "Holiday is being requested at a time that is disallowed", "Close");
					return;
				}
			}
			if (szEmployeeDetails != null)
			{
				if (cbRecipient.SelectedIndex > 0)
				{
					string szNotes = Notes.Text;
					if (szNotes == null)
						szNotes = "";

					App.mp.CallServerFunctionRetry("AndroidSendMessage?nID=" + m_szID +
																  "&szSender=" + App.Encrypt(m_szName) +
																  "&nRecipientID=" + IDs[cbRecipient.SelectedIndex] +
																  "&szRecipient=" + App.Encrypt(cbRecipient.Items[cbRecipient.SelectedIndex]) +
																  "&szType=" + App.Encrypt(cbType.Items[cbType.SelectedIndex]) +
																  "&szNotes=" + App.Encrypt(szNotes) +
																  "&dtFrom=" + HolidayFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") +
																  "&dtTo=" + HolidayTo.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") +
																  "&TimeLogged=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
																  false, HandleReturn, HandleFail, true);
				}
				else
					DisplayAlert("Problem sending message", "Please select an employee", "Close");
			}
		}
		catch (Exception ex)
		{

			DisplayAlert("Problem sending message", ex.Message, "Close");

		}
	}
	public Boolean HandleReturn(string szIn)
	{
		if (szIn != "Error")
		{
			// Repopulate the message list
			m_msgs.FindMessages();

			// Back to whence we came from
			Navigation.PopAsync();
		}
		else
			DisplayAlert("Communications Problem", "Web Service Error", "Close");
		return true;

	}
	void DateTo_DateSelected(System.Object sender, Microsoft.Maui.Controls.DateChangedEventArgs e)
	{
		if (HolidayTo.Date < HolidayFrom.Date)
			HolidayFrom.Date = HolidayTo.Date;
	}

	void DateFrom_DateSelected(System.Object sender, Microsoft.Maui.Controls.DateChangedEventArgs e)
	{
		if (HolidayTo.Date < HolidayFrom.Date)
			HolidayTo.Date = HolidayFrom.Date;
	}

	void OnType(System.Object sender, System.EventArgs e)
	{
		int.TryParse(m_szID, out int nEmpID);
		if (cbType.Items[cbType.SelectedIndex] == "General Message")
		{
			HolidayFrom.IsEnabled = false;
			HolidayTo.IsEnabled = false;
			hfrom.IsEnabled = false;
			hto.IsEnabled = false;
			string szSQL = "select DOC_ID, CARERSSurname, CARERSFirstName from template_1006 where CARERSFormerResident=0 and DOC_ID>0 and DOC_ID<>" + nEmpID + " order by CARERSSurname, CARERSFirstName ";
			App.mp.CallServerFunctionRetry("GetSQLData?TID=1006&szSQL=" + App.Encrypt(szSQL), false, HandleReturn1006, HandleFail, true);
		}
		else
		{
			HolidayFrom.IsEnabled = true;
			HolidayTo.IsEnabled = true;
			hfrom.IsEnabled = true;
			hto.IsEnabled = true;

			if (App.mp.Int32Parse(App.m_szServiceVer) > 1018)
			{
				App.mp.CallServerFunctionRetry("GetManagerTo?empID=" + m_szID, false, HandleReturn1006, HandleFail, true);
			}
			else
			{
				string szSQL = "select DOC_ID, CARERSSurname, CARERSFirstName from template_1006 where CARERSFormerResident=0 and DOC_ID>0 and DOC_ID<>" + nEmpID + " order by CARERSSurname, CARERSFirstName ";
				App.mp.CallServerFunctionRetry("GetSQLData?TID=1006&szSQL=" + App.Encrypt(szSQL), false, HandleReturn1006, HandleFail, true);
			}
		}
	}
}
