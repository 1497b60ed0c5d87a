// Expense claims (expenses and addexpense pages). The list itself is the page's own GetSQLData.
namespace GPSService;

public sealed partial class Service
{
    void AddExpenseFunctions()
    {
        m_Functions["GetBaseWorkGroupExp"] = (f => Rows(
            "SELECT w.WorkGroupID, w.Name FROM WorkGroups w JOIN EmployeeWorkGroups e ON e.WorkGroupID = w.WorkGroupID " +
            "WHERE e.EmployeeID = $1 ORDER BY w.Name", Int(f, "empID")), true);
        m_Functions["AddExpensesData"] = (AddExpense, false);
    }

    // szSQL is the "Field:::Value;;;" list of one claim; only TEMPLATE_60148's own columns are
    // taken. The reply is plain: OK, or Error when the list cannot be stored.
    string AddExpense(IFormCollection form)
    {
        HashSet<string> columns = Query("SELECT name FROM pragma_table_info('TEMPLATE_60148') WHERE name <> 'DOC_ID'").Select(r => r[0]).ToHashSet();
        List<string> names = new();
        List<object> values = new();
        foreach (string field in Decrypt(form["szSQL"]).Split(";;;", StringSplitOptions.RemoveEmptyEntries))
        {
            int split = field.IndexOf(":::");
            if (split < 0 || !columns.Contains(field[..split]) || names.Contains(field[..split])) return "Error";
            names.Add(field[..split]);
            values.Add(field[(split + 3)..]);
        }
        if (names.Count == 0) return "Error";
        Execute("INSERT INTO TEMPLATE_60148 (" + string.Join(", ", names) + ") VALUES (" +
            string.Join(", ", names.Select((_, i) => "$" + (i + 1))) + ")", values.ToArray());
        return "OK";
    }
}
