
/*
 * Shows one leave request fetched from the server and lets the user approve or decline it. The
 * full constructor stores the IDs and the calling messages page, hides navigation, sets which
 * controls show, then requests the request's details, which HandleReturn fills into labels by row
 * position. Agree and Deny pass the message ID and a status to the calling page's
 * FindMessagesAndCheck, then close the page.
 */
namespace EmployeeRota.Views;

public partial class broganleaveresponsemessage : ContentPage
{
    /// <summary>
    /// These IDs stay "-1" unless the full constructor sets them.
    /// </summary>
    private string m_szID = "-1";
    private string m_szEmpID = "-1";
    private string m_szMessID = "-1";
    private bool m_buttonEnable = false;
    /// <summary>
    /// The messages page that opened this one; approve and decline results go back through it, and
    /// it is only set by the full constructor.
    /// </summary>
    private broganleavemessages m_bm;

    public broganleaveresponsemessage()
    {//must have this for xaml
        InitializeComponent();
    }

    public broganleaveresponsemessage(string szEmpID,string szID,string szMessID,bool buttonEnable,broganleavemessages bm)
    {
        InitializeComponent();
        m_szID = szID;
        m_szEmpID = szEmpID;
        m_szMessID = szMessID;
        m_buttonEnable = buttonEnable;
        m_bm = bm;

        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);
        BrandPage();
        // For example, empID "12" and ID "5" give "EvretorLeaveMessageStatus?empID=12&nID=5".
        string szURL = "EvretorLeaveMessageStatus?empID=" + m_szEmpID + "&nID=" + m_szID;
        App.mp.CallServerFunctionRetry(szURL, false, HandleReturn, HandleFail, true);
    }

    public void BrandPage()
    {
        lblCompany.Text = App.mp.m_szName;
        btnCancel.BackgroundColor = Color.FromArgb(App.mp.m_szColour);
        // When false, the page is view-only: no approve, decline or reason entry.
        if(m_buttonEnable)
        {
            btnAgree.IsVisible = true;
            btnDeny.IsVisible = true;
            mainPanel3.IsVisible = true;    //decline reason
        }
        else
        {
            btnAgree.IsVisible = false;
            btnDeny.IsVisible = false;
            mainPanel3.IsVisible = false;   //decline reason
        }
    }

    private void btnAgree_Clicked(object sender, EventArgs e)
    {
        m_bm.FindMessagesAndCheck(m_szMessID, 1,"");
        Navigation.PopAsync();
    }

    private void btnDeny_Clicked(object sender, EventArgs e)
    {
        // Only emptiness is checked, so a reason of spaces is accepted.
        if(DeclineReason.Text == null || DeclineReason.Text.Length==0)
        {
            DisplayAlert("Error", "You must enter a reason for declining leave", "Close");
            return;
        }
        // Status 2 means declined with a reason, while Agree sends 1 and an empty reason.
        m_bm.FindMessagesAndCheck(m_szMessID, 2, DeclineReason.Text);
        Navigation.PopAsync();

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
        // A null reply leaves every label unchanged.
        if (szIn == null)
        {
            return true;
        }
        string[][] rows = App.mp.getReturnedRows(szIn);
        // Rows 0 to 4 each fill one label from their first column, rows 5 to 9 fill a pair of
        // cover labels from two columns, and any later rows are ignored.
        for (int j = 0; j < rows.Count(); j++)
        {
            string[] szMes = rows[j];
            if (j == 0)
            {
                info.Text = szMes[0];
            }else if(j == 1)
            {
                work.Text = szMes[0];
            }
            else if (j == 2)
            {
                mobile.Text = szMes[0];
            }
            else if (j == 3)
            {
                car.Text = szMes[0];
            }
            else if (j == 4)
            {
                laptop.Text = szMes[0];
            }else if(j==5)
            {
                // Appending keeps any text the label already holds, so the value follows it.
                cover1.Text += szMes[0];
                cover1a.Text += szMes[1];
            }
            else if (j == 6)
            {
                cover2.Text += szMes[0];
                cover2a.Text += szMes[1];
            }
            else if (j == 7)
            {
                cover3.Text += szMes[0];
                cover3a.Text += szMes[1];
            }
            else if (j == 8)
            {
                cover4.Text += szMes[0];
                cover4a.Text += szMes[1];
            }
            else if (j == 9)
            {
                cover5.Text += szMes[0];
                cover5a.Text += szMes[1];
            }
        }
        return true;
    }
}
