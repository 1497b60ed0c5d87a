// The clockings report and the holiday report (clockreport and holidayreport pages).
using System.Globalization;
using System.Xml.Linq;

namespace GPSService;

public sealed partial class Service
{
    void AddReportFunctions()
    {
        m_Functions["AndroidClockingReport"] = (ClockingReport, true);
        m_Functions["AndroidHolidayReport"] = (HolidayReport, true);
    }

    // Employee nID's clockings in from..to in time order: date, in, out (empty while still in),
    // hours worked; then a total row.
    string ClockingReport(IFormCollection form)
    {
        List<string[]> rows = Query(
            "SELECT strftime('%d/%m/%Y', ClockIn), strftime('%H:%M', ClockIn), IFNULL(strftime('%H:%M', ClockOut), ''), " +
            "CASE WHEN ClockOut IS NULL THEN '' ELSE printf('%.2f', (julianday(ClockOut) - julianday(ClockIn)) * 24) END " +
            "FROM Clockings WHERE EmployeeID = $1 AND ClockIn >= $2 AND ClockIn <= $3 ORDER BY ClockIn",
            Int(form, "nID"), (string)form["from"], (string)form["to"]);
        decimal total = rows.Where(r => r[3] != "").Sum(r => decimal.Parse(r[3], CultureInfo.InvariantCulture));
        rows.Add(["Total", "", "", total.ToString("0.00", CultureInfo.InvariantCulture)]);
        return Report(new XElement("table"), ["Date", "In", "Out", "Hours"], rows, 4);
    }

    // Employee nID's holidays that end on or after from: first day, last day, days, status, under
    // the employee's name.
    string HolidayReport(IFormCollection form)
    {
        int employee = Int(form, "nID");
        string name = Query("SELECT CARERSFirstName || ' ' || CARERSSurname FROM TEMPLATE_1006 WHERE DOC_ID = $1", employee).FirstOrDefault()?[0] ?? "";
        List<string[]> rows = Query(
            "SELECT strftime('%d/%m/%Y', FirstDay), strftime('%d/%m/%Y', LastDay), CAST(julianday(LastDay) - julianday(FirstDay) + 1 AS INTEGER), Status " +
            "FROM Holidays WHERE EmployeeID = $1 AND LastDay >= date($2) ORDER BY FirstDay",
            employee, (string)form["from"]);
        return Report(new XElement("table", new XAttribute("empname", name)), ["First Day", "Last Day", "Days", "Status"], rows, 4);
    }
}
