/*
 * Checks what login leads to: the main page and push topics on success, and alerts that leave
 * login usable on failure. It also covers session timeout, and how the service's settings, version
 * and customer enable, disable or hide the main page's buttons.
 */
using System.Net;
using System.Net.Sockets;
using Firebase.Messaging;
using Xunit;

namespace EmployeeRota.Tests;

public class LoginTests
{
    [Fact]
    public void GoodNumberAndPinOpenMainPageAndSubscribeToPushTopics()
    {
        var (phone, _, _) = AppDriver.StartWithService();

        phone.Login("1001", "1234", "== main ==", "lblStaffName: John Smith");

        // A topic is the customer name with its spaces dropped ("Acme Care Ltd" gives
        // "PortalAcmeCareLtd"), with and without the employee number. The messaging instance is
        // shared, so only presence is checked.
        Assert.Contains("/topics/PortalAcmeCareLtd1001", FirebaseMessaging.Instance.Topics);
        Assert.Contains("/topics/PortalAcmeCareLtd", FirebaseMessaging.Instance.Topics);
    }

    [Fact]
    public void WrongPinAlertsAndLeavesLoginEnabled()
    {
        var (phone, _, _) = AppDriver.StartWithService();

        string screen = phone.Login("1001", "9999", "ALERT Password Authority: Either your username or password has not been recognised");

        Assert.Contains("== login ==", screen);
        // Show marks each disabled control with " (disabled)", so its absence means nothing on the
        // page was left disabled.
        Assert.DoesNotContain("(disabled)", phone.Show());
    }

    [Fact]
    public void ServerNotFoundAlertsAndLeavesLoginEnabled()
    {
        // Binding port 0 gets a free loopback port, and stopping the listener leaves nothing
        // there, so the app's connection to that address fails.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string address = listener.LocalEndpoint.ToString();
        listener.Stop();
        var phone = AppDriver.Start(("IPAddress", address));

        phone.Login("1001", "1234", "ALERT Communications Problem: Server not found");

        Assert.DoesNotContain("(disabled)", phone.Show());
    }

    [Fact]
    public void EmployeeWithoutPinIsToldThePinIsNotSet()
    {
        var (phone, _, _) = AppDriver.StartWithService();

        // An empty PIN makes the command "type tbPassword ", which trims to two words, so the
        // field is set to empty text.
        phone.Login("1003", "", "ALERT Password Authority: PIN has not been set");
    }

    [Fact]
    public void SessionTimesOutBackToHome()
    {
        var (phone, _, _) = AppDriver.StartWithService(settings: ("TimeOut", "1"));

        phone.Login("1001", "1234", "== main ==");
        // "wait 2" sleeps two seconds after the command before the screen is read, letting the
        // TimeOut setting of 1 run out.
        phone.RunUntil("wait 2", "== home ==");
    }

    [Fact]
    public void PortalSettingOfZeroDisablesItsButton()
    {
        var (phone, _, _) = AppDriver.StartWithService(settings: ("PortalRota", "0"));

        string screen = phone.Login("1001", "1234", "== main ==");

        Assert.Contains("btnRota: (rota.png) (disabled)", screen);
        Assert.DoesNotContain("btnClockings: (clock.png) (disabled)", screen);
        Assert.Contains("btnRota is disabled", phone.Run("tap btnRota"));
    }

    [Fact]
    public void ServiceOlderThan1012DisablesExpenses()
    {
        var (phone, _, _) = AppDriver.StartWithService(version: "1011");

        phone.Login("1001", "1234", "== main ==", "btnExpenses: (expense.png) (disabled)");
    }

    [Fact]
    public void EvretorGetsFourButtonLayout()
    {
        var (phone, _, _) = AppDriver.StartWithService(customer: "Evretor", settings: ("PortalMessages", "0"));

        string screen = phone.Login("1001", "1234", "== main ==");

        Assert.DoesNotContain("btnRota", screen);
        Assert.DoesNotContain("btnExpenses", screen);
        Assert.Contains("btnMessages: (holidayrequests.png)", screen);
        Assert.Contains("btnClockings: (leave.png)", screen);
        Assert.DoesNotContain("(disabled)", screen);
    }
}
