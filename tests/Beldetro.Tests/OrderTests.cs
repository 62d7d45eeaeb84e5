/*
 * Drives order entry, the table list and settings on a seeded table 5, and reads output through
 * Screens, one entry per printed title. A prompt or alert prints no title, so it appears inside
 * whichever screen was current. Finalizing is checked both on screen and in the stored OrderItem
 * rows.
 */
using Beldetro.Models;
using Beldetro.Pages;

namespace Beldetro.Tests;

public class OrderTests : TestApp
{
    [Fact]
    public async Task OrderEntryAddsChecksDeletesNegatesAndFinalizes()
    {
        // The table starts with no lines, so everything on the final table screen comes from this
        // order.
        int id = await SeedTableAsync();

        // Screen 0 is the table opened by the first call, and 1 opens the order page. Field 1
        // takes the product code, field 2 the quantity, and 3 adds the line; code 99 and then
        // quantity 0 are refused at screens 5 and 8.
        var screens = Screens(Phone(
            "1\n1 12\n2 1\n1 99\n3\n1 12\n2 0\n3\n2 2\n3\n1 30\n2 1\n3\n1 12\n2 1\n3\n6\n7\nΝαι\n8\n",
            () => Shell.Current.GoToAsync($"Trapezi_Page?trapeziId={id}")));

        Assert.StartsWith("Παραγγελία Τραπεζιού ===", screens[1]);
        Assert.Contains("✎ Κωδικός προϊόντος: 12  ■#F0F0F0\n  12 - Φρέντο\n", screens[2]);
        Assert.Contains("Ο κωδικός δεν αντιστοιχεί σε προϊόν.", screens[5]);
        Assert.DoesNotContain("Ο κωδικός δεν αντιστοιχεί σε προϊόν.", screens[6]);
        Assert.Contains("Μη έγκυρα δεδομένα.", screens[8]);
        Assert.DoesNotContain(" Χ [", screens[8]);
        Assert.Contains("• 2 Χ [12] Φρέντο (3,50 €) = 7,00 €", screens[10]);
        // Once a line is added, the quantity field is back at 1.
        Assert.Contains("✎ Ποσότητα: 1\n", screens[10]);
        Assert.Contains("• 1 Χ [30] Πορτοκαλάδα", screens[16]);
        Assert.DoesNotContain("Πορτοκαλάδα", screens[17]);
        Assert.Contains("Θέλεις να αλλάξεις την τιμή του 'Φρέντο' σε αρνητική;", screens[17]);
        Assert.Contains("• 1 Χ [12] Φρέντο (-3,50 €) = -3,50 €", screens[18]);

        // The total of 3,50 is 2 × 3,50 plus 1 × -3,50, because the orange juice line was removed
        // before finalizing.
        var table = screens[19];
        Assert.StartsWith("Τραπέζι ===\nΤραπέζι 5 [1]", table);
        Assert.Contains("Σύνολο: €3,50\n", table);
        Assert.Contains("• 1 Χ [12] Φρέντο (-3,50 €) = -3,50 €", table);
        Assert.Contains("• 2 Χ [12] Φρέντο (3,50 €) = 7,00 €", table);
    }

    [Fact]
    public async Task FinalizeMergesLinesKeepsNegatedApartAndGrowsStoredRow()
    {
        // The stored line has 2 pieces, 1 of them paid.
        int id = await SeedTableAsync(Line(12, 3.5m, 2, paid: 1));

        // 12 x1, 12 x2, 12 x1 negated, 30 x1; then finalize.
        Phone("1 12\n2 1\n3\n1 12\n2 2\n3\n1 12\n2 1\n3\n1 30\n2 1\n3\n9\nΝαι\n12\n",
            () => Shell.Current.GoToAsync($"TrapeziOrderPage?trapeziId={id}"));

        var rows = (await (await OpenDatabaseAsync()).Table<OrderItem>().ToListAsync()).OrderBy(o => o.Id).ToList();
        // Three rows result. The plain Freddo lines fold into the stored row: 2 + 1 + 2 = 5
        // pieces, paid count still 1. The negated line keeps a row of its own, with price and
        // CustomPrice both -3,50. Product 30 gets a new row.
        Assert.Equal(3, rows.Count);
        Assert.Equal((12, 3.5m, (decimal?)null, 5, 1), (rows[0].Kod, rows[0].Price, rows[0].CustomPrice, rows[0].Quantity, rows[0].PaidQuantity));
        Assert.Equal((12, -3.5m, (decimal?)-3.5m, 1), (rows[1].Kod, rows[1].Price, rows[1].CustomPrice, rows[1].Quantity));
        Assert.Equal((30, 2m, 1), (rows[2].Kod, rows[2].Price, rows[2].Quantity));
        Assert.All(rows, r => Assert.Equal(id, r.TrapeziId));
    }

    [Fact]
    public async Task TablesSwipeToOrderToPayAndToDelete()
    {
        await SeedTableAsync(Line(12, 3.5m, 2));

        // Each table card takes four entries, the card plus its three swipe actions, after the two
        // entries of the add field and button. Entry 6 asks before deleting, and Όχι keeps the
        // table.
        var screens = Screens(Phone("4\nback\n5\nback\n6\nΌχι\n6\nΝαι\n",
            () => Shell.Current.Navigation.PushAsync(new TrapeziaPage())));

        // Orange marks a table with unpaid pieces.
        Assert.Contains("• [3] ☝ Τραπέζι 5 [1]  ■#FFA500\n  Σύνολο: €7,00\n  Πληρωμένα: €0,00\n  [4] ⇠ Παραγγελία\n  [5] ⇠ Πληρωμή\n  [6] ⇠ Διαγραφή\n", screens[0]);
        Assert.StartsWith("Παραγγελία Τραπεζιού ===", screens[1]);
        Assert.StartsWith("Πληρωμή Τραπεζιού ===", screens[3]);
        Assert.Contains("Θέλεις να αφαιρέσεις το τραπέζι 5;", screens[4]);
        Assert.Contains("Τραπέζι 5 [1]", screens[5]);
        Assert.DoesNotContain("Τραπέζι 5 [1]", screens[6]);
        Assert.Empty(await (await OpenDatabaseAsync()).Table<Trapezi>().ToListAsync());
    }

    [Fact]
    public async Task SettingsShowTheDatabaseRows()
    {
        int id = await SeedTableAsync(Line(12, 3.5m, 2, paid: 1));
        await (await OpenDatabaseAsync()).InsertAsync(new PaymentRecord { TrapeziId = id, Amount = 3.5m, Timestamp = DateTime.Now });

        var screens = Screens(Phone("4\n5\n"));

        // Screens 0, 1 and 2 are the main page, settings and the database check, which lists
        // tables, order lines and payments in that order.
        Assert.StartsWith("📊 Έλεγχος Βάσης ===\nΤραπέζια\n• ID: 1", screens[2]);
        Assert.Contains("\nΠαραγγελίες\n• Φρέντο  ■#FFFFFF\n  Ποσότητα: 2\n  Πληρωμένα: 1\n", screens[2]);
        Assert.Contains("\nΠληρωμές\n• Ποσό: €3,50", screens[2]);
    }

    [Fact]
    public void SettingsShowAbout()
    {
        var screens = Screens(Phone("4\n6\nOK\n"));

        Assert.Contains("[6] ℹ️ Σχετικά", screens[1]);
        Assert.Contains("--- Σχετικά με την εφαρμογή ---\nBeldetro App\nΈκδοση 1.0\n", screens[1]);
    }
}
