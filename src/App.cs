using Beldetro.Database;
using SQLite;

namespace Beldetro;

public class App : Application
{
    public static string dbPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
        "beldetro.db3");

    // Η μία σύνδεση της εφαρμογής, ανοίγει με την εκκίνηση
    public static SQLiteAsyncConnection Database { get; private set; }

    public App()
    {
        Database = new SQLiteAsyncConnection(dbPath);
        // Waited on here, so every table exists before the first page reads it.
        new LocalDatabase(dbPath).InitializeAsync().Wait();
    }

    /// <summary>
    /// The business day from 06:00 to 06:00 that holds the time: 02:00 on 13/03 falls in
    /// 12/03 06:00 up to but not including 13/03 06:00.
    /// </summary>
    public static (DateTime start, DateTime end) GetBusinessDayRange(DateTime time)
    {
        var start = time.Date.AddHours(6);
        if (time < start)
            start = start.AddDays(-1);
        return (start, start.AddDays(1));
    }

    protected override Window CreateWindow(IActivationState activationState) => new Window(new AppShell());
}
