/*
 * Lets an employee record a holiday absence and the handover of their phone, car, laptop and work.
 * The constructor asks the server for the employee's dependents, and HandleReturn1006 fills three
 * pickers with them, keeping a list of IDs alongside each picker. Picker handlers show or hide the
 * follow-up fields. Changing either date clears CoverOK, so a successful cover check
 * (Cover_Tapped, then HandleCover) must come after the last date change. Save_Tapped runs
 * AllowSend, builds an encrypted record and sends it; on success HandleReturn refreshes m_msgs and
 * pops the page.
 */
namespace EmployeeRota.Views;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class broganaddmessage : ContentPage
{
	/// <summary>
	/// Messages page whose FindMessages is called after a successful send.
	/// </summary>
	private broganmessages m_msgs;
	private string m_szID = "-1";
	private string m_szName = "";
	string[][] szEmployeeDetails;

	/// <summary>
	/// Only loads the XAML: no branding and no server request, so the pickers stay empty.
	/// </summary>
	public broganaddmessage()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Each ID list runs alongside its picker's Items, with "0" at index 0 for the "Please
	/// select..." entry, so a picker's SelectedIndex indexes its list directly in Save_Tapped.
	/// </summary>
	List<string> PhoneGivenID = new List<string>();
	List<string> PhoneRedirectID = new List<string>();
	List<string> WorkRedirectID = new List<string>();
	/// <summary>
	/// Starts false, is set true only by an "OK" reply in HandleCover, and is cleared by either
	/// date handler.
	/// </summary>
	bool CoverOK;

	public broganaddmessage(string szID,string szName,broganmessages msgs)
	{
		InitializeComponent();
		BrandPage();
		NavigationPage.SetHasNavigationBar(this, false);
		NavigationPage.SetHasBackButton(this, false);
		m_szID = szID;
		m_szName = szName;
		m_msgs = msgs;
		lblStaffName.Text = szName;
		HolidayFrom.IsVisible = true;
		HolidayTo.IsVisible = true;
		hfrom.IsVisible = true;
		hto.IsVisible = true;
		// The dependents reply goes to HandleReturn1006; a failed request goes to HandleFail.
		App.mp.CallServerFunctionRetry("GetBroganDependents?empID=" + m_szID, false, HandleReturn1006, HandleFail, true);
	}

	public void BrandPage()
	{
		lblCompany.Text = App.mp.m_szName;
		btnSave.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
		btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
		btnCover.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
		btnCover.TextColor = Color.FromArgb(App.mp.m_szTextColour);

	}

	/// <summary>
	/// The placeholders are added before any rows, so every picker and ID list has the same length
	/// and the same index 0.
	/// </summary>
	public bool HandleReturn1006(string szIn)
	{
		tbMobileGivenTo.Items.Add("Please select...");
		tbMobileGivenTo.SelectedIndex = 0;
		tbPhoneRedirectedTo.Items.Add("Please select...");
		tbPhoneRedirectedTo.SelectedIndex = 0;
		tbWorkHandedTo.Items.Add("Please select...");
		tbWorkHandedTo.SelectedIndex = 0;
		PhoneGivenID.Add("0");
		PhoneRedirectID.Add("0");
		WorkRedirectID.Add("0");
		if (szIn != null)
		{
			szEmployeeDetails = App.mp.getReturnedRows(szIn);
			string szDepends = "";
			int i = 0;
			foreach (string[] ss in szEmployeeDetails)
			{
				szDepends += ss[0] + ss[1] + ss[2] + "\r\n";
				// Every row goes into the dependents label, but the second row (i == 1) is left
				// out of the pickers. With three rows the ID lists become "0", the ID from row 0
				// and the ID from row 2, with ss[3] as the ID and ss[1] + ss[2] as the shown text.
				if (i != 1)
				{
					tbMobileGivenTo.Items.Add(ss[1] + ss[2]);
					tbPhoneRedirectedTo.Items.Add(ss[1] + ss[2]);
					tbWorkHandedTo.Items.Add(ss[1] + ss[2]);
					PhoneGivenID.Add(ss[3]);
					PhoneRedirectID.Add(ss[3]);
					WorkRedirectID.Add(ss[3]);
				}
				i++;
			}
			lblDependents.Text = szDepends;
		}

		// Each Yes/No picker holds placeholder = 0, Yes = 1 and No = 2. Save_Tapped sends
		// SelectedIndex - 1, so Yes goes as 0, No as 1 and an unanswered hidden picker as -1.
		swMobile.Items.Add("Please select...");
		swMobile.SelectedIndex = 0;
		swMobile.Items.Add("Yes");
		swMobile.Items.Add("No");
		// tbWorkHandedTo is never hidden, so AllowSend always requires a choice for it.
		tbMobileGivenTo.IsVisible = false;
		lblMobileGivenTo.IsVisible = false;
		tbPhoneRedirectedTo.IsVisible = false;
		lblPhoneRedirectedTo.IsVisible = false;

		swIwillhandle.Items.Add("Please select...");
		swIwillhandle.Items.Add("Yes");
		swIwillhandle.Items.Add("No");
		swIwillhandle.IsVisible = false;
		swIwillhandle.SelectedIndex = 0;
		lblIwillhandle.IsVisible = false;

		swCar.Items.Add("Please select...");
		swCar.SelectedIndex = 0;
		swCar.Items.Add("Yes");
		swCar.Items.Add("No");
		tbCar.IsVisible = false;
		tbCarKeys.IsVisible = false;
		lblCar.IsVisible = false;
		lblCarKeys.IsVisible = false;

		swLaptop.Items.Add("Please select...");
		swLaptop.SelectedIndex = 0; swLaptop.Items.Add("Yes");
		swLaptop.Items.Add("No");
		tbLaptop.IsVisible = false;
		lblLaptop.IsVisible = false;
		return true;
	}

	/// <summary>
	/// Shared by all three server calls. It re-enables Save because Save_Tapped disables it once a
	/// request is queued.
	/// </summary>
	public bool HandleFail(FailData fd)
	{
		btnSave.IsEnabled = true;
		DisplayAlert("Communications Problem", "Server not found", "Close");
		return true;
	}

	private void Back_Tapped(object sender, EventArgs e)
	{
		Navigation.PopAsync();
	}

	/// <summary>
	/// Only visible controls are checked, in the order below, and the first failure shows its alert
	/// and stops. A picker left on index 0 counts as unanswered. CoverOK is checked last, so a form
	/// that is otherwise complete still needs the cover check.
	/// </summary>
	private bool AllowSend()
	{
		if (tbMobileGivenTo.IsVisible)
		{ 
			if (tbMobileGivenTo.SelectedIndex == 0)
			{
				DisplayAlert("Incorrect selection", "You must select who is to receive your mobile phone", "Close");
				return false;
			}
		}
		if (tbPhoneRedirectedTo.IsVisible)
		{
			if (tbPhoneRedirectedTo.SelectedIndex == 0)
			{
				DisplayAlert("Incorrect selection", "You must select who your phone is to be redirected to", "Close");
				return false;
			}
		}
		if (tbWorkHandedTo.IsVisible)
		{
			if (tbWorkHandedTo.SelectedIndex == 0)
			{
				DisplayAlert("Incorrect selection", "You must select who your work is to be handed to", "Close");
				return false;
			}
		}
		if (swMobile.IsVisible)
		{ 
			if (swMobile.SelectedIndex == 0)
			{
				DisplayAlert("Incorrect selection", "You must select if you have a mobile phone", "Close");
				return false;
			}
		}
		if (swIwillhandle.IsVisible)
		{
			if (swIwillhandle.SelectedIndex == 0)
			{
				DisplayAlert("Incorrect selection", "You must select if you are to handle your calls while you are away", "Close");
				return false;
			}
		}
		if (swCar.IsVisible)
		{
			if (swCar.SelectedIndex == 0)
			{
				DisplayAlert("Incorrect selection", "You must select if you have a car", "Close");
				return false;
			}
		}
		if (swLaptop.IsVisible)
		{
			if (swLaptop.SelectedIndex == 0)
			{
				DisplayAlert("Incorrect selection", "You must select if you have a laptop", "Close");
				return false;
			}
		}
		if (tbCar.IsVisible)
		{
			if (tbCar.Text == null || tbCar.Text == "")
			{
				DisplayAlert("Incorrect selection", "You must indicate where your car will be left", "Close");
				return false;
			}
		}
		if (tbCarKeys.IsVisible)
		{
			if (tbCarKeys.Text == null || tbCarKeys.Text == "")
			{
				DisplayAlert("Incorrect selection", "You must indicate where your car keys will be left", "Close");
				return false;
			}
		}
		if (tbLaptop.IsVisible)
		{
			if (tbLaptop.Text == null || tbLaptop.Text == "")
			{
				DisplayAlert("Incorrect selection", "You must indicate where your laptop will be left", "Close");
				return false;
			}
		}
		if(CoverOK == false)
		{
			DisplayAlert("Incorrect selection", "You must confirm cover staff have no holiday and you have not exceeded maximum use of single day allowance","Close");
			return false;
		}
		return true;
	}

	private void Save_Tapped(object sender, EventArgs e)
	{
		try
		{
			if (AllowSend())
			{
				string szLog = (swMobile.SelectedIndex - 1).ToString() + ";;;" + (swIwillhandle.SelectedIndex - 1).ToString() + ";;;" +
								PhoneGivenID[tbMobileGivenTo.SelectedIndex] + ";;;" + PhoneRedirectID[tbPhoneRedirectedTo.SelectedIndex] + ";;;" +
								(swCar.SelectedIndex - 1).ToString() + ";;;" + tbCar.Text + ";;;" + tbCarKeys.Text + ";;;" + (swLaptop.SelectedIndex - 1).ToString() + ";;;" + tbLaptop.Text + ";;;" +
								WorkRedirectID[tbWorkHandedTo.SelectedIndex]+ ";;;";
                App.mp.CallServerFunctionRetry("SendBroganHolidayMessage?nID=" + m_szID + "&dtFrom=" + HolidayFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") +
                    "&dtTo=" + HolidayTo.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&TimeLogged=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                    "&Record=" + App.Encrypt(szLog), false, HandleReturn, HandleFail, true);
				// Stops a second submit while the request is pending. HandleReturn and HandleFail
				// turn it back on.
				btnSave.IsEnabled = false;
            }
        }
		catch (Exception ex)
		{
			DisplayAlert("Problem sending message", ex.Message, "Close");
		}
	}

	/// <summary>
	/// Any reply other than exactly "Error" counts as success.
	/// </summary>
	public bool HandleReturn(string szIn)
	{
		if (szIn != "Error")
		{
			m_msgs.FindMessages();
			Navigation.PopAsync();
		}
		else
		{
			btnSave.IsEnabled = true;
			DisplayAlert("Communications Problem", "Web Service Error", "Close");
		}
		return true;
	}

	/// <summary>
	/// Moves From back so the range is never reversed. Clearing CoverOK forces a new cover check
	/// for the changed dates.
	/// </summary>
	private void DateTo_DateSelected(object sender, DateChangedEventArgs e)
	{
		CoverOK = false;
		if (HolidayTo.Date < HolidayFrom.Date)
		{
			HolidayFrom.Date = HolidayTo.Date;
		}
	}

	/// <summary>
	/// Mirrors DateTo_DateSelected by moving To forward instead.
	/// </summary>
	private void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
	{
		CoverOK = false;
		if (HolidayTo.Date < HolidayFrom.Date)
		{
			HolidayTo.Date = HolidayFrom.Date;
		}
	}

	private void swMobile_Toggled(object sender, EventArgs e)
	{
		if (swMobile.SelectedIndex == 1)
		{
			swIwillhandle.IsVisible = true;
			swIwillhandle.SelectedIndex = 0;
			lblIwillhandle.IsVisible = true;
			tbMobileGivenTo.IsVisible = false;
			lblMobileGivenTo.IsVisible = false;
			tbPhoneRedirectedTo.IsVisible = false;
			lblPhoneRedirectedTo.IsVisible = false;

		}
		else if (swMobile.SelectedIndex == 2)
		{
			swIwillhandle.IsVisible = false;
			swIwillhandle.SelectedIndex = 0;
			lblIwillhandle.IsVisible = false;
			tbMobileGivenTo.IsVisible = false;
			lblMobileGivenTo.IsVisible = false;
			tbPhoneRedirectedTo.IsVisible = true;
			lblPhoneRedirectedTo.IsVisible = true;
		}
		else
		{
			swIwillhandle.IsVisible = false;
			swIwillhandle.SelectedIndex = 0;
			lblIwillhandle.IsVisible = false;
			tbMobileGivenTo.IsVisible = false;
			lblMobileGivenTo.IsVisible = false;
			tbPhoneRedirectedTo.IsVisible = false;
			lblPhoneRedirectedTo.IsVisible = false;
		}
	}

	/// <summary>
	/// Only No (2) asks who receives the mobile phone.
	/// </summary>
	private void swIwillhandle_Toggled(object sender, EventArgs e)
	{
		if (swIwillhandle.SelectedIndex == 1)
		{
			tbMobileGivenTo.IsVisible = false;
			lblMobileGivenTo.IsVisible = false;
		}
		else if (swIwillhandle.SelectedIndex == 2)
		{
			tbMobileGivenTo.IsVisible = true;
			lblMobileGivenTo.IsVisible = true;
		}
		else
		{
			tbMobileGivenTo.IsVisible = false;
			lblMobileGivenTo.IsVisible = false;
		}
	}

	/// <summary>
	/// Only Yes shows the car fields, which AllowSend then requires to be non-empty.
	/// </summary>
	private void swCar_Toggled(object sender, EventArgs e)
	{
		if (swCar.SelectedIndex == 1)
		{
			tbCar.IsVisible = true;
			tbCarKeys.IsVisible = true;
			lblCar.IsVisible = true;
			lblCarKeys.IsVisible = true;
		}
		else
		{
			tbCar.IsVisible = false;
			tbCarKeys.IsVisible = false;
			lblCar.IsVisible = false;
			lblCarKeys.IsVisible = false;
		}
	}

	private void swLaptop_Toggled(object sender, EventArgs e)
	{
		if (swLaptop.SelectedIndex == 1)
		{
			tbLaptop.IsVisible = true;
			lblLaptop.IsVisible = true;
		}
		else
		{
			tbLaptop.IsVisible = false;
			lblLaptop.IsVisible = false;
		}
	}

	private void Cover_Tapped(object sender, EventArgs e)
	{
		// To + 1 day - From gives the inclusive span. With From = To = one day at midnight, the
		// span is 24h < 26h, so nSingle=1. With To one day later it is 48h, so nSingle=0.
		if ((HolidayTo.Date + new TimeSpan(1, 0, 0, 0)) - HolidayFrom.Date < new TimeSpan(26, 0, 0))
		{
			App.mp.CallServerFunctionRetry("GetBroganCover?nID=" + m_szID + "&dtFrom=" + HolidayFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") +
				"&dtTo=" + HolidayTo.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&nSingle=1", false, HandleCover, HandleFail, true);
		}
		else
		{
			App.mp.CallServerFunctionRetry("GetBroganCover?nID=" + m_szID + "&dtFrom=" + HolidayFrom.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") +
				"&dtTo=" + HolidayTo.Date.Value.ToString("yyyy-MM-dd HH:mm:ss") + "&nSingle=0", false, HandleCover, HandleFail, true);
		}
	}

	/// <summary>
	/// The length check keeps Substring from throwing on a reply shorter than two characters. For
	/// any other reply, each row is shown as "column0 - column1", and CoverOK is left as it was.
	/// </summary>
	public bool HandleCover(string szIn)
	{
		if (szIn.Length >= 2 && szIn.Substring(0, 2) == "OK")
		{
			DisplayAlert("No problems with allocation", "Please continue", "Close");
			CoverOK = true;
		}
		else
		{
			string[][] szRows = App.mp.getReturnedRows(szIn);
			string szReady = "";
			foreach (string[] ss in szRows)
			{
				szReady += ss[0] + " - " + ss[1] + "\r\n";
			}
			DisplayAlert("Unable to process allocation", szReady, "Close");
		}
		return true;
	}
}
