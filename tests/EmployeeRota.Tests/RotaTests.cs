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

        string rota = phone.Run("date DateTo " + DateTime.Today.AddDays(60).ToString("yyyy-MM-dd"));
        Assert.Contains("DatePicker DateTo: " + DateTime.Today.AddDays(21).ToString("yyyy-MM-dd"), rota);

        string shifts = phone.RunUntil("tap btnSearch", "== shifts ==", "| Date | Start | End | Place |", DateTime.Today.AddDays(14).ToString("dd/MM/yyyy"));
        Assert.Contains("| " + DateTime.Today.AddDays(1).ToString("dd/MM/yyyy") + " (green) | 08:00 (green) | 16:00 (green) | Oak Ward (green) |", shifts);
        Assert.DoesNotContain("Birch Ward", shifts);
        Assert.DoesNotContain(DateTime.Today.AddDays(-2).ToString("dd/MM/yyyy"), shifts);
    }

    [Fact]
    public void AcceptTurnsUnacceptedShiftsGreen()
    {
        var phone = LoginToRota();

        string shifts = phone.RunUntil("tap btnSearch", "Elm Ward (red)", "ImageButton btnAccept");

        shifts = phone.RunUntil("tap btnAccept", "Elm Ward (green)");
        Assert.DoesNotContain("(red)", shifts.Substring(shifts.LastIndexOf("== shifts ==")));
    }

    [Fact]
    public void RequestAndCancelAShiftOnOffer()
    {
        var phone = LoginToRota();

        string offers = phone.RunUntil("tap btnRequest", "| Night Oak Ward | [Request] |", "| Elm Ward | [Request] |");
        Assert.DoesNotContain("Past Elm Ward", offers);

        phone.RunUntil("tap Request", "| Night Oak Ward | [Cancel Request] |", "| Elm Ward | [Request] |");
        phone.RunUntil("tap Cancel Request", "| Night Oak Ward | [Request] |");
    }
}
