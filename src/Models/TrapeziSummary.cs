namespace Beldetro.Models;

/// <summary>
/// A table's sums on the day report.
/// </summary>
public class TrapeziSummary
{
    public int TrapeziId { get; set; }
    public string Name { get; set; }
    public int Session { get; set; }
    public decimal Total { get; set; }
    public decimal Paid { get; set; }
    public decimal Remaining { get; set; }

    public string DisplaySummary => $"Τραπέζι {Name} [{Session}] - Σύνολο: {Total:F2}€, Πληρωμένα: {Paid:F2}€, Υπόλοιπο: {Remaining:F2}€";

    // Ίδια χρώματα με τις γραμμές παραγγελιών: πράσινο εξοφλημένο, κίτρινο με υπόλοιπο
    public string StatusColor => Remaining > 0 ? "#FAF49A" : "#B8FA9A";
}
