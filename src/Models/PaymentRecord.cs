namespace Beldetro.Models;

/// <summary>
/// One confirmed payment of a table: the sum of the lines paid together.
/// </summary>
public class PaymentRecord
{
    [SQLite.PrimaryKey, SQLite.AutoIncrement] public int Id { get; set; }
    public int TrapeziId { get; set; }
    public DateTime Timestamp { get; set; }
    public decimal Amount { get; set; }

    // Το τραπέζι της πληρωμής, για εμφάνιση
    [SQLite.Ignore] public Trapezi RelatedTrapezi { get; set; }

    public string DisplayName => RelatedTrapezi?.Onoma;
}
