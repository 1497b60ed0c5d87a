// Holiday and unpaid-leave requests with their hand-over answers and cover checks (the pages
// brogan*messages, brogan*addmessage and brogan*responsemessage). Both kinds share one table and one
// implementation; they differ in the kind stored and in how a clash is reported.
using System.Text;

namespace GPSService;

public sealed partial class Service
{
    const string Holiday = "Holiday";
    const string Leave = "Leave";

    void AddRequestFunctions()
    {
        m_Functions["GetBroganDependents"] = (f => Dependents(Int(f, "empID")), true);
        m_Functions["GetEvretorDependents"] = (f => Dependents(Int(f, "empID")), true);
        m_Functions["GetBroganCover"] = (f => Cover(Holiday, f), true);
        m_Functions["GetEvretorLeaveCover"] = (f => Cover(Leave, f), true);
        m_Functions["SendBroganHolidayMessage"] = (f => SendRequest(Holiday, f), true);
        m_Functions["SendEvretorLeaveMessage"] = (f => SendRequest(Leave, f), true);
        m_Functions["EvretorMessageResponse"] = (f => Respond(Holiday, f), true);
        m_Functions["BroganLeaveMessageResponse"] = (f => Respond(Leave, f), true);
        m_Functions["EvretorMessageStatus"] = (f => Status(Int(f, "empID"), Int(f, "nID")), true);
        m_Functions["EvretorLeaveMessageStatus"] = (f => Status(Int(f, "empID"), Int(f, "nID")), true);
    }

    // Row 0 the line manager, row 1 the employee, then the colleagues under the same manager:
    // label, first name with a trailing space, surname, employee id.
    string Dependents(int employee) => Rows(
        "SELECT 'Line manager: ', m.CARERSFirstName || ' ', m.CARERSSurname, m.DOC_ID FROM TEMPLATE_1006 e JOIN TEMPLATE_1006 m ON m.DOC_ID = e.CARERSLineManager WHERE e.DOC_ID = $1 " +
        "UNION ALL SELECT 'Employee: ', CARERSFirstName || ' ', CARERSSurname, DOC_ID FROM TEMPLATE_1006 WHERE DOC_ID = $1 " +
        "UNION ALL SELECT * FROM (SELECT 'Colleague: ', FirstName || ' ', Surname, ColleagueID FROM Colleagues " +
        "WHERE EmployeeID = $1 ORDER BY Surname, FirstName)", employee);

    // The absences of employee's colleagues that overlap from..to: holidays, and requests of either
    // kind that were not declined. Each is name, what, first day, last day.
    List<string[]> ColleaguesAway(int employee, string from, string to) => Query(
        "SELECT c.FirstName || ' ' || c.Surname, a.What, strftime('%d/%m/%Y', a.First), strftime('%d/%m/%Y', a.Last) FROM Colleagues c " +
        "JOIN (SELECT EmployeeID, 'Holiday' AS What, FirstDay AS First, LastDay AS Last FROM Holidays " +
        "UNION ALL SELECT EmployeeID, CASE Kind WHEN 'Holiday' THEN 'Holiday request' ELSE 'Unpaid leave' END, date(DateFrom), date(DateTo) FROM Requests WHERE Status <> 'Declined') a " +
        "ON a.EmployeeID = c.ColleagueID AND a.First <= date($3) AND a.Last >= date($2) WHERE c.EmployeeID = $1 ORDER BY a.First",
        employee, from, to);

    // OK when no colleague is away in the range and, for a single day (nSingle=1), the employee has
    // single days left; else holiday rows of name and reason, leave rows of the clashing dates.
    string Cover(string kind, IFormCollection form)
    {
        int employee = Int(form, "nID");
        List<string[]> away = ColleaguesAway(employee, form["dtFrom"], form["dtTo"]);
        List<string[]> rows = kind == Holiday
            ? away.Select(a => new[] { a[0], a[1] + " " + a[2] + " to " + a[3] }).ToList()
            : away.Select(a => new[] { a[2], a[3] }).ToList();
        if (Int(form, "nSingle") == 1)
        {
            string[] single = Query(
                "SELECT CARERSFirstName || ' ' || CARERSSurname, CARERSSingleDays - (SELECT COUNT(*) FROM Requests WHERE EmployeeID = $1 AND Kind = $2 " +
                "AND Status <> 'Declined' AND date(DateFrom) = date(DateTo)) FROM TEMPLATE_1006 WHERE DOC_ID = $1", employee, kind)[0];
            if (int.Parse(single[1]) <= 0)
                rows.Add(kind == Holiday ? [single[0], "No single days left"] : [form["dtFrom"].ToString()[..10], "No single days left"]);
        }
        return rows.Count == 0 ? "OK" : string.Concat(rows.Select(r => string.Join(":::", r) + ";;;"));
    }

    // Record holds the answers as Save_Tapped builds them: mobile, handle calls, mobile given to,
    // phone redirected to, car, where the car is left, where its keys are, laptop, where it is
    // left, work handed to. The request awaits the employee's line manager.
    string SendRequest(string kind, IFormCollection form)
    {
        string[] answers = Decrypt(form["Record"]).Split(";;;");
        Execute("INSERT INTO Requests (Kind, EmployeeID, DateFrom, DateTo, TimeLogged, Mobile, HandleCalls, MobileGivenTo, PhoneRedirectedTo, " +
            "Car, CarLeft, CarKeys, Laptop, LaptopLeft, WorkHandedTo, ApproverID, Status) " +
            "SELECT $1, DOC_ID, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, CARERSLineManager, 'Awaiting' FROM TEMPLATE_1006 WHERE DOC_ID = $15",
            kind, (string)form["dtFrom"], (string)form["dtTo"], (string)form["TimeLogged"], int.Parse(answers[0]), int.Parse(answers[1]),
            int.Parse(answers[2]), int.Parse(answers[3]), int.Parse(answers[4]), answers[5], answers[6], int.Parse(answers[7]), answers[8],
            int.Parse(answers[9]), Int(form, "nID"));
        return "OK";
    }

    // Employee nID approves (bCheck=1) or declines (2, with the reason) request nMessID when it
    // awaits nID; an approved holiday becomes a holiday. Then the requests of this kind that nID
    // made or must answer, newest first.
    string Respond(string kind, IFormCollection form)
    {
        int employee = Int(form, "nID");
        int request = Int(form, "nMessID");
        int check = Int(form, "bCheck");
        if (request > 0 && (check == 1 || check == 2) &&
            Execute("UPDATE Requests SET Status = $1, DeclineReason = $2 WHERE RequestID = $3 AND Kind = $4 AND ApproverID = $5 AND Status = 'Awaiting'",
                check == 1 ? "Approved" : "Declined", check == 2 ? Decrypt(form["declinereason"]) : "", request, kind, employee) == 1 &&
            check == 1 && kind == Holiday)
        {
            Execute("INSERT INTO Holidays (EmployeeID, FirstDay, LastDay, Status) SELECT EmployeeID, date(DateFrom), date(DateTo), 'Booked' FROM Requests WHERE RequestID = $1", request);
        }
        // Each request is its own message here, so the request id serves as the message id too.
        return Rows(
            "SELECT r.DeclineReason, e.CARERSFirstName || ' ' || e.CARERSSurname, strftime('%d/%m/%Y', r.DateFrom), strftime('%d/%m/%Y', r.DateTo), r.Status, " +
            "r.RequestID, r.RequestID, CASE WHEN r.ApproverID = $1 AND r.Status <> 'Awaiting' THEN '1' ELSE '0' END, r.EmployeeID, " +
            "CASE WHEN r.ApproverID = $1 THEN r.Status ELSE '' END FROM Requests r JOIN TEMPLATE_1006 e ON e.DOC_ID = r.EmployeeID " +
            "WHERE r.Kind = $2 AND (r.EmployeeID = $1 OR r.ApproverID = $1) ORDER BY r.TimeLogged DESC, r.RequestID DESC",
            employee, kind);
    }

    // The response page's rows: a summary, the work, mobile, car and laptop lines, then up to five
    // colleagues with any absence of theirs in the range. Every row has two columns, as the page
    // reads the second one of the cover rows.
    string Status(int viewer, int request)
    {
        string[] r = Query(
            "SELECT e.CARERSFirstName || ' ' || e.CARERSSurname, CASE r.Kind WHEN 'Holiday' THEN 'holiday' ELSE 'unpaid leave' END, " +
            "strftime('%d/%m/%Y', r.DateFrom), strftime('%d/%m/%Y', r.DateTo), r.Status, r.DeclineReason, " +
            "r.Mobile, r.HandleCalls, IFNULL(g.CARERSFirstName || ' ' || g.CARERSSurname, ''), IFNULL(p.CARERSFirstName || ' ' || p.CARERSSurname, ''), " +
            "r.Car, r.CarLeft, r.CarKeys, r.Laptop, r.LaptopLeft, IFNULL(w.CARERSFirstName || ' ' || w.CARERSSurname, ''), r.EmployeeID, r.DateFrom, r.DateTo " +
            "FROM Requests r JOIN TEMPLATE_1006 e ON e.DOC_ID = r.EmployeeID LEFT JOIN TEMPLATE_1006 g ON g.DOC_ID = r.MobileGivenTo " +
            "LEFT JOIN TEMPLATE_1006 p ON p.DOC_ID = r.PhoneRedirectedTo LEFT JOIN TEMPLATE_1006 w ON w.DOC_ID = r.WorkHandedTo " +
            "WHERE r.RequestID = $1 AND (r.EmployeeID = $2 OR r.ApproverID = $2)", request, viewer).FirstOrDefault();
        if (r == null) return "";
        StringBuilder sb = new();
        void Line(string text, string note = "") => sb.Append(text).Append(":::").Append(note).Append(";;;");
        Line(r[0] + " requests " + r[1] + " from " + r[2] + " to " + r[3] + " - " + r[4] + (r[5] == "" ? "" : " - " + r[5]));
        Line("Work handed to " + r[15]);
        Line(r[6] != "0" ? "No mobile phone; phone redirected to " + r[9] : r[7] == "0" ? "Will handle own mobile calls" : "Mobile phone given to " + r[8]);
        Line(r[10] == "0" ? "Company vehicle left at " + r[11] + ", keys at " + r[12] : "No company vehicle");
        Line(r[13] == "0" ? "Laptop left at " + r[14] : "No laptop");
        List<string[]> away = ColleaguesAway(int.Parse(r[16]), r[17], r[18]);
        foreach (string[] c in Query("SELECT FirstName || ' ' || Surname FROM Colleagues WHERE EmployeeID = $1 ORDER BY Surname, FirstName LIMIT 5", int.Parse(r[16])))
        {
            Line(c[0], string.Concat(away.Where(a => a[0] == c[0]).Select(a => " - " + a[1] + " " + a[2] + " to " + a[3])));
        }
        return sb.ToString();
    }
}
