using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Beldetro.Models;

public class OrderItem : INotifyPropertyChanged
{
    [SQLite.PrimaryKey, SQLite.AutoIncrement] public int Id { get; set; }
    public int TrapeziId { get; set; }
    public int Kod { get; set; }
    public string Onoma { get; set; }

    // Τιμή από τον κατάλογο (αρχικοποίηση από DB)
    public decimal Price { get; set; }

    // Σύνολο παραγγελθείσας ποσότητας
    public int Quantity { get; set; }

    // Ποσότητα που έχει εξοφληθεί
    public int PaidQuantity { get; set; }

    // Ατομική προσαρμογή τιμής από τον χρήστη (επικαλύπτει αν υπάρχει)
    private decimal? customPrice;
    public decimal? CustomPrice
    {
        get => customPrice;
        set
        {
            // Equal values raise no notifications; setting null falls back to the catalogue Price.
            if (customPrice != value)
            {
                customPrice = value;
                OnPropertyChanged(nameof(CustomPrice));
                // These values derive from CustomPrice, so bindings to them are refreshed as well.
                OnPropertyChanged(nameof(EffectivePrice));
                OnPropertyChanged(nameof(Total));
                OnPropertyChanged(nameof(DisplayText));
            }
        }
    }

    // Υπολογισμός effective price
    public decimal EffectivePrice => CustomPrice ?? Price;

    // Υπολογισμός υπόλοιπης ποσότητας
    public int Remaining => Quantity - PaidQuantity;

    // Συνολικό ποσό στοίχου
    public decimal Total => Quantity * EffectivePrice;

    // ποσό που υπάρχει ήδη στην απόδειξη
    public decimal PaidAmount => PaidQuantity * EffectivePrice;

    // ποσό που υπολείπεται 
    public decimal RemainingAmount => Remaining * EffectivePrice;


    // Κείμενο για εμφάνιση
    public string DisplayText => $"{Quantity} Χ [{Kod}] {Onoma} ({EffectivePrice:C}) = {Total:C}";

    // Παράγραφος για ήδη πληρωμένα/απλήρωτα
    public string PaymentStatus => $"Πληρωμένα: {PaidQuantity} | Απλήρωτα: {Remaining}";

    /// <summary>
    /// UI selection only, not stored in the table, and starts at 0.
    /// </summary>
    [SQLite.Ignore] public int SelectedQuantity { get; set; } = 0;
    /// <summary>
    /// E.g. Quantity 5, PaidQuantity 2, SelectedQuantity 1 gives 2.
    /// </summary>
    public int AvailableToSelect => Remaining - SelectedQuantity;

    // Χρώμα στοίχου ανάλογα το status
    public string BackgroundColor
    {
        get
        {
            // A line with Quantity 0 and nothing paid takes the unpaid colour.
            if (PaidQuantity == 0) return "#FAD0E5";
            else if (PaidQuantity < Quantity) return "#FAF49A";
            else return "#B8FA9A";
        }
    }

    // Μέθοδος που επεξεργάζεται μερική ή ολική πληρωμή
    public void Pay(int quantityToPay)
    {
        // Accepts only 1..Remaining, so Pay never pushes PaidQuantity above Quantity; e.g.
        // Quantity 5, PaidQuantity 3 allows 1 or 2, and 0 or 3 throws.
        if (quantityToPay <= 0 || quantityToPay > Remaining)
            throw new ArgumentException("Μη έγκυρη ποσότητα προς πληρωμή.");

        PaidQuantity += quantityToPay;
    }

    // Ειδοποίηση Προβολής για αλλαγές
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged([CallerMemberName] string name = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
