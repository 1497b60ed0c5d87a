// The service's core: the function table, the AES exchange that the app speaks, and the database.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;

namespace GPSService;

public sealed partial class Service
{
    const string Key = "12345678123456781234567812345678";

    readonly SqliteConnection m_Db;
    readonly Dictionary<string, (Func<IFormCollection, string> Handler, bool Encrypted)> m_Functions;

    public string Version { get; }
    public string Customer { get; }

    public Service(string version, string customer)
    {
        Version = version;
        Customer = customer;
        m_Db = new SqliteConnection("Data Source=:memory:");
        m_Db.Open();
        using SqliteCommand seed = m_Db.CreateCommand();
        seed.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.sql"));
        seed.ExecuteNonQuery();

        m_Functions = new()
        {
            ["GetVersion"] = (f => ";;;" + Version + ";;;" + Customer + ";;;", true),
            ["GetSQLData"] = (f => Rows(Decrypt(f["szSQL"])), true),
        };
        AddRotaFunctions();
        AddReportFunctions();
        AddMessageFunctions();
        AddExpenseFunctions();
        AddRequestFunctions();
    }

    // The payload for function (its name ends in IncludeProject), or null for HTTP 500: an unknown
    // function or a failing statement.
    public string Call(string function, IFormCollection form)
    {
        if (!function.EndsWith("IncludeProject") || !m_Functions.TryGetValue(function[..^"IncludeProject".Length], out var entry))
            return null;
        try
        {
            string payload;
            lock (m_Db) payload = entry.Handler(form);
            return entry.Encrypted ? Encrypt(payload) : payload;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(function + ": " + e.Message);
            return null;
        }
    }

    // AES-256-ECB with the app's key and zero padding to a whole number of 32 bytes past the text,
    // as upper-case hex.
    public static string Encrypt(string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text);
        Array.Resize(ref data, data.Length / 32 * 32 + 32);
        using Aes aes = Aes.Create();
        aes.Key = Encoding.ASCII.GetBytes(Key);
        return Convert.ToHexString(aes.EncryptEcb(data, PaddingMode.None));
    }

    // The app writes one byte per character; the zero padding is cut off.
    public static string Decrypt(string hex)
    {
        using Aes aes = Aes.Create();
        aes.Key = Encoding.ASCII.GetBytes(Key);
        byte[] data = aes.DecryptEcb(Convert.FromHexString(hex ?? ""), PaddingMode.None);
        return Encoding.Latin1.GetString(data).TrimEnd('\0');
    }

    SqliteCommand Command(string sql, params object[] values)
    {
        SqliteCommand command = m_Db.CreateCommand();
        command.CommandText = sql;
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("$" + (i + 1), values[i] ?? DBNull.Value);
        return command;
    }

    // The rows of a query in the app's row format: columns split by ":::", each row ended by ";;;",
    // every value as text and NULL as empty.
    string Rows(string sql, params object[] values)
    {
        StringBuilder sb = new();
        foreach (string[] row in Query(sql, values)) sb.Append(string.Join(":::", row)).Append(";;;");
        return sb.ToString();
    }

    List<string[]> Query(string sql, params object[] values)
    {
        using SqliteCommand command = Command(sql, values);
        using SqliteDataReader reader = command.ExecuteReader();
        List<string[]> rows = new();
        while (reader.Read())
        {
            string[] row = new string[reader.FieldCount];
            for (int i = 0; i < row.Length; i++) row[i] = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
            rows.Add(row);
        }
        return rows;
    }

    int Execute(string sql, params object[] values)
    {
        using SqliteCommand command = Command(sql, values);
        return command.ExecuteNonQuery();
    }

    // A report page's reply: <body> with one <table>: a header row of Column cells, then a <tr> per
    // row with its first cells as <td>; tr and td give the rows' and cells' attributes.
    static string Report(XElement table, string[] header, IEnumerable<string[]> rows, int cells, Func<string[], object> tr = null, Func<string[], object> td = null)
    {
        table.Add(new XElement("tr", header.Select(h => new XElement("td", new XAttribute("Column", "Column"), h))));
        foreach (string[] row in rows)
            table.Add(new XElement("tr", tr?.Invoke(row), row.Take(cells).Select(c => new XElement("td", td?.Invoke(row), c))));
        return new XElement("body", table).ToString(SaveOptions.DisableFormatting);
    }

    static int Int(IFormCollection form, string name) => int.TryParse(form[name], out int n) ? n : 0;
}
