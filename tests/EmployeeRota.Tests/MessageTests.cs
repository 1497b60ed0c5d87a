/*
 * Tests the messages pages against the in-process service: the list table with its Action and
 * Clear buttons, and the rules that keep holiday requests from being actioned or cleared in the
 * app. It also covers sending a message and a holiday request, which further phones logged in as
 * the recipients then see, and a customer's blocked period.
 */
using Xunit;
using static EmployeeRota.Tests.AppDriver;

namespace EmployeeRota.Tests;

public class MessageTests
{
    [Fact]
    public void ListShowsReceivedAndSentMessagesAndActionAndClearWork()
    {
        var (phone, _, _) = AppDriver.StartWithService();
        phone.Login("1001", "1234", "== main ==");

        // Each expected string is one rendered table row: cells are joined by " | ", and an empty
        // cell shows as two spaces between bars.
        string list = phone.RunUntil("tap btnMessages", "| Time Logged | Description | Type | Notes | Actioned | From | To | Action | Clear |",
            "| Rota change | General Message | Please check next week | No | Anne Baker |  | [Action] | [Clear] |",
            "| Shift swap | General Message | Can you swap Friday? | Yes | Jane Doe |  |  | [Clear] |",
            "| " + Day(10) + " to " + Day(14) + " | Holiday Request | Family visit | Authorised |  | Baker, Anne |  |  |");
        Assert.DoesNotContain("Old news", list);

        // No control is named Action, so the tap falls back to the first visible button with that
        // text.
        phone.RunUntil("tap Action", "| Rota change | General Message | Please check next week | Yes | Anne Baker |  |  | [Clear] |");
        // "Clear 2" is the second button with text Clear in the page's tree order.
        list = phone.RunUntil("tap Clear 2", "| Rota change |");
        // RunUntil's result keeps every screen shown since the command, so only the part after the
        // last messages header is checked.
        Assert.DoesNotContain("Shift swap", list.Substring(list.LastIndexOf("== messages ==")));
    }

    [Fact]
    public void HolidayRequestsCannotBeActionedOrClearedFromTheApp()
    {
        var (phone, _, _) = AppDriver.StartWithService();
        phone.Login("1000", "1111", "== main ==");
        phone.RunUntil("tap btnMessages", "| Holiday Request | Long weekend | No | John Smith |  | [Action] | [Clear] |");

        phone.RunUntil("tap Action", "ALERT Messaging: You cannot action this type of message from the app");
        phone.RunUntil("tap Clear", "ALERT Messaging: You cannot clear this type of message from the app");
        Assert.Contains("| Long weekend | No | John Smith |  | [Action] | [Clear] |", phone.Run("tap btnSearch"));
    }

    [Fact]
    public void GeneralMessageReachesBothListsAndHolidayRequestGoesToTheManager()
    {
        var (phone, _, address) = AppDriver.StartWithService();
        phone.Login("1001", "1234", "== main ==");
        phone.RunUntil("tap btnMessages", "== messages ==");

        phone.RunUntil("tap btnAdd", "Picker cbRecipient: [<Select Employee>, Baker, Anne, Doe, Jane, Green, Peter]");
        // The picker starts on "<Select Employee>", so saving before a pick gives this alert.
        Assert.Contains("ALERT Problem sending message: Please select an employee", phone.Run("tap btnSave"));
        // A command splits into at most three words, so "Doe, Jane" stays whole and is matched
        // against the picker's item texts.
        phone.Run("pick cbRecipient Doe, Jane");
        phone.Run("type Notes Lunch at one?");
        phone.RunUntil("tap btnSave", "== messages ==", "| General Message | Lunch at one? | No |  | Doe, Jane |");

        phone.RunUntil("tap btnAdd", "== addmessage ==");
        phone.RunUntil("pick cbType Holiday Request", "Picker cbRecipient: [<Select Employee>, Baker, Anne] selected: <Select Employee>");
        phone.Run("date HolidayTo " + DateTime.Today.AddDays(72).ToString("yyyy-MM-dd"));
        phone.Run("date HolidayFrom " + DateTime.Today.AddDays(70).ToString("yyyy-MM-dd"));
        phone.Run("pick cbRecipient Baker, Anne");
        phone.RunUntil("tap btnSave", "| " + Day(70) + " to " + Day(72) + " | Holiday Request |  | No |  | Baker, Anne |");

        // Further phones in the same process, each with its own fresh settings folder, log in to
        // the same service as the recipients.
        var jane = AppDriver.Start(("IPAddress", address));
        jane.Login("1002", "4321", "== main ==");
        jane.RunUntil("tap btnMessages", "| General Message | Lunch at one? | No | John Smith |  | [Action] | [Clear] |");

        var anne = AppDriver.Start(("IPAddress", address));
        anne.Login("1000", "1111", "== main ==");
        anne.RunUntil("tap btnMessages", "| " + Day(70) + " to " + Day(72) + " | Holiday Request |  | No | John Smith |");
    }

    [Fact]
    public void BlockedPeriodDisallowsTheRequestForCustomersThatCheckIt()
    {
        var (phone, _, _) = AppDriver.StartWithService(customer: "Altemex Court");
        phone.Login("1001", "1234", "== main ==");
        phone.RunUntil("tap btnMessages", "== messages ==");
        phone.RunUntil("tap btnAdd", "Picker cbType: [Holiday Request, Request] selected: Holiday Request", "[<Select Employee>, Baker, Anne]");

        phone.Run("date HolidayTo " + DateTime.Today.AddDays(52).ToString("yyyy-MM-dd"));
        phone.Run("date HolidayFrom " + DateTime.Today.AddDays(48).ToString("yyyy-MM-dd"));
        phone.Run("pick cbRecipient Baker, Anne");
        // The save is refused for this customer and range, so the page stays on addmessage, and
        // the later search shows no request on the first day asked for.
        string screen = phone.RunUntil("tap btnSave", "ALERT Holiday Disallowed: Holiday is being requested at a time that is disallowed");

        Assert.Contains("== addmessage ==", screen);
        phone.Run("tap btnBack");
        Assert.DoesNotContain(Day(48), phone.RunUntil("tap btnSearch", "Family visit"));
    }
}
