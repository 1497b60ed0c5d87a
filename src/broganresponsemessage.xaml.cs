
/*
 * Shows the details of one message and lets the user agree to it, deny it with a reason, or leave.
 * The full constructor stores the IDs and the parent list page, sets button visibility, then
 * requests the message status from the server. The reply is unpacked row by row into the page's
 * labels. Agree and Deny report back through the parent's FindMessagesAndCheck before closing the
 * page; Cancel only closes it.
 */
namespace EmployeeRota.Views;

public partial class broganresponsemessage : ContentPage
{
    /// <summary>
    /// The IDs stay "-1" and m_bm stays null unless the five-argument constructor replaces them.
    /// </summary>
    private string m_szID = "-1";
    private string m_szEmpID = "-1";
    private string m_szMessID = "-1";
    private bool m_buttonEnable;
    private broganmessages m_bm;

	public broganresponsemessage()
	{
		InitializeComponent();
	}
	public broganresponsemessage(string szEmpID, string szID, string szMessID, bool buttonEnable, broganmessages bm)
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);
        m_szID = szID;
        m_szEmpID = szEmpID;
        m_szMessID = szMessID;
        m_buttonEnable = buttonEnable;
        m_bm = bm;
        // Runs before the server request, so the buttons are shown or hidden before any data
        // arrives.
        BrandPage();
        // The IDs are joined into the query text unencoded. A reply goes to HandleReturn and a
        // failure to HandleFail.
        App.mp.CallServerFunctionRetry("EvretorMessageStatus?empID=" + m_szEmpID + "&nID=" + m_szID, false, HandleReturn, HandleFail, true);
    }

    public void BrandPage()
    {
        lblCompany.Text = App.mp.m_szName;
        btnCancel.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        if (m_buttonEnable)
        {
            btnAgree.IsVisible = true;
            btnDeny.IsVisible = true;
            mainPanel3.IsVisible = true;
        }
        else
        {
            btnAgree.IsVisible = false;
            btnDeny.IsVisible = false;
            mainPanel3.IsVisible = false;
        }
    }

    private  void btnAgree_Clicked(object sender, EventArgs e)
    {
        m_bm.FindMessagesAndCheck(m_szMessID, 1, "");
        Navigation.PopAsync();
    }

    private void btnDeny_Clicked(object sender, EventArgs e)
    {
        // Null and empty text both block the deny, but whitespace passes: " " has length 1.
        if (DeclineReason.Text == null || DeclineReason.Text.Length == 0)
            DisplayAlert("Error", "You must enter a reason for declining holiday", "Close");
        else
        { 
            // Deny sends status 2 with the typed reason, while Agree sends 1 with an empty reason.
            m_bm.FindMessagesAndCheck(m_szMessID, 2, DeclineReason.Text);
            Navigation.PopAsync();
        }
    }

    private void btnCancel_Clicked(object sender, EventArgs e)
    {
        Navigation.PopAsync();
    }

    public bool HandleFail(FailData fd)
    {
        DisplayAlert("Communications Problem", "Server not found", "Close");
        return true;
    }


    public bool HandleReturn(string szIn)
    {
        if(szIn != null)
        {
            // unpick data passed in
            string[][] data = App.mp.getReturnedRows(szIn);
            // The row index alone picks the target label. Rows past index 9 are ignored, and a
            // short reply leaves the later labels unchanged.
            for (int i = 0; i < data.Count(); i++)
            {
                var col = data[i];
                if (i == 0)
                {
                    info.Text = col[0];
                }
                else if (i == 1)
                {
                    work.Text = col[0];
                }
                else if (i == 2)
                {
                    mobile.Text = col[0];
                }
                else if (i == 3)
                {
                    car.Text = col[0];
                }
                else if (i == 4)
                {
                    laptop.Text = col[0];
                }
                else if (i == 5)
                {
                    // Rows 5 to 9 append to the label's existing text rather than replacing it.
                    // Each of these rows needs at least two columns.
                    cover1.Text += col[0];
                    cover1a.Text += col[1];

                }
                else if (i == 6)
                {
                    cover2.Text += col[0];
                    cover2a.Text += col[1];

                }
                else if (i == 7)
                {
                    cover3.Text += col[0];
                    cover3a.Text += col[1];

                }
                else if (i == 8)
                {
                    cover4.Text += col[0];
                    cover4a.Text += col[1];

                }
                else if (i == 9)
                {
                    cover5.Text += col[0];
                    cover5a.Text += col[1];
                }
                
            }
        }

        // Returns true even when szIn is null and nothing was shown.
        return true;
    }

   
}
