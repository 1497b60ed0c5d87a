/*
 * Drives a signed-in employee through the clockings and holiday reports of a started service and
 * checks the rendered table rows. Dates are built with Day offsets from today, so the expected
 * rows stay correct whatever day the tests run.
 */
using Xunit;
using static EmployeeRota.Tests.AppDriver;

namespace EmployeeRota.Tests;

public class ReportTests
{
    [Fact]
    public void ClockingsOfTheLastWeekWithHoursAndTotal()
    {
        var (phone, _, _) = AppDriver.StartWithService();
        phone.Login("1001", "1234", "== main ==");
        phone.RunUntil("tap btnClockings", "== clockings ==");

        // The wait includes the total, so the report is complete before any assertion runs; 20.75
        // is more than 8.50 + 4.25 = 12.75, so other days in the week also add hours.
        string report = phone.RunUntil("tap btnSearch", "== clockreport ==", "| Total |  |  | 20.75 |");

        Assert.Contains("| Date | In | Out | Hours |", report);
        Assert.Contains("| " + Day(-5) + " | 08:00 | 16:30 | 8.50 |", report);
        Assert.Contains("| " + Day(-1) + " | 08:00 | 12:15 | 4.25 |", report);
        // A clocking for today with no out time shows blank Out and Hours cells.
        Assert.Contains("| " + Day(0) + " | 00:01 |  |  |", report);
        Assert.DoesNotContain(Day(-12), report);
        Assert.DoesNotContain(Day(-2), report);
    }

    [Fact]
    public void HolidaysFromTheChosenDateUnderTheEmployeesName()
    {
        var (phone, _, _) = AppDriver.StartWithService();
        phone.Login("1001", "1234", "== main ==");
        phone.RunUntil("tap btnHolidays", "== holidays ==");

        // Day(10) to Day(14) inclusive is 10, 11, 12, 13 and 14, which is the five days shown in
        // the row.
        string report = phone.RunUntil("tap btnSearch", "== holidayreport ==", "Label: John Smith", "| " + Day(10) + " | " + Day(14) + " | 5 | Booked |");

        Assert.Contains("| " + Day(30) + " | " + Day(30) + " | 1 | Booked |", report);
        Assert.DoesNotContain(Day(-40), report);
    }
}
