namespace Beldetro.Models;

/// <summary>
/// A pick on the payment screen, kept in memory until the payment is confirmed.
/// </summary>
public class PaymentSelection
{
    public OrderItem Item { get; set; }
    public int QuantityToPay { get; set; }

    // Example: 2 pieces at 3.50 give 7.00.
    public decimal Amount => QuantityToPay * Item.EffectivePrice;
}
