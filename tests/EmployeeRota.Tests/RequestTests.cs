/*
 * Each theory runs once for holiday requests and once for unpaid leave, and the kind picks which
 * main-page button opens the list. All phones in a test point at one service started for the
 * Evretor customer, so a request that one user sends or answers shows up when another user logs
 * in. OpenList starts a new app with the service address, logs in, and waits for the list header
 * plus any rows the caller expects. Anne (1000) acts as the manager and John (1001) as an
 * employee.
 */
using Xunit;
using static EmployeeRota.Tests.AppDriver;

namespace EmployeeRota.Tests;

// Holiday requests (Messages) and unpaid-leave requests (the clock button) for the customer whose
// main page switches to them.
public class RequestTests
{
    /// <summary>
    /// Builds the yyyy-MM-dd text that the date-picker commands take, which is a different format
    /// from the Day text in rendered rows.
    /// </summary>
    static string Date(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

    /// <summary>
    /// Any kind other than "holiday" opens the list through the clockings button.
    /// </summary>
    static string ListButton(string kind) => kind == "holiday" ? "btnMessages" : "btnClockings";

    static PhoneHost.Phone OpenList(string address, string number, string pin, string kind, params string[] texts)
    {
        var phone = AppDriver.Start(("IPAddress", address));
        phone.Login(number, pin, "== main ==");
        // The collection expression puts the header first and the caller's rows after it, so
        // RunUntil waits for all of them together.
        phone.RunUntil("tap " + ListButton(kind), ["| From | To | Status | View |", .. texts]);
        return phone;
    }

    [Theory]
    [InlineData("holiday", "holiday")]
    [InlineData("leave", "unpaid leave")]
    public void ListIsColouredByStatusAndOnlyTheManagerAnswersAnAwaitingRequest(string kind, string what)
    {
        var (_, _, address) = AppDriver.StartWithService(customer: "Evretor");
        var anne = OpenList(address, "1000", "1111", kind, "(palegoldenrod) Awaiting - |", "(palegreen) Approved - |", "(palevioletred) Declined - ");

        // Opening the manager's second row shows the request text, who the work is handed to and
        // the name label.
        string view = anne.RunUntil("tap View 2", "John Smith requests " + what + " from", "Work handed to Jane Doe", "Label: Jane Doe");
        Assert.Contains("- Awaiting", view);
        Assert.Contains("ImageButton btnAgree", view);
        Assert.Contains("ImageButton btnDeny", view);
        anne.Run("tap btnCancel");
        // After cancelling, the fourth row's view does not offer the approve button.
        Assert.DoesNotContain("btnAgree", anne.RunUntil("tap View 4", "requests " + what));

        var john = OpenList(address, "1001", "1234", kind, "(palegoldenrod) Awaiting - |");
        // John's own request is still awaiting, but he is not the manager, so no approve button
        // appears.
        Assert.DoesNotContain("btnAgree", john.RunUntil("tap View 1", "John Smith requests " + what, "- Awaiting"));
    }

    [Theory]
    [InlineData("holiday", "Jane Doe - Holiday " + "{10} to {11}")]
    [InlineData("leave", "{10} - {11}")]
    public void AddAsksEveryQuestionThenChecksCoverBeforeSending(string kind, string clash)
    {
        var (_, _, address) = AppDriver.StartWithService(customer: "Evretor");
        var john = OpenList(address, "1001", "1234", kind);
        john.RunUntil("tap btnAdd", "Picker tbWorkHandedTo: [Please select..., Anne Baker, Jane Doe, Peter Green]");

        // The checks run in a fixed order: the person taking the work is checked first, then the
        // mobile recipient, then where the laptop is left, and last the cover confirmation.
        john.RunUntil("tap btnSave", "ALERT Incorrect selection: You must select who your work is to be handed to");
        john.Run("pick tbWorkHandedTo Jane Doe");
        john.Run("pick swMobile Yes");
        john.Run("pick swIwillhandle No");
        john.RunUntil("tap btnSave", "ALERT Incorrect selection: You must select who is to receive your mobile phone");
        john.Run("pick tbMobileGivenTo Peter Green");
        john.Run("pick swCar No");
        john.Run("pick swLaptop Yes");
        john.RunUntil("tap btnSave", "ALERT Incorrect selection: You must indicate where your laptop will be left");
        john.Run("type tbLaptop Office drawer");
        john.Run("date HolidayTo " + Date(12));
        john.Run("date HolidayFrom " + Date(10));
        // With every answer filled in, Save still refuses until the cover check has been run.
        john.RunUntil("tap btnSave", "ALERT Incorrect selection: You must confirm cover staff have no holiday");

        // The placeholders become Day(10) and Day(11), so for holidays the expected text reads
        // "Jane Doe - Holiday <day10> to <day11>".
        john.RunUntil("tap btnCover", "ALERT Unable to process allocation: " + clash.Replace("{10}", Day(10)).Replace("{11}", Day(11)));
        // A cover check that finds a clash does not count as confirmation, so Save is still
        // refused.
        john.RunUntil("tap btnSave", "ALERT Incorrect selection: You must confirm cover staff");

        john.Run("date HolidayTo " + Date(31));
        john.Run("date HolidayFrom " + Date(30));
        // Days 30 to 31 have no clash, so the cover check passes and confirms the cover.
        john.RunUntil("tap btnCover", "ALERT No problems with allocation: Please continue");
        // After a successful save the new request appears as the awaiting first row, with every
        // cell coloured palegoldenrod.
        john.RunUntil("tap btnSave", "== brogan", "| (palegoldenrod) John Smith | (palegoldenrod) " + Day(30) + " | (palegoldenrod) " + Day(31) + " | (palegoldenrod) Awaiting - |");

        string view = john.RunUntil("tap View 1", "John Smith requests");
        Assert.Contains("Mobile phone given to Peter Green", view);
        Assert.Contains("Laptop left at Office drawer", view);
    }

    [Theory]
    [InlineData("holiday")]
    [InlineData("leave")]
    public void ManagerApprovesAndDeclinesWithAReason(string kind)
    {
        var (_, _, address) = AppDriver.StartWithService(customer: "Evretor");
        var anne = OpenList(address, "1000", "1111", kind);

        anne.RunUntil("tap View 1", "Jane Doe requests", "ImageButton btnAgree");
        anne.RunUntil("tap btnAgree", "== brogan", "| (palegreen) Jane Doe |");
        anne.RunUntil("tap View 2", "John Smith requests", "ImageButton btnDeny");
        // Declining with no reason gives an error that names the kind, for example "declining
        // leave".
        anne.RunUntil("tap btnDeny", "ALERT Error: You must enter a reason for declining " + kind);
        anne.Run("type DeclineReason Too busy");
        anne.RunUntil("tap btnDeny", "== brogan", "(palevioletred) Declined - Too busy |");

        // John's list then shows the manager's reason next to the declined status.
        OpenList(address, "1001", "1234", kind, "| (palevioletred) Declined - Too busy |");

        // Only an approved holiday is checked in Jane's holiday report, as a two-day booking from
        // Day(70) to Day(71).
        if (kind == "holiday")
        {
            var jane = AppDriver.Start(("IPAddress", address));
            jane.Login("1002", "4321", "== main ==");
            jane.RunUntil("tap btnHolidays", "== holidays ==");
            jane.RunUntil("tap btnSearch", "| " + Day(70) + " | " + Day(71) + " | 2 | Booked |");
        }
    }
}
