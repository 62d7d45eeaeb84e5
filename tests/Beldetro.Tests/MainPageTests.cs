/*
 * Checks the main page's menu and where each entry leads while the device is unregistered. Entries
 * that end the process run through PhoneProcess as a child process. That lets the test read the
 * exit code and then inspect the files left behind.
 */
namespace Beldetro.Tests;

public class MainPageTests : TestApp
{
    [Fact]
    public void StartShowsTheMainPageUnregistered()
    {
        var screen = Phone("");

        Assert.StartsWith("=== Αρχική ===\nBeldetro\n", screen);
        Assert.Contains("[1] 📋 Δες το Κατάστημα\n[2] 💰 Τιμοκατάλογος\n[3] 📊 Αναφορά Ημέρας\n[4] ⚙️ Ρυθμίσεις\n[5] 🚪 Έξοδος\n[6] ❓ Βοήθεια\n", screen);
        Assert.Contains("⚠️ Η συσκευή ΔΕΝ είναι εγγεγραμμένη", screen);
    }

    [Fact]
    public void HelpShowsTheInstructions()
    {
        var screen = Phone("6\nOK\n");

        Assert.Contains("--- Βοήθεια ---\n📘 Οδηγίες Χρήσης Beldetro", screen);
    }

    [Fact]
    public void TheStoreStaysClosedToAnUnregisteredDevice()
    {
        var screen = Phone("1\nOK\n");

        Assert.Contains("--- Προσοχή ---\nΗ συσκευή δεν είναι εγγεγραμμένη.\n", screen);
        Assert.DoesNotContain("=== Τραπέζια ===", screen);
    }

    [Fact]
    public void SettingsOpenAndBackReturns()
    {
        var screen = Phone("4\nback\n");

        var titles = screen.Split('\n').Where(l => l.StartsWith("===")).ToList();
        Assert.Equal(["=== Αρχική ===", "=== SettingsPage ===", "=== Αρχική ==="], titles);
    }

    [Fact]
    public void ExitEndsTheProcess()
    {
        // Entry 5 ends the process before the following help input is read, so no help alert
        // appears.
        var (screen, exitCode) = PhoneProcess("5\n6\nOK\n");

        Assert.Contains("[5] 🚪 Έξοδος", screen);
        Assert.DoesNotContain("Βοήθεια ---", screen);
        Assert.NotEqual(0, exitCode);
    }

    [Fact]
    public async Task DeleteAllRemovesTheDatabaseAndEndsTheProcess()
    {
        await SeedTableAsync(Line(12, 3.5m, 1));
        // Releases this process's pooled connections to the seeded file before the child process
        // deletes it.
        SQLite.SQLiteAsyncConnection.ResetPool();

        var (screen, exitCode) = PhoneProcess("4\n4\nΝαι, διαγραφή\nOK\n");

        Assert.Contains("--- ✅ Επιτυχία ---\nΗ βάση διαγράφηκε!", screen);
        Assert.NotEqual(0, exitCode);
        Assert.False(File.Exists(App.dbPath));
        // A fresh in-process run recreates the database. Screens 0, 1 and 2 are the main page,
        // settings and the database check, and the check lists three empty sections.
        var next = Screens(Phone("4\n5\n"));
        Assert.EndsWith("Έλεγχος Βάσης ===\nΤραπέζια\nΠαραγγελίες\nΠληρωμές\n\n", next[2]);
    }
}
