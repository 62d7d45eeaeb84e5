/*
 * Exercises the database layer directly on each test's fresh file. It covers the 06:00-to-06:00
 * business day, how reopening a table name chooses between a new session and refusal, and how
 * saving a catalog replaces the stored one.
 */
using Beldetro.Database;
using Beldetro.Models;

namespace Beldetro.Tests;

public class LocalDatabaseTests : TestApp
{
    [Fact]
    public void BusinessDayRunsFrom0600To0600()
    {
        // 02:00 on the 13th comes before that day's 06:00 start, so it belongs to the day that
        // began at 06:00 on the 12th.
        var night = App.GetBusinessDayRange(new DateTime(2026, 3, 13, 2, 0, 0));
        Assert.Equal((new DateTime(2026, 3, 12, 6, 0, 0), new DateTime(2026, 3, 13, 6, 0, 0)), night);

        // The start is inclusive: exactly 06:00 already opens the new day.
        var morning = App.GetBusinessDayRange(new DateTime(2026, 3, 13, 6, 0, 0));
        Assert.Equal((new DateTime(2026, 3, 13, 6, 0, 0), new DateTime(2026, 3, 14, 6, 0, 0)), morning);
    }

    [Fact]
    public async Task InsertTrapeziSmartOpensSessionsOnlyWhenPaidOff()
    {
        var db = await OpenDatabaseAsync();
        var local = new LocalDatabase(App.dbPath);

        // A name with no table yet gets session 1.
        var first = await local.InsertTrapeziSmartAsync("5");
        Assert.Equal(1, first.SessionNumber);

        // No lines yet, then a line still to pay: the table is still open.
        Assert.Null(await local.InsertTrapeziSmartAsync("5"));
        var line = new OrderItem { TrapeziId = first.Id, Kod = 12, Onoma = "Φρέντο", Price = 3.5m, Quantity = 2, PaidQuantity = 1 };
        await db.InsertAsync(line);
        Assert.Null(await local.InsertTrapeziSmartAsync("5"));

        line.PaidQuantity = 2;
        await db.UpdateAsync(line);
        // Once PaidQuantity equals Quantity on every line, the same name gets a new row with
        // session number 2, and the first row stays.
        var second = await local.InsertTrapeziSmartAsync("5");
        Assert.Equal(2, second.SessionNumber);
        Assert.Equal(second.Id, (await local.GetTrapeziByIdAsync(second.Id)).Id);
        Assert.Equal(2, (await local.GetTrapeziaAsync()).Count);
    }

    [Fact]
    public async Task SaveCatalogReplacesTheCatalog()
    {
        await OpenDatabaseAsync();
        var local = new LocalDatabase(App.dbPath);
        // Stores an old catalog with a top group of id 9, which the second save must remove.
        await local.SaveCatalogAsync(new CatalogResponse { anoteres = [new() { id = 9, onoma = "Παλιά" }] });

        await local.SaveCatalogAsync(Catalog);

        Assert.Equal(["Ποτά", "Φαγητά"], (await local.GetAnoteresAsync()).Select(a => a.onoma));
        Assert.Equal(["Καφέδες", "Αναψυκτικά"], (await local.GetKatigoriesByAnoteriAsync(1)).Select(k => k.onoma));
        Assert.Equal(["12 - Φρέντο"], (await local.GetMenuItemsByKatigoriaAsync(10)).Select(m => m.KodOnoma));
    }
}
