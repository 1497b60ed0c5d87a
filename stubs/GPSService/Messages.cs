// Messages between employees, with holiday requests among them (messages and addmessage pages).
namespace GPSService;

public sealed partial class Service
{
    void AddMessageFunctions()
    {
        m_Functions["WindowsCEAllMessages"] = (f => MessageList(Int(f, "nID")), true);
        m_Functions["WindowsCEMessagesAndCheck"] = (CheckMessage, true);
        m_Functions["AndroidSendMessage"] = (SendMessage, true);
        m_Functions["GetManagerTo"] = (f => Rows(
            "SELECT m.DOC_ID, m.CARERSSurname, m.CARERSFirstName FROM TEMPLATE_1006 e JOIN TEMPLATE_1006 m ON m.DOC_ID = e.CARERSLineManager " +
            "WHERE e.DOC_ID = $1 ORDER BY m.CARERSSurname, m.CARERSFirstName", Int(f, "empID")), true);
    }

    // The messages sent by or to employee that employee has not cleared, newest first: time logged,
    // sender id, description (a holiday request's dates), type, notes, actioned, message id, sender
    // name, recipient name.
    string MessageList(int employee) => Rows(
        "SELECT TimeLogged, SenderID, CASE WHEN Type IN ('Holiday Request', 'Request') " +
        "THEN strftime('%d/%m/%Y', HolidayFrom) || ' to ' || strftime('%d/%m/%Y', HolidayTo) ELSE Description END, " +
        "Type, Notes, Actioned, MessageID, SenderName, RecipientName FROM Messages " +
        "WHERE (SenderID = $1 OR RecipientID = $1) AND NOT (RecipientID = $1 AND Cleared = 1) ORDER BY TimeLogged DESC, MessageID DESC",
        employee);

    // bCheck=1 marks the message actioned, bClear=1 clears it from employee nID's list; either only
    // for a message that nID received.
    string CheckMessage(IFormCollection form)
    {
        int employee = Int(form, "nID");
        if (Int(form, "bCheck") == 1)
            Execute("UPDATE Messages SET Actioned = 1 WHERE MessageID = $1 AND RecipientID = $2", Int(form, "nMessID"), employee);
        if (Int(form, "bClear") == 1)
            Execute("UPDATE Messages SET Cleared = 1 WHERE MessageID = $1 AND RecipientID = $2", Int(form, "nMessID"), employee);
        return MessageList(employee);
    }

    string SendMessage(IFormCollection form)
    {
        Execute("INSERT INTO Messages (TimeLogged, SenderID, SenderName, RecipientID, RecipientName, Type, Description, Notes, HolidayFrom, HolidayTo) " +
            "VALUES ($1, $2, $3, $4, $5, $6, '', $7, $8, $9)",
            (string)form["TimeLogged"], Int(form, "nID"), Decrypt(form["szSender"]), Int(form, "nRecipientID"), Decrypt(form["szRecipient"]),
            Decrypt(form["szType"]), Decrypt(form["szNotes"]), (string)form["dtFrom"], (string)form["dtTo"]);
        return "OK";
    }
}
