/*
 * Works the payment page of a seeded table: picking how many unpaid pieces of a line to pay,
 * paying all, removing a pick and confirming. After confirmation every stored line is fully paid,
 * and one PaymentRecord holds the total.
 */
using Beldetro.Models;

namespace Beldetro.Tests;

public class PaymentTests : TestApp
{
    [Fact]
    public async Task PaymentSelectsRemovesPaysAllAndConfirms()
    {
        // Freddo has 3 pieces with 1 paid, leaving 2 payable; orange juice has 1.
        int id = await SeedTableAsync(Line(12, 3.5m, 3, paid: 1), Line(30, 2m, 1));

        var screens = Screens(Phone("1\nOK\n2\n2\n4\n1\n5\n3\nOK\n",
            () => Shell.Current.GoToAsync($"TrapeziPayPage?trapeziId={id}")));

        Assert.Contains("--- Προσοχή ---\nΔεν υπάρχουν είδη προς πληρωμή.", screens[0]);
        Assert.Contains("Πόσα τεμάχια από 'Φρέντο' θέλεις να πληρωθούν;", screens[1]);
        Assert.Contains("• Φρέντο x2 = €7,00", screens[2]);
        // Paying all adds the remaining pieces of every line: 2 × 3,50 + 1 × 2,00 = 9,00.
        Assert.Contains("• Φρέντο x2 = €7,00  ■#F0F0F0\n    [1] ⇠ Αφαίρεση\n  • Πορτοκαλάδα x1 = €2,00  ■#F0F0F0\n    [2] ⇠ Αφαίρεση\n  Σύνολο: €9,00", screens[3]);
        Assert.Contains("  • Πορτοκαλάδα x1 = €2,00  ■#F0F0F0\n    [1] ⇠ Αφαίρεση\n  Σύνολο: €2,00", screens[4]);
        Assert.Contains("Σύνολο: €9,00", screens[5]);
        Assert.Contains("--- Επιτυχία ---\nΗ πληρωμή των €9,00 καταχωρήθηκε.", screens[5]);
        Assert.StartsWith("Αρχική ===", screens[6]);

        var db = await OpenDatabaseAsync();
        Assert.All(await db.Table<OrderItem>().ToListAsync(), o => Assert.Equal(o.Quantity, o.PaidQuantity));
        var record = Assert.Single(await db.Table<PaymentRecord>().ToListAsync());
        Assert.Equal((id, 9m), (record.TrapeziId, record.Amount));
    }

    [Fact]
    public async Task PaymentRefusesPiecesAlreadyPickedAndCancels()
    {
        // Freddo at 4 pieces with 1 paid leaves 3, so after picking 2, a request for 2 more is
        // refused because only 1 remains.
        int id = await SeedTableAsync(Line(12, 3.5m, 4, paid: 1), Line(30, 2m, 1));

        // Pick 2 of 3, then 2 more; cancel the prompt; pay all, then tap the item again; confirm.
        var screens = Screens(Phone("2\n2\n3\n2\nOK\n3\n\n5\n4\nOK\n3\nOK\n",
            () => Shell.Current.GoToAsync($"TrapeziPayPage?trapeziId={id}")));

        Assert.Contains("--- Σφάλμα ---\nΜη έγκυρη ποσότητα.", screens[1]);
        Assert.Contains("Σύνολο: €7,00", screens[3]);
        Assert.Contains("• Φρέντο x3 = €10,50", screens[4]);
        Assert.Contains("--- Προσοχή ---\nΔεν υπάρχουν διαθέσιμα τεμάχια για πληρωμή.", screens[4]);
        // 12,50 is the three Freddo pieces, 10,50, plus the orange juice, 2,00.
        Assert.Contains("Η πληρωμή των €12,50 καταχωρήθηκε.", screens[5]);

        var db = await OpenDatabaseAsync();
        Assert.All(await db.Table<OrderItem>().ToListAsync(), o => Assert.Equal(o.Quantity, o.PaidQuantity));
    }
}
