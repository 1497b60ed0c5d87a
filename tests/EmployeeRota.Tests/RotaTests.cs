/*
 * Covers the employee rota screens: searching shifts, accepting them, and requesting or cancelling
 * shifts that are on offer. Every test logs in as 1001 and waits for the publish notice, which is
 * 21 days from today in dd/MM/yyyy form. The last test gives the requests page a reply made by
 * hand, to check how buttons are matched to rows when the reply holds several tables.
 */
using Xunit;

namespace EmployeeRota.Tests;

public class RotaTests
{
    static readonly string Publish = DateTime.Today.AddDays(21).ToString("dd/MM/yyyy");

    static PhoneHost.Phone LoginToRota()
    {
        var (phone, _, _) = AppDriver.StartWithService();
        phone.Login("1001", "1234", "== main ==");
        phone.RunUntil("tap btnRota", "Rota has been published up to " + Publish);
        return phone;
    }

    [Fact]
    public void SearchShowsOnlyThisEmployeesShiftsUpToThePublishDate()
    {
        var phone = LoginToRota();

        // The chosen date is 60 days ahead, but the picker shows 21 days ahead, so DateTo cannot
        // go past the publish date.
        string rota = phone.Run("date DateTo " + DateTime.Today.AddDays(60).ToString("yyyy-MM-dd"));
        Assert.Contains("DatePicker DateTo: " + DateTime.Today.AddDays(21).ToString("yyyy-MM-dd"), rota);

        // Waiting for the row 14 days ahead confirms that the search results have loaded.
        string shifts = phone.RunUntil("tap btnSearch", "== shifts ==", "| Date | Start | End | Place |", DateTime.Today.AddDays(14).ToString("dd/MM/yyyy"));
        Assert.Contains("| " + DateTime.Today.AddDays(1).ToString("dd/MM/yyyy") + " (green) | 08:00 (green) | 16:00 (green) | Oak Ward (green) |", shifts);
        // Shifts at Birch Ward and shifts from two days ago must both be left out of the results.
        Assert.DoesNotContain("Birch Ward", shifts);
        Assert.DoesNotContain(DateTime.Today.AddDays(-2).ToString("dd/MM/yyyy"), shifts);
    }

    [Fact]
    public void AcceptTurnsUnacceptedShiftsGreen()
    {
        var phone = LoginToRota();

        string shifts = phone.RunUntil("tap btnSearch", "Elm Ward (red)", "ImageButton btnAccept");

        shifts = phone.RunUntil("tap btnAccept", "Elm Ward (green)");
        // Only the text after the last shifts heading is checked, because the returned text may
        // still hold the earlier screen with its red row.
        Assert.DoesNotContain("(red)", shifts.Substring(shifts.LastIndexOf("== shifts ==")));
    }

    [Fact]
    public void RequestAndCancelAShiftOnOffer()
    {
        var phone = LoginToRota();

        string offers = phone.RunUntil("tap btnRequest", "| Night Oak Ward | [Request] |", "| Elm Ward | [Request] |");
        Assert.DoesNotContain("Past Elm Ward", offers);

        // The tap changes only the Night Oak Ward row to Cancel Request, and Elm Ward keeps its
        // Request button.
        phone.RunUntil("tap Request", "| Night Oak Ward | [Cancel Request] |", "| Elm Ward | [Request] |");
        phone.RunUntil("tap Cancel Request", "| Night Oak Ward | [Request] |");
    }

    [Fact]
    public void EachOfferButtonFollowsItsOwnRowWhenTheReplyHasSeveralTables()
    {
        var phone = LoginToRota();
        phone.RunUntil("tap btnRequest", "| Elm Ward | [Request] |");

        // Builds one table with a header row and one shift row; the Status cell is the value under
        // test.
        static string Table(string place, string status) =>
            "<table><tr><td>Date</td><td>Start</td><td>End</td><td>Place</td><td>Status</td><td>ID</td></tr>" +
            "<tr><td>" + AppDriver.Day(1) + "</td><td>08:00</td><td>16:00</td><td>" + place + "</td><td>" + status + "</td><td>0</td></tr></table>";
        // HandleReturn is called on the UI thread with two tables in one body, and the checks
        // below show that status 0 gives Request and status 1 gives Cancel Request.
        phone.Ui.Invoke(() => ((EmployeeRota.Views.requests)phone.CurrentPage).HandleReturn("<body>" + Table("Oak Ward", "0") + Table("Elm Ward", "1") + "</body>"));

        string offers = phone.Show();
        Assert.Contains("| Oak Ward | [Request] |", offers);
        Assert.Contains("| Elm Ward | [Cancel Request] |", offers);
    }
}
