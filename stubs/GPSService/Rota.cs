// Rota, shift acceptance and shifts on offer (rota, shifts and requests pages).
using System.Xml.Linq;

namespace GPSService;

public sealed partial class Service
{
    void AddRotaFunctions()
    {
        m_Functions["AndroidRotaFromToNotes"] = (f => RotaReport(f, false), true);
        m_Functions["AndroidRotaFromToNotesStaffAcceptance"] = (f => RotaReport(f, true), true);
        m_Functions["AndroidRotaStaffAcceptance"] = (AcceptShifts, true);
        m_Functions["GetShiftsOnOffer"] = (ShiftsOnOffer, true);
    }

    // Employee nID's shifts that start between from and to, in time order; with acceptance, the
    // cells of a shift not yet accepted are red and of an accepted one green.
    string RotaReport(IFormCollection form, bool acceptance)
    {
        List<string[]> shifts = Query(
            "SELECT strftime('%d/%m/%Y', ShiftStart), strftime('%H:%M', ShiftStart), strftime('%H:%M', ShiftEnd), Place, ShiftID, Accepted " +
            "FROM Shifts WHERE EmployeeID = $1 AND ShiftStart >= $2 AND ShiftStart <= $3 ORDER BY ShiftStart",
            Int(form, "nID"), (string)form["from"], (string)form["to"]);
        return Report(new XElement("table"), ["Date", "Start", "End", "Place"], shifts, 4, tr: row => new XAttribute("ID", row[4]),
            td: acceptance ? row => new XAttribute("COLOUR", row[5] == "1" ? "green" : "red") : null);
    }

    string AcceptShifts(IFormCollection form)
    {
        foreach (string id in Decrypt(form["list"]).Split(',', StringSplitOptions.RemoveEmptyEntries))
            Execute("UPDATE Shifts SET Accepted = 1 WHERE ShiftID = $1 AND EmployeeID = $2", int.Parse(id), Int(form, "nID"));
        return RotaReport(form, true);
    }

    // With reqID > 0, sets employee nID's request for that offer to status (1 requested, 0
    // cancelled); then the open offers, each with this employee's request status and the offer id
    // in the two hidden cells that the page reads.
    string ShiftsOnOffer(IFormCollection form)
    {
        int employee = Int(form, "nID");
        if (Int(form, "reqID") > 0)
            Execute("INSERT INTO ShiftRequests (OfferID, EmployeeID, Status) VALUES ($1, $2, $3) " +
                "ON CONFLICT (OfferID, EmployeeID) DO UPDATE SET Status = excluded.Status", Int(form, "reqID"), employee, Int(form, "status"));
        List<string[]> offers = Query(
            "SELECT strftime('%d/%m/%Y', o.OfferStart), strftime('%H:%M', o.OfferStart), strftime('%H:%M', o.OfferEnd), o.Place, " +
            "CASE WHEN IFNULL(r.Status, 0) = 0 THEN '0' ELSE '1' END, o.OfferID FROM ShiftOffers o " +
            "LEFT JOIN ShiftRequests r ON r.OfferID = o.OfferID AND r.EmployeeID = $1 WHERE date(o.OfferStart) >= date('now') ORDER BY o.OfferStart",
            employee);
        return Report(new XElement("table"), ["Date", "Start", "End", "Place", "Status", "ID"], offers, 6);
    }
}
