/*
 * Opens a clocking report for one person's ID over a chosen date range. The two-argument
 * constructor stores the ID and name, brands the page from App.mp, hides navigation and defaults
 * to the last seven days. The date handlers keep start no later than end, and Search passes
 * whole-day bounds to clockreport.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

using EmployeeRota;

namespace EmployeeRota.Views;

public partial class clockings : ContentPage
{
    /// <summary>
    /// Stays "-1" when the parameterless constructor is used.
    /// </summary>
    string m_szID = "-1";
    string m_szName = "";
    public clockings()
	{
		InitializeComponent();
	}

    public clockings(string szID, string szName)
    {
        
        InitializeComponent();
        BrandPage();
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);

        m_szID = szID;
        m_szName = szName;
        lblStaffName.Text = szName;
        DateTime dt = DateTime.Now;
        DateTo.Date = dt.Date;
        // AddDays(-6) plus today gives seven days, e.g. To on day 10 gives From on day 4.
        DateFrom.Date = dt.Date.AddDays(-6);
        
    }

    public void BrandPage()
    {
        lblCompany.Text = App.mp.m_szName;

        btnSearch.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        btnBack.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
    }

    /// <summary>
    /// Shows the alert and returns true; fd is not read.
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

    private void Search_Tapped(object sender, EventArgs e)
    {
        // Times 00:00:00 and 23:59:59 make both end days inclusive.
        string szFrom = DateFrom.Date.Value.ToString("yyyy-MM-dd 00:00:00");
        string szTo = DateTo.Date.Value.ToString("yyyy-MM-dd 23:59:59");

        // If the range is inverted, nothing is pushed.
        if(DateTo.Date<DateFrom.Date)
        {
            DisplayAlert("Warning", "End date cannot be before start date", "Close");
            return;
        }

        Navigation.PushAsync(new clockreport(szFrom, szTo, m_szID,m_szName));
        return;
    }

    private void DateTo_DateSelected(object sender, DateChangedEventArgs e)
    {
        // Moves the other picker rather than rejecting, so picker changes never leave the range
        // inverted.
        if(DateTo.Date<DateFrom.Date)
        {
            DateFrom.Date = DateTo.Date;
        }
    }

    private void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
    {
        if (DateTo.Date < DateFrom.Date)
        {
            DateTo.Date = DateFrom.Date;
        }
    }
}
