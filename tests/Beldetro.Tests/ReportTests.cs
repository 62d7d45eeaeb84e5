/*
 * Checks the day statistics, where tables are grouped by the 06:00 business day of their
 * CreatedDate. It runs both through DaysPage on the device and through DaysViewModel and
 * DayViewModel on a connection of their own. Each day shows its tables' total split into paid and
 * unpaid. Deleting a day removes its tables together with their order lines and payments.
 */
using Beldetro.Models;
using Beldetro.Pages;
using Beldetro.ViewModels;
using SQLite;

namespace Beldetro.Tests;

public class ReportTests : TestApp
{
    [Fact]
    public async Task DayReportOpensADayAndItsTablesAndDeletesIt()
    {
        // Today's table 5 is worth 3 × 3,50 = 10,50, with 1 piece paid.
        int id = await SeedTableAsync(Line(12, 3.5m, 3, paid: 1));
        var db = await OpenDatabaseAsync();
        var now = DateTime.Now;
        await db.InsertAsync(new PaymentRecord { TrapeziId = id, Amount = 3.5m, Timestamp = now });
        var (start, _) = App.GetBusinessDayRange(now);
        // Opened an hour into the business day two days back, so it forms a day of its own.
        var earlier = await AddTableAsync(db, "2", start.AddDays(-2).AddHours(1), Line(30, 2m, 2, paid: 2));
        await db.InsertAsync(new PaymentRecord { TrapeziId = earlier.Id, Amount = 4m, Timestamp = earlier.CreatedDate.AddHours(1) });

        var screens = Screens(Phone("1\n1\nback\n2\nΌχι\n2\nΝαι\nOK\n",
            () => Shell.Current.Navigation.PushAsync(new DaysPage())));

        // Days appear newest first, each as total, then paid plus unpaid: 10,50 = 3,50 + 7,00.
        Assert.Equal($"Στατιστικά Ημερών ===\n• [1] ☝ {start:dd/MM/yyyy} : 10,50 € (3,50 € + 7,00 €)  ■#F0F0F0\n" +
            $"• [2] ☝ {start.AddDays(-2):dd/MM/yyyy} : 4,00 € (4,00 € + 0,00 €)  ■#F0F0F0\n\n", screens[0]);
        // The header's remainder is receipts minus total, 3,50 − 10,50 = -7,00, while the table
        // line shows what is still owed, 7,00.
        Assert.Equal($"Ανάλυση Ημέρας ===\n{start:dd/MM/yyyy}\n Εισπράξεις:3,50€ από 10,50€, Υπόλοιπο: -7,00€\n" +
            $"Πληρωμές\n  3,50€ στις {now:HH:mm} από Τραπέζι 5 [1]  ■#90EE90\nΤραπέζια\n" +
            "• [1] ☝ Τραπέζι 5 [1] - Σύνολο: 10,50€, Πληρωμένα: 3,50€, Υπόλοιπο: 7,00€  ■#FAF49A\n[2] 🗑️ Διαγραφή Ημέρας\n\n", screens[1]);
        // Read-only: no order or pay buttons.
        Assert.StartsWith("Τραπέζι ===\nΤραπέζι 5 [1]", screens[2]);
        Assert.DoesNotContain("Παραγγελία\n", screens[2]);
        Assert.DoesNotContain("€ Πληρωμή", screens[2]);
        Assert.StartsWith("Ανάλυση Ημέρας ===", screens[4]);
        Assert.Contains("--- Ολοκληρώθηκε ---\nΗ ημέρα διαγράφηκε επιτυχώς.", screens[4]);
        Assert.Equal($"Στατιστικά Ημερών ===\n• [1] ☝ {start.AddDays(-2):dd/MM/yyyy} : 4,00 € (4,00 € + 0,00 €)  ■#F0F0F0\n\n", screens[5]);

        // Only the older day's table, its lines and its payment remain.
        Assert.Equal([earlier.Id], (await db.Table<Trapezi>().ToListAsync()).Select(t => t.Id));
        Assert.Equal([earlier.Id], (await db.Table<OrderItem>().ToListAsync()).Select(o => o.TrapeziId));
        Assert.Equal([earlier.Id], (await db.Table<PaymentRecord>().ToListAsync()).Select(p => p.TrapeziId));
    }

    [Fact]
    public async Task DaysGroupTablesByBusinessDayAndCountTheirPayments()
    {
        var db = await OpenDatabaseAsync();
        // The 20:00 table and the 02:00 table the next morning share the 12th's business day; the
        // 09:00 table falls on the 13th.
        var evening = await AddTableAsync(db, "1", new DateTime(2026, 3, 12, 20, 0, 0), Line(12, 3.5m, 2, paid: 1));
        var night = await AddTableAsync(db, "2", new DateTime(2026, 3, 13, 2, 0, 0), Line(30, 2m, 3, paid: 1));
        await AddTableAsync(db, "3", new DateTime(2026, 3, 13, 9, 0, 0), Line(30, 2m, 1));
        await db.InsertAsync(new PaymentRecord { TrapeziId = evening.Id, Amount = 3.5m, Timestamp = new DateTime(2026, 3, 13, 5, 0, 0) });
        await db.InsertAsync(new PaymentRecord { TrapeziId = night.Id, Amount = 2m, Timestamp = new DateTime(2026, 3, 13, 7, 0, 0) });

        var vm = new DaysViewModel(db);
        await vm.LoadDaysAsync();

        // The 12th has tables worth 7,00 and 6,00, paid 3,50 + 2,00 = 5,50, leaving 13,00 − 5,50 =
        // 7,50 unpaid. The 13th shows nothing paid, even though a payment is timed 07:00 that day,
        // because its table belongs to the 12th.
        Assert.Equal([(new DateTime(2026, 3, 13), 0m, 2m), (new DateTime(2026, 3, 12), 5.5m, 7.5m)],
            vm.Days.Select(d => (d.Date, d.TotalPaid, d.TotalUnpaid)));
    }

    [Fact]
    public async Task DaySumsEachTableOfTheBusinessDay()
    {
        var db = await OpenDatabaseAsync();
        var ten = await AddTableAsync(db, "10", new DateTime(2026, 3, 12, 20, 0, 0), Line(12, 3.5m, 3, paid: 2), Line(30, 2m, 1));
        var two = await AddTableAsync(db, "2", new DateTime(2026, 3, 13, 2, 0, 0), Line(30, 2m, 2, paid: 2));
        // Opened exactly at 06:00 on the 13th, so it is left out of the 12th.
        await AddTableAsync(db, "4", new DateTime(2026, 3, 13, 6, 0, 0), Line(30, 2m, 5));
        await db.InsertAsync(new PaymentRecord { TrapeziId = two.Id, Amount = 4m, Timestamp = new DateTime(2026, 3, 13, 3, 0, 0) });
        await db.InsertAsync(new PaymentRecord { TrapeziId = ten.Id, Amount = 7m, Timestamp = new DateTime(2026, 3, 12, 21, 0, 0) });

        var vm = new DayViewModel(db, new DateTime(2026, 3, 12));
        await vm.LoadDataAsync();

        // Table 10 is worth 3 × 3,50 + 2,00 = 12,50 with 7,00 paid, leaving 5,50.
        Assert.Equal([("2", 4m, 4m, 0m), ("10", 12.5m, 7m, 5.5m)], vm.Trapezia.Select(t => (t.Name, t.Total, t.Paid, t.Remaining)));
        // 11,00 received of 16,50, so the remainder is 11,00 − 16,50 = -5,50.
        Assert.Equal(" Εισπράξεις:11.00€ από 16.50€, Υπόλοιπο: -5.50€", vm.SubHeaderText);
        // Payments come in time order, 21:00 on the 12th before 03:00 on the 13th, even though
        // they were inserted the other way round.
        Assert.Equal([7m, 4m], vm.Payments.Select(p => p.Amount));
    }
}
