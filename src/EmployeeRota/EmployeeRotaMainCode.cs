using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Linq;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
#if ANDROID
using AndroidX.Core.Content;
using Android.Content;
#endif

using Firebase.Messaging;

using EmployeeRota.Views;

namespace EmployeeRota
{
    public class FailData
    {
        public string function = "";
        public string error = "";
        public FailData() { }
    }

    public partial class App : Application
    {
		static public App mp = null;

        public static string m_szServiceVer = "";
		public static string m_szCustomer = "";
        public static home homePage;
        public static photo photoPage;
        public static List<string> szAreaRows;
        public static List<FailData> fds;

        public int m_nDefaultWidth = 0;
        public int m_nDefaultHeight = 0;
        public int m_nMaximised = 0;

        public string m_szServer = "";
        public string m_szLastUser = "";
        public string m_szID = "2.17";

        public int m_nProject = 1;
        public string m_szUnit = "";
        public int m_nMethod = 2;
        public int m_nTimeOut = 300;
        public string m_szPIN = "0000";
        public string m_szName = "sytaVan Ltd";
        public string m_szColour = "#7092BE";
        public string m_szImage = "";

		public string szLogID = "0";

        public string m_szincolour = "";
        public string m_szoutcolour = "";
        public string m_szfrontimage = "";
        public string m_szfronttext = "";

        public string m_szTextColour = "#FFFFFF";

        public int m_nPortalRota = 1;
        public int m_nPortalClockings = 1;
        public int m_nPortalHolidayReport = 1;
        public int m_nPortalMessages = 1;
        public int m_nPortalExpenses = 1;

        public App()
        {
            InitializeComponent();
            mp = this;

			fds = new List<FailData>();
			if (!Preferences.Default.ContainsKey("IPAddress"))
			{
				if (LegacyApplication.Current.Properties.ContainsKey("Ver")) Preferences.Set("Ver", (string)LegacyApplication.Current.Properties["Ver"]);
				if (LegacyApplication.Current.Properties.ContainsKey("Areas")) Preferences.Set("Areas", (string)LegacyApplication.Current.Properties["Areas"]);
				if (LegacyApplication.Current.Properties.ContainsKey("IPAddress")) Preferences.Set("IPAddress", (string)LegacyApplication.Current.Properties["IPAddress"]);
				if (LegacyApplication.Current.Properties.ContainsKey("User")) Preferences.Set("User", (string)LegacyApplication.Current.Properties["User"]);
				if (LegacyApplication.Current.Properties.ContainsKey("Project")) Preferences.Set("Project", (string)LegacyApplication.Current.Properties["Project"]);
				if (LegacyApplication.Current.Properties.ContainsKey("Unit")) Preferences.Set("Unit", (string)LegacyApplication.Current.Properties["Unit"]);
				if (LegacyApplication.Current.Properties.ContainsKey("TimeOut")) Preferences.Set("TimeOut", (string)LegacyApplication.Current.Properties["TimeOut"]);
				if (LegacyApplication.Current.Properties.ContainsKey("Method")) Preferences.Set("Method", (string)LegacyApplication.Current.Properties["Method"]);
				if (LegacyApplication.Current.Properties.ContainsKey("PIN")) Preferences.Set("PIN", (string)LegacyApplication.Current.Properties["PIN"]);
				if (LegacyApplication.Current.Properties.ContainsKey("Name")) Preferences.Set("Name", (string)LegacyApplication.Current.Properties["Name"]);
				if (LegacyApplication.Current.Properties.ContainsKey("Colour")) Preferences.Set("Colour", (string)LegacyApplication.Current.Properties["Colour"]);
				if (LegacyApplication.Current.Properties.ContainsKey("InColour")) Preferences.Set("InColour", (string)LegacyApplication.Current.Properties["InColour"]);
				if (LegacyApplication.Current.Properties.ContainsKey("OutColour")) Preferences.Set("OutColour", (string)LegacyApplication.Current.Properties["OutColour"]);
				if (LegacyApplication.Current.Properties.ContainsKey("FrontText")) Preferences.Set("FrontText", (string)LegacyApplication.Current.Properties["FrontText"]);
				if (LegacyApplication.Current.Properties.ContainsKey("TextColour")) Preferences.Set("TextColour", (string)LegacyApplication.Current.Properties["TextColour"]);
				if (LegacyApplication.Current.Properties.ContainsKey("PortalRota")) Preferences.Set("PortalRota", (string)LegacyApplication.Current.Properties["PortalRota"]);
				if (LegacyApplication.Current.Properties.ContainsKey("PortalClockings")) Preferences.Set("PortalClockings", (string)LegacyApplication.Current.Properties["PortalClockings"]);
				if (LegacyApplication.Current.Properties.ContainsKey("PortalHolidayReport")) Preferences.Set("PortalHolidayReport", (string)LegacyApplication.Current.Properties["PortalHolidayReport"]);
				if (LegacyApplication.Current.Properties.ContainsKey("PortalMessages")) Preferences.Set("PortalMessages", (string)LegacyApplication.Current.Properties["PortalMessages"]);
				if (LegacyApplication.Current.Properties.ContainsKey("PortalExpenses")) Preferences.Set("PortalExpenses", (string)LegacyApplication.Current.Properties["PortalExpenses"]);
				if (LegacyApplication.Current.Properties.ContainsKey("Image")) Preferences.Set("Image", (string)LegacyApplication.Current.Properties["Image"]);
				if (LegacyApplication.Current.Properties.ContainsKey("FrontImage")) Preferences.Set("FrontImage", (string)LegacyApplication.Current.Properties["FrontImage"]);
			}

			if (Preferences.Default.ContainsKey("Ver")) m_szServiceVer = Preferences.Default.Get<string>("Ver", "");
			if (Preferences.Default.ContainsKey("Areas"))
			{
				string szArea = Preferences.Default.Get<string>("Areas", "");
				int nLast = 0;
				int nFind = 0;
				while ((nFind = szArea.IndexOf(";;;", nLast)) != -1)
				{
					if (szArea.Substring(nLast, nFind - nLast) != null)
					{
						if (szArea.Substring(nLast, nFind - nLast) != "")
						{
						}
					}
					nLast = nFind + 3;
				}
			}
			if (Preferences.Default.ContainsKey("IPAddress")) m_szServer = Preferences.Default.Get<string>("IPAddress", "");
			if (Preferences.Default.ContainsKey("User")) m_szLastUser = Preferences.Default.Get<string>("User", "");
			if (Preferences.Default.ContainsKey("Project")) m_nProject = mp.Int32Parse(Preferences.Default.Get<string>("Project", ""));
			if (Preferences.Default.ContainsKey("Unit")) m_szUnit = Preferences.Default.Get<string>("Unit", "");
			if (Preferences.Default.ContainsKey("TimeOut")) m_nTimeOut = mp.Int32Parse(Preferences.Default.Get<string>("TimeOut", ""));
			if (Preferences.Default.ContainsKey("Method")) m_nMethod = mp.Int32Parse(Preferences.Default.Get<string>("Method", ""));
			if (Preferences.Default.ContainsKey("PIN")) m_szPIN = Preferences.Default.Get<string>("PIN", "");
			if (Preferences.Default.ContainsKey("Name")) m_szName = Preferences.Default.Get<string>("Name", "");
			if (Preferences.Default.ContainsKey("Colour")) m_szColour = Preferences.Default.Get<string>("Colour", "");
			if (Preferences.Default.ContainsKey("InColour")) m_szincolour = Preferences.Default.Get<string>("InColour", "");
			if (Preferences.Default.ContainsKey("OutColour")) m_szoutcolour = Preferences.Default.Get<string>("OutColour", "");
			if (Preferences.Default.ContainsKey("FrontText")) m_szfronttext = Preferences.Default.Get<string>("FrontText", "");
			if (Preferences.Default.ContainsKey("TextColour")) m_szTextColour = Preferences.Default.Get<string>("TextColour", "");
			if (Preferences.Default.ContainsKey("PortalRota")) m_nPortalRota = mp.Int32Parse(Preferences.Default.Get<string>("PortalRota", ""));
			if (Preferences.Default.ContainsKey("PortalClockings")) m_nPortalClockings = mp.Int32Parse(Preferences.Default.Get<string>("PortalClockings", ""));
			if (Preferences.Default.ContainsKey("PortalHolidayReport")) m_nPortalHolidayReport = mp.Int32Parse(Preferences.Default.Get<string>("PortalHolidayReport", ""));
			if (Preferences.Default.ContainsKey("PortalMessages")) m_nPortalMessages = mp.Int32Parse(Preferences.Default.Get<string>("PortalMessages", ""));
			if (Preferences.Default.ContainsKey("PortalExpenses")) m_nPortalExpenses = mp.Int32Parse(Preferences.Default.Get<string>("PortalExpenses", ""));
			if (Preferences.Default.ContainsKey("Image")) m_szImage = Preferences.Default.Get<string>("Image", "");
			if (Preferences.Default.ContainsKey("FrontImage")) m_szfrontimage = Preferences.Default.Get<string>("FrontImage", "");

            SetMainPage();
        }

		public async void CreateToken()
		{
			FirebaseMessaging.Instance.GetToken();

			string szChannel = "/topics/Portal" + m_szCustomer.Replace(" ", "") + mp.m_szLastUser;
			FirebaseMessaging.Instance.SubscribeToTopic(szChannel);
			szChannel = "/topics/Portal" + m_szCustomer.Replace(" ", "");
			FirebaseMessaging.Instance.SubscribeToTopic(szChannel);
		}

        protected override Window CreateWindow(IActivationState activationState)
        {
            var window = base.CreateWindow(activationState);
            window.Activated += Window_Activated;
            return window;
        }

        private async void Window_Activated(object sender, EventArgs e)
        {
        }
        public int Int32Parse(string szIn)
        {
            try
            {
                return (int.Parse(szIn));
            }
            catch
            {
                return (0);
            }
        }

        public static void SetMainPage()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var thisApp = Application.Current;

                TabbedPage tabbedPage2 = new TabbedPage();

                tabbedPage2.Children.Add(new NavigationPage(new home()) { Title = "Home", IconImageSource = "tab_feed.png" });
                tabbedPage2.Children.Add(new NavigationPage(new AboutPage()) { Title = "About", IconImageSource = "tab_about.png" });
                tabbedPage2.BarBackgroundColor = Colors.White;

                thisApp.MainPage = tabbedPage2;
            }
            else
            {
                var thisApp = Application.Current;

                TabbedPage tabbedPage2 = new TabbedPage();

                tabbedPage2.Children.Add(new NavigationPage(new home()) { Title = "Home", IconImageSource = "tab_feed.png" });
                tabbedPage2.Children.Add(new NavigationPage(new AboutPage()) { Title = "About", IconImageSource = "tab_about.png" });
                tabbedPage2.BarBackgroundColor = Color.FromArgb(mp.m_szColour);

                thisApp.MainPage = tabbedPage2;
            }
        }

        public string Decrypt(string szInput)
        {
            string szKey = "12345678123456781234567812345678";
            int i;

            byte[] byteArray = new byte[szInput.Length / 2];

            for (i = 0; i < szInput.Length / 2; i++)
            {
                uint low, high;
                uint value = 0;
                high = szInput[i * 2];
                low = szInput[i * 2 + 1];

                if (high >= 0x41 && high <= 0x46)
                {
                    value = (high - 0x41 + 10) * 16;
                }
                else if (high >= 0x30 && high <= 0x39)
                {
                    value = (high - 0x30) * 16;
                }
                else
                {
                    value = 0;
                }
                if (low >= 0x41 && low <= 0x46)
                {
                    value += low - 0x41 + 10;
                }
                else if (low >= 0x30 && low <= 0x39)
                {
                    value += low - 0x30;
                }
                else
                {
                    value = 0;
                }
                byteArray[i] = (byte)value;
            }

            byte[] decrypted;

            using (Aes aesObj = Aes.Create())
            {
                aesObj.Mode = CipherMode.ECB;
                aesObj.Padding = PaddingMode.Zeros;
                aesObj.Key = Encoding.UTF8.GetBytes(szKey);
                byte[] iv = new byte[16];

                using (MemoryStream msDecrypt = new MemoryStream(byteArray))
                {
                    using (ICryptoTransform decryptor = aesObj.CreateDecryptor(aesObj.Key, iv))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            decrypted = new byte[byteArray.Length];
                            int n = cryptoStream.ReadAtLeast(decrypted, decrypted.Length, false);
                            decrypted = decrypted.Take(n).ToArray();
                        }
                    }
                }
            }

            return Encoding.UTF8.GetString(decrypted);
        }
        public static string Encrypt(string Data)
        {
            string Output = "";
            try
            {
                int size = (Data.Length / 32) * 32 + 32;

                byte[] byteArray = new byte[size];
                for (int i = 0; i < Data.Length; i++)
                {
                    byteArray[i] = (byte)Data[i];
                }
                for (int i = Data.Length; i < size; i++)
                {
                    byteArray[i] = 0;
                }

                string szKey = "12345678123456781234567812345678";

                byte[] encrypted;
                using (Aes aesObj = Aes.Create())
                {
                    aesObj.Mode = CipherMode.ECB;
                    aesObj.Padding = PaddingMode.Zeros;
                    aesObj.Key = Encoding.UTF8.GetBytes(szKey);

                    ICryptoTransform encryptor = aesObj.CreateEncryptor(aesObj.Key, aesObj.IV);

                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(byteArray, 0, byteArray.Length);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }

                char[] charArray = new char[encrypted.Length * 2];
                for (int i = 0; i < encrypted.Length; ++i)
                {
                    int t = encrypted[i];
                    charArray[i * 2] = t.ToString("X2")[0];
                    charArray[i * 2 + 1] = t.ToString("X2")[1];
                }

                Output = new string(charArray);
            }
            catch (Exception e)
            {
            }

            return (Output);
        }

        public byte[] StringToAscii(string s)
        {
            byte[] retval = new byte[s.Length];
            for (int ix = 0; ix < s.Length; ++ix)
            {
                char ch = s[ix];
                if (ch <= 0x7f) retval[ix] = (byte)ch;
                else retval[ix] = (byte)'?';
            }
            return retval;
        }
        public string[][] getReturnedRows(string szResponse)
        {
            int nLast = 0;
            int nFind = 0;
            int nRow = 0;
            int nColumns = 1;
            while ((nFind = szResponse.IndexOf(";;;", nLast)) != -1)
            {
                string szRowReturn = szResponse.Substring(nLast, nFind - nLast);
                if (nRow == 0)
                {
                    int nPos = 0;
                    int nPosLast = 0;
                    while ((nPos = szRowReturn.IndexOf(":::", nPosLast)) != -1)
                    {
                        nPosLast = nPos + 3;
                        ++nColumns;
                    }
                }
                nLast = nFind + 3;
                nRow++;
            }
            string[][] szRows = new string[nRow][];
            nLast = 0;
            nFind = 0;
            nRow = 0;
            while ((nFind = szResponse.IndexOf(";;;", nLast)) != -1)
            {
                string szRowReturn = szResponse.Substring(nLast, nFind - nLast);
                int nPos = 0;
                int nPosLast = 0;
                int nRowColumns = 0;
                string[] szColumns = new string[nColumns];
                while ((nPos = szRowReturn.IndexOf(":::", nPosLast)) != -1)
                {
                    string szStringOut = szRowReturn.Substring(nPosLast, nPos - nPosLast);
                    szColumns[nRowColumns] = szStringOut;
                    nPosLast = nPos + 3;
                    ++nRowColumns;
                }
                string szLastOut = szRowReturn.Substring(nPosLast, szRowReturn.Length - nPosLast);
                if (nRowColumns < szColumns.Length)
                {
                    szColumns[nRowColumns] = szLastOut;
                }
                if (nRow < szRows.Length)
                {
                    szRows[nRow] = szColumns;
                }
                nLast = nFind + 3;
                nRow++;
            }
            for (int ii = 0; ii < szRows.Length; ii++)
            {
                for (int j = 0; j < szRows[ii].Length; j++)
                {

                }
            }
            return (szRows);
        }
        public async void CallServerFunctionRetry(string szFunction, bool bSend, Func<string, bool> HandleOutput, Func<FailData, bool> HandleFail, bool bDecrypt)
        {
            Stream dataStream = null;
            StreamReader reader = null;
            WebResponse response = null;
            try
            {
                string szURL = "http://" + m_szServer + "/GPSService/Service1.asmx/" + szFunction;
                int nStart = szURL.IndexOf('?');
                string szURL2 = szURL;
                string szData = "";
                if (nStart != -1)
                {
                    szURL2 = szURL.Substring(0, nStart) + "IncludeProject";
                    szData = szURL.Substring(nStart + 1, szURL.Length - nStart - 1) + "&nProject=" + m_nProject.ToString();
                }
                else
                {
                    szURL2 = szURL + "IncludeProject";
                    szData = "nProject=" + m_nProject.ToString();
                }
                WebRequest request = WebRequest.Create(szURL2);
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                byte[] bytes = StringToAscii(szData);
                using (Stream os = await request.GetRequestStreamAsync())
                {
                    if (bytes.Length != 0)
                    {
                        os.Write(bytes, 0, bytes.Length);
                    }
                }
                response = await request.GetResponseAsync();
                dataStream = response.GetResponseStream();
                reader = new StreamReader(dataStream);
                string text = reader.ReadToEnd();
                string szDataOut = "";
                int nFirst = text.IndexOf(";;;", 0);
                if (nFirst != -1)
                {
                    int nSecond = text.IndexOf(";;;", nFirst + 3);
                    if (nSecond != -1)
                    {
                        szDataOut = text.Substring(nFirst + 3, nSecond - nFirst - 3);
                    }
                    else
                    {
                        if (dataStream != null)
                        {

                            dataStream.Dispose();
                        }
                        if (reader != null)
                        {

                            reader.Dispose();
                        }
                        if (response != null)
                        {

                            response.Dispose();
                        }
                        FailData fd = new FailData();
                        fd.function = szFunction;
                        fd.error = "No return data";
                        HandleFail(fd);
                        return;
                    }
                }
                else
                {
                    if (dataStream != null)
                    {

                        dataStream.Dispose();
                    }
                    if (reader != null)
                    {

                        reader.Dispose();
                    }
                    if (response != null)
                    {

                        response.Dispose();
                    }
                    FailData fd = new FailData();
                    fd.function = szFunction;
                    fd.error = "No return data";
                    HandleFail(fd);
                    return;
                }
                string szOutput = szDataOut;
                if (bDecrypt) szOutput = Decrypt(szDataOut);
                HandleOutput(szOutput);
                if (dataStream != null)
                {

                    dataStream.Dispose();
                }
                if (reader != null)
                {

                    reader.Dispose();
                }
                if (response != null)
                {

                    response.Dispose();
                }
            }
            catch (Exception e)
            {
                if (dataStream != null)
                {

                    dataStream.Dispose();
                }
                if (reader != null)
                {

                    reader.Dispose();
                }
                if (response != null)
                {

                    response.Dispose();
                }
                FailData fd = new FailData();
                fd.function = szFunction;
                fd.error = e.Message;
                HandleFail(fd);
            }
        }
    }
}
