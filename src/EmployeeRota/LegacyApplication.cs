using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Xml;

namespace EmployeeRota
{
    // The settings that the Xamarin.Forms version of this app saved as Application.Properties:
    // PropertyStore.forms in the app's isolated storage, a Dictionary<string, object> written by
    // DataContractSerializer through a binary XmlDictionaryWriter. App reads them only on the first
    // start of this version, to move them into Preferences.
    public class LegacyApplication
    {
        public static LegacyApplication Current => new LegacyApplication();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        private LegacyApplication()
        {
            using IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists("PropertyStore.forms")) return;

            using IsolatedStorageFileStream stream = store.OpenFile("PropertyStore.forms", FileMode.Open, FileAccess.Read);
            using XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max);
            Properties = (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(reader);
        }
    }
}
