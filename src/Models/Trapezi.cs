namespace Beldetro.Models;

/// <summary>
/// One table of a business day. A table number opened again after it is paid off gets the next
/// SessionNumber.
/// </summary>
public class Trapezi
{
    [SQLite.PrimaryKey, SQLite.AutoIncrement] public int Id { get; set; }
    public string Name { get; set; }
    public int SessionNumber { get; set; }
    public DateTime CreatedDate { get; set; }

    // Οι γραμμές του τραπεζιού, γεμίζουν από τη βάση
    [SQLite.Ignore] public List<OrderItem> Orders { get; set; } = [];

    // Τίτλος πλακιδίου
    public string Onoma => $"Τραπέζι {Name} [{SessionNumber}]";

    public string TotalAmountText => $"Σύνολο: €{Orders.Sum(o => o.Total):F2}";
    public string PaidAmountText => $"Πληρωμένα: €{Orders.Sum(o => o.PaidAmount):F2}";

    // Πράσινο = εξοφλημένο, Πορτοκαλί = με υπόλοιπο
    public string StatusColor => Orders.Any(o => o.Remaining > 0) ? "Orange" : "Green";
}
