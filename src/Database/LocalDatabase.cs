using Beldetro.Models;
using SQLite;
using MenuItem = Beldetro.Models.MenuItem;

namespace Beldetro.Database;

/// <summary>
/// The app's tables and the local copy of the catalog. Connections on the same path share
/// sqlite-net's pooled connection, so a new instance per call is cheap.
/// </summary>
public class LocalDatabase
{
    private readonly SQLiteAsyncConnection db;

    public LocalDatabase(string dbPath)
    {
        db = new SQLiteAsyncConnection(dbPath);
    }

    // Not async, so App can wait on it before the first page reads the tables.
    public Task InitializeAsync() =>
        db.CreateTablesAsync(CreateFlags.None, typeof(Trapezi), typeof(OrderItem), typeof(PaymentRecord),
            typeof(AnoteriKatigoria), typeof(Katigoria), typeof(MenuItem));

    /// <summary>
    /// Replaces the whole catalog in one transaction, so a failed save keeps the previous one.
    /// </summary>
    public Task SaveCatalogAsync(CatalogResponse catalog) =>
        db.RunInTransactionAsync(conn =>
        {
            conn.DeleteAll<AnoteriKatigoria>();
            conn.DeleteAll<Katigoria>();
            conn.DeleteAll<MenuItem>();
            conn.InsertAll(catalog.anoteres);
            conn.InsertAll(catalog.katigories);
            conn.InsertAll(catalog.menuitems);
        });

    public Task<List<AnoteriKatigoria>> GetAnoteresAsync() =>
        db.Table<AnoteriKatigoria>().OrderBy(a => a.id).ToListAsync();

    public Task<List<Katigoria>> GetKatigoriesByAnoteriAsync(int anoteriId) =>
        db.Table<Katigoria>().Where(k => k.anoteri_id == anoteriId).OrderBy(k => k.id).ToListAsync();

    public Task<List<MenuItem>> GetMenuItemsByKatigoriaAsync(int katigoriaId) =>
        db.Table<MenuItem>().Where(m => m.katigoria_id == katigoriaId).OrderBy(m => m.kod).ToListAsync();

    public async Task<List<Trapezi>> GetTrapeziaAsync()
    {
        var trapezia = await db.Table<Trapezi>().ToListAsync();
        var orders = await db.Table<OrderItem>().ToListAsync();

        foreach (var t in trapezia)
            t.Orders = orders.Where(o => o.TrapeziId == t.Id).ToList();

        return trapezia;
    }

    public async Task<Trapezi> GetTrapeziByIdAsync(int id) =>
        await db.FindAsync<Trapezi>(id);

    /// <summary>
    /// Opens a table of this name in the current business day: session 1 when there is none,
    /// the next session when the newest one is paid off. While the newest still has something to
    /// pay, or has no lines yet, nothing is inserted and null is returned.
    /// </summary>
    public async Task<Trapezi> InsertTrapeziSmartAsync(string name)
    {
        var (businessStart, businessEnd) = App.GetBusinessDayRange(DateTime.Now);

        var latest = await db.Table<Trapezi>()
            .Where(t => t.Name == name && t.CreatedDate >= businessStart && t.CreatedDate < businessEnd)
            .OrderByDescending(t => t.SessionNumber)
            .FirstOrDefaultAsync();

        int session = 1;
        if (latest != null)
        {
            var orders = await db.Table<OrderItem>().Where(o => o.TrapeziId == latest.Id).ToListAsync();
            bool paidOff = orders.Count > 0 && orders.All(o => o.Remaining <= 0);
            if (!paidOff)
                return null;

            session = latest.SessionNumber + 1;
        }

        var trapezi = new Trapezi { Name = name, SessionNumber = session, CreatedDate = DateTime.Now };
        await db.InsertAsync(trapezi);
        return trapezi;
    }
}
