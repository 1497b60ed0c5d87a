/*
 * Drives the expense pages end to end: each test starts GPSService in-process with its default
 * version and customer, logs in as employee 1001 and reads results off the rendered screen. The
 * second test also reads the stored row back through the service's own SQL call.
 */
using Microsoft.AspNetCore.Http;
using Xunit;
using static EmployeeRota.Tests.AppDriver;

namespace EmployeeRota.Tests;

public class ExpenseTests
{
    [Fact]
    public void ListShowsThisEmployeesClaimsOfTheRangeWithApproval()
    {
        var (phone, _, _) = AppDriver.StartWithService();
        phone.Login("1001", "1234", "== main ==");
        phone.RunUntil("tap btnExpenses", "== expenses ==");
        // The search range then starts 30 days back, so it covers all three claims asserted below.
        phone.Run("date DateFrom " + DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"));

        string list = phone.RunUntil("tap btnSearch", "| Date | Description | Approved |", "| " + Day(-20) + " | Parking | Yes |");

        Assert.Contains("| " + Day(-3) + " | Train to training day | Yes |", list);
        Assert.Contains("| " + Day(-1) + " | Client visit mileage | No |", list);
        Assert.DoesNotContain("Taxi", list);
    }

    [Fact]
    public void ClaimWithPhotoIsStoredAndListed()
    {
        string photo = Path.GetTempFileName();
        byte[] bytes = [0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4];
        File.WriteAllBytes(photo, bytes);
        // The variable is process-wide. The finally block clears it and deletes the file, so later
        // tests, which never run in parallel here, start without it.
        Environment.SetEnvironmentVariable("CAMERA_MAUI_PHOTO", photo);
        try
        {
            var (phone, service, _) = AppDriver.StartWithService();
            phone.Login("1001", "1234", "== main ==");
            phone.RunUntil("tap btnExpenses", "== expenses ==");
            phone.RunUntil("tap btnAdd", "Picker WG: [Care Team, Community Visits] selected: Care Team");
            phone.Run("pick WG Community Visits");
            phone.Run("type Description Bus fare");
            phone.Run("type ValuePounds 3");
            phone.Run("type ValuePence 20");
            phone.Run("type Mileage 12");
            phone.RunUntil("tap btnAddPhoto", "== photo ==");
            phone.RunUntil("tap btnTake", "== addexpense ==", "Image image: (image)");

            phone.RunUntil("tap btnSave", "== expenses ==", "| " + Day(0) + " | Bus fare | No |");

            string sql = "select ExpensesEmployeeValue, ExpensesEmployeeClientId, ExpensesEmployeeMileage, ExpensesEmployeeImage from TEMPLATE_60148 where ExpensesEmployeeDescription='Bus fare' and ExpensesEmployeeRefId=2";
            var form = new FormCollection(new() { ["szSQL"] = GPSService.Service.Encrypt(sql) });
            string row = GPSService.Service.Decrypt(service.Call("GetSQLDataIncludeProject", form));
            // The value is held in pence: the 3 pounds and 20 pence typed above give 320. Fields
            // come back joined by ":::" and the row ends with ";;;", with the photo's bytes in
            // base 64.
            Assert.Equal("320:::2:::12:::" + Convert.ToBase64String(bytes) + ";;;", row);
        }
        finally
        {
            Environment.SetEnvironmentVariable("CAMERA_MAUI_PHOTO", null);
            File.Delete(photo);
        }
    }
}
