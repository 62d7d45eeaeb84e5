/*
 * Drives the tables list and a single table's screen. The list shows only tables opened in the
 * current business day, colored by whether they are paid off. Entering a name opens a new session,
 * opens a new table, or does nothing while that name's latest table is still open.
 */
using Beldetro.Models;
using Beldetro.Pages;

namespace Beldetro.Tests;

public class TablesTests : TestApp
{
    [Fact]
    public async Task TablesOfTheDayAddOpenAndFollowSessions()
    {
        await SeedTableAsync(Line(12, 3.5m, 2, paid: 2));
        var db = await OpenDatabaseAsync();
        var (start, _) = App.GetBusinessDayRange(DateTime.Now);
        await AddTableAsync(db, "7", DateTime.Now, Line(30, 2m, 1));
        // Opened an hour before today's business day began, so the list leaves it out.
        await AddTableAsync(db, "9", start.AddHours(-1));

        var screens = Screens(Phone("1 abc\n2\n1 7\n1 5\nback\n1 8\n",
            () => Shell.Current.Navigation.PushAsync(new TrapeziaPage())));

        // Table 5 is entry 3 and table 7 is entry 7, since each card takes four entries after the
        // two of the add field and button. Green marks a table that is paid off.
        Assert.Contains("• [3] ☝ Τραπέζι 5 [1]  ■#008000\n  Σύνολο: €7,00\n  Πληρωμένα: €7,00\n", screens[0]);
        Assert.Contains("• [7] ☝ Τραπέζι 7 [1]  ■#FFA500\n  Σύνολο: €2,00\n  Πληρωμένα: €0,00\n", screens[0]);
        Assert.DoesNotContain("Τραπέζι 9", screens[0]);
        // Not a number, by Enter and by the button, then an open table: nothing is added or opened.
        Assert.All(screens[1..4], s => Assert.StartsWith("Τραπέζια ===", s));
        Assert.StartsWith("Τραπέζι ===\nΤραπέζι 5 [2]", screens[4]);
        Assert.Contains("Τραπέζι 5 [2]  ■#008000", screens[5]);
        Assert.StartsWith("Τραπέζι ===\nΤραπέζι 8 [1]", screens[6]);
        // Five rows: table 5 in sessions 1 and 2, tables 7 and 9, and the new table 8.
        Assert.Equal(5, (await db.Table<Trapezi>().ToListAsync()).Count);
    }

    [Fact]
    public async Task TableShowsLinesAndPaysASwipedLine()
    {
        // Totals are 10,50 + 2,50 + 2,00 = 15,00, and the paid part is 3,50 + 2,50 = 6,00.
        int id = await SeedTableAsync(Line(12, 3.5m, 3, paid: 1), Line(13, 2.5m, 1, paid: 1), Line(30, 2m, 1));

        // Entry 4, on the fully paid line, only reports that it is paid. Entry 3 asks how many of
        // Freddo's 2 unpaid pieces to pay, refusing 0 and 3, until 2 opens the payment page.
        var screens = Screens(Phone("4\nOK\n3\n0\nOK\n3\n3\nOK\n3\n2\nback\n5\n",
            () => Shell.Current.GoToAsync($"Trapezi_Page?trapeziId={id}")));

        // Line colors follow state: #FAF49A partly paid, #B8FA9A fully paid, #FAD0E5 unpaid.
        Assert.StartsWith($"Τραπέζι ===\nΤραπέζι 5 [1] - {DateTime.Now:dd/MM/yyyy}\nΣύνολο: €15,00\nΠληρωμένα: €6,00\nΥπόλοιπο: €9,00\n" +
            "[1]  + Παραγγελία\n[2] € Πληρωμή\nΛίστα Παραγγελιών:\n" +
            "• 3 Χ [12] Φρέντο (3,50 €) = 10,50 €  ■#FAF49A\n  Πληρωμένα: 1 | Απλήρωτα: 2\n  [3] ⇠ Πληρωμή...\n" +
            "• 1 Χ [13] Πορτοκαλάδα (2,50 €) = 2,50 €  ■#B8FA9A\n  Πληρωμένα: 1 | Απλήρωτα: 0\n  [4] ⇠ Πληρωμή...\n" +
            "• 1 Χ [30] Πορτοκαλάδα (2,00 €) = 2,00 €  ■#FAD0E5\n  Πληρωμένα: 0 | Απλήρωτα: 1\n  [5] ⇠ Πληρωμή...\n\n", screens[0]);
        Assert.Contains("έχει ήδη πληρωθεί πλήρως.", screens[0]);
        Assert.Contains("> 0\n--- Σφάλμα ---\nΜη έγκυρη ποσότητα.", screens[1]);
        Assert.Contains("> 3\n--- Σφάλμα ---\nΜη έγκυρη ποσότητα.", screens[2]);
        Assert.StartsWith("Πληρωμή Τραπεζιού ===\n  Επιλεγμένα προς πληρωμή  ■#F0F0F0\n  • Φρέντο x2 = €7,00", screens[4]);
        // One piece left: no question.
        Assert.DoesNotContain("Πόσα τεμάχια", screens[5]);
        Assert.Contains("• Πορτοκαλάδα x1 = €2,00", screens[6]);
    }
}
