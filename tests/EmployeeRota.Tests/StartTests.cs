/*
 * Checks what the app shows at start-up from its saved settings, and that settings in the older
 * Xamarin.Forms store are moved into Preferences. The second test writes that store by hand and
 * always deletes it afterwards.
 */
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Xml;
using Xunit;

namespace EmployeeRota.Tests;

public class StartTests
{
    [Fact]
    public void HomeShowsCompanyThenLoginHasLastUserAndAboutShowsVersions()
    {
        // The saved User fills in the login name and Ver is shown as the service version.
        var phone = AppDriver.Start(("IPAddress", "127.0.0.1:1"), ("Name", "Test Ltd"), ("User", "1001"), ("Ver", "1020"));

        string home = phone.Show();
        Assert.Contains("== home ==", home);
        Assert.Contains("lblCompany: Test Ltd", home);

        phone.RunUntil("tap btnLogin", "== login ==", "Entry tbName: 1001");
        phone.RunUntil("tab 2", "== AboutPage ==", "App version 2.17", "Service version 1020");
    }

    [Fact]
    public void XamarinFormsSettingsMoveIntoPreferencesOnFirstStart()
    {
        using IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
        // Writes a string-to-object dictionary with DataContractSerializer through a binary XML
        // writer into PropertyStore.forms, where the app reads it on start.
        using (IsolatedStorageFileStream stream = store.OpenFile("PropertyStore.forms", FileMode.Create))
        using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
        {
            var old = new Dictionary<string, object> { ["IPAddress"] = "127.0.0.1:81", ["Name"] = "Old Forms Ltd" };
            new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(writer, old);
        }
        try
        {
            var phone = AppDriver.Start();

            Assert.Contains("lblCompany: Old Forms Ltd", phone.Show());
            // The moved address also becomes the value of App.mp.m_szServer.
            Assert.Equal("127.0.0.1:81", App.mp.m_szServer);
            Assert.Equal("Old Forms Ltd", Preferences.Default.Get("Name", ""));
            Assert.Equal("127.0.0.1:81", Preferences.Default.Get("IPAddress", ""));
        }
        finally
        {
            // Deleting the file keeps it from affecting later starts in other tests.
            store.DeleteFile("PropertyStore.forms");
        }
    }
}
