using Beldetro.Database;
using Beldetro.Pages;
using Beldetro.Services;

namespace Beldetro.Tests;

public class BackendTests : TestApp
{
    [Fact]
    public void RegistrationIsRefused()
    {
        using var backend = new TestBackend();

        // Settings, then its second entry, sends the registration; the refusal alert follows, OK
        // closes it and back returns to the main page.
        var screen = Phone("4\n2\nOK\nback\n");

        var request = Assert.Single(backend.Requests);
        Assert.StartsWith("POST /registerDevice.php {\"deviceId\":\"", request);
        Assert.Contains("\"Pelatis_id\":1,\"version\":\"", request);
        Assert.Contains("--- Σφάλμα ---\nΑποτυχία εγγραφής συσκευής.\n", screen);
        Assert.EndsWith("⚠️ Η συσκευή ΔΕΝ είναι εγγεγραμμένη\n\n", screen);
    }

    [Fact]
    public void LogoutClearsTheLocalRegistration()
    {
        using var backend = new TestBackend();

        // A registration attempt makes the device id; logging out twice sends it once.
        var screen = Phone("4\n2\nOK\n3\nΝαι\nOK\n3\nΝαι\nOK\n");

        var requests = backend.Requests;
        Assert.Equal(2, requests.Length);
        // Splitting on quotes turns `POST /registerDevice.php {"deviceId":"X",...` into 'POST
        // /registerDevice.php {', 'deviceId', ':' and X, so index 3 is the id.
        var deviceId = requests[0].Split('"')[3];
        Assert.Equal($"POST /logoutDevice.php {{\"deviceId\":\"{deviceId}\"}}", requests[1]);
        // Counts occurrences: n alerts split the screen into n + 1 parts, so each of the two
        // logouts must show the failure alert.
        Assert.Equal(2, screen.Split("--- Αποσύνδεση ---\nΑποτυχία αποσύνδεσης.\n").Length - 1);
        // After logout, the preferences file kept beside the database no longer holds the device
        // id.
        Assert.DoesNotContain("DeviceId", File.ReadAllText(Path.Combine(Path.GetDirectoryName(App.dbPath)!, "preferences.json")));
    }

    [Fact]
    public async Task CatalogUpdateIsStoredBehindTheRegistrationCheck()
    {
        using var backend = new TestBackend();

        // The button stops at the check; the test then calls what the button calls after it.
        var screen = Phone("4\n1\nOK\n", async () =>
        {
            var catalog = await new CatalogService().GetCatalogAsync();
            var localDb = new LocalDatabase(App.dbPath);
            await localDb.InitializeAsync();
            await localDb.SaveCatalogAsync(catalog!);
        });

        Assert.Contains("--- Προσοχή ---\nΗ συσκευή δεν είναι εγγεγραμμένη. Παρακαλώ εγγραφείτε πρώτα.\n", screen);
        // The only request is the test's own catalog fetch; the update button sent none.
        Assert.Equal(["GET /getCatalog.php"], backend.Requests);
        var items = await new LocalDatabase(App.dbPath).GetMenuItemsByKatigoriaAsync(10);
        // Menu items read back as 'kod - name' for category 10.
        Assert.Equal(["12 - Φρέντο", "13 - Ελληνικός", "14 - Καπουτσίνο"], items.Select(m => m.KodOnoma));
    }

    [Fact]
    public async Task PriceListFollowsTheSelections()
    {
        await OpenDatabaseAsync();
        await new LocalDatabase(App.dbPath).SaveCatalogAsync(Catalog);

        var screen = Phone("4\n2\n", () => Shell.Current.Navigation.PushAsync(new TimokatalogosPage()));

        var screens = screen.Split("=== Τιμοκατάλογος ===\n");
        // Entries are numbered across both lists: the two top groups take 1 and 2, and the
        // selected group's categories take 3 and 4. On opening, the first group and its first
        // category are ticked.
        Assert.Equal("• [1] ✓ Ποτά  ■#512BD4\n• [2] Φαγητά  ■#512BD4\n• [3] ✓ Καφέδες  ■#D0E8FF\n• [4] Αναψυκτικά  ■#D0E8FF\n" +
            "• 12 - Φρέντο €3.50  ■#F0F0F0\n\n", screens[1]);
        Assert.Contains("• [4] ✓ Αναψυκτικά  ■#D0E8FF\n• 30 - Πορτοκαλάδα €2.00", screens[2]);
        // Choosing group 2 ticks its first category by itself and lists that category's item.
        Assert.Contains("• [2] ✓ Φαγητά  ■#512BD4\n• [3] ✓ Τοστ  ■#D0E8FF\n• 40 - Τοστ Γαλοπούλα €2.50", screens[3]);
    }
}
