using System.Diagnostics;
using Beldetro.Database;
using Beldetro.Device;
using Beldetro.Models;
using SQLite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Beldetro.Tests;

/// <summary>
/// Each test gets its own data folder: the database, and the device's preferences beside it.
/// </summary>
public abstract class TestApp
{
    protected TestApp()
    {
        App.dbPath = Path.Combine(Directory.CreateTempSubdirectory("beldetro-").FullName, "beldetro.db3");
    }

    protected static async Task<SQLiteAsyncConnection> OpenDatabaseAsync()
    {
        await new LocalDatabase(App.dbPath).InitializeAsync();
        return new SQLiteAsyncConnection(App.dbPath);
    }

    /// <summary>A table of today, number 5, with these lines, and the test catalog stored.</summary>
    protected static async Task<int> SeedTableAsync(params OrderItem[] lines)
    {
        var db = await OpenDatabaseAsync();
        await new LocalDatabase(App.dbPath).SaveCatalogAsync(Catalog);
        return (await AddTableAsync(db, "5", DateTime.Now, lines)).Id;
    }

    protected static async Task<Trapezi> AddTableAsync(SQLiteAsyncConnection db, string name, DateTime created, params OrderItem[] lines)
    {
        var trapezi = new Trapezi { Name = name, SessionNumber = 1, CreatedDate = created };
        await db.InsertAsync(trapezi);
        foreach (var line in lines)
        {
            line.TrapeziId = trapezi.Id;
            await db.InsertAsync(line);
        }
        return trapezi;
    }

    protected static OrderItem Line(int kod, decimal price, int quantity, int paid = 0) =>
        new() { Kod = kod, Onoma = kod == 12 ? "Φρέντο" : "Πορτοκαλάδα", Price = price, Quantity = quantity, PaidQuantity = paid };

    /// <summary>What the device showed, one entry a screen, each from its title on.</summary>
    protected static string[] Screens(string shown) => shown.Split("=== ")[1..];

    /// <summary>Runs the device on these lines; first, if given, is the test's own call once the app has started.</summary>
    protected static string Phone(string script, Func<Task>? first = null)
    {
        var screen = new StringWriter();
        new Phone(new StringReader(script), screen).Run(first);
        return screen.ToString();
    }

    /// <summary>Runs the device as a process of its own, on this test's data, for what ends the process.</summary>
    protected static (string Screen, int ExitCode) PhoneProcess(string script)
    {
        var start = new ProcessStartInfo("dotnet", [typeof(Phone).Assembly.Location])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["XDG_DATA_HOME"] = Path.GetDirectoryName(App.dbPath) },
        };
        using var device = Process.Start(start)!;
        device.StandardInput.Write(script);
        device.StandardInput.Close();
        var screen = device.StandardOutput.ReadToEnd();
        Assert.True(device.WaitForExit(60_000));
        return (screen, device.ExitCode);
    }

    protected static readonly CatalogResponse Catalog = new()
    {
        anoteres = [new() { id = 1, onoma = "Ποτά" }, new() { id = 2, onoma = "Φαγητά" }],
        katigories = [new() { id = 10, anoteri_id = 1, onoma = "Καφέδες" }, new() { id = 11, anoteri_id = 1, onoma = "Αναψυκτικά" },
            new() { id = 20, anoteri_id = 2, onoma = "Τοστ" }],
        menuitems = [new() { id = 100, katigoria_id = 10, kod = 12, onoma = "Φρέντο", timi = "3.50" },
            new() { id = 101, katigoria_id = 11, kod = 30, onoma = "Πορτοκαλάδα", timi = "2.00" },
            new() { id = 102, katigoria_id = 20, kod = 40, onoma = "Τοστ Γαλοπούλα", timi = "2.50" }],
    };
}
