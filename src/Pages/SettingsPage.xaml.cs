/*
 * Code-behind for a settings screen whose button handlers drive device registration, logout, a
 * catalog download into the local database, a database viewer and full data deletion. Most work is
 * delegated to the static AppSettings and App members and to the CatalogService and LocalDatabase
 * classes. The update handler requires internet access and a registered device before it fetches
 * anything. The delete handler closes the shared database connection before removing its file,
 * then ends the process.
 */
using Android.OS;
using Beldetro.Database;
using Beldetro.Models;
using Beldetro.Services;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace Beldetro.Pages;

public partial class SettingsPage : ContentPage
{
    public SettingsPage()
    {
        InitializeComponent();
    }




    private async void OnAboutButtonClicked(object sender, EventArgs e)
    {
        await DisplayAlert("Σχετικά με την εφαρμογή", "Beldetro App\nΈκδοση 1.0\n© 2025 LanroLix", "OK");
    }
    /// <summary>
    /// Each call builds a new identifier from platform, model and a fresh GUID, overwriting any
    /// value already stored under the preference key "DeviceId".
    /// </summary>
    string GetDeviceId()
    {
        string deviceId = $"{DeviceInfo.Platform}-{DeviceInfo.Model}-{Guid.NewGuid()}";
        Preferences.Set("DeviceId", deviceId);
        return deviceId;
    }

    /// <summary>
    /// Posts the device id, app version and today's local date (formatted yyyy.MM.dd) as JSON. It
    /// returns the exists field of the deserialized CheckDeviceResponse.
    /// </summary>
    async Task<bool> DeviceExistsAsync(string deviceId)
    {
        var client = new HttpClient();
        var payload = new
        {
            DeviceId = deviceId,
            AppVersion = AppInfo.Version,
            SecKey = DateTime.Now.ToString("yyyy.MM.dd")
        };

        var content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
        var response = await client.PostAsync("https://lanrolix.example/projects/beldetro/api/checkDeviceExists.php", content);
        var json = await response.Content.ReadAsStringAsync();
        var result = JsonSerializer.Deserialize<CheckDeviceResponse>(json);
        return result.exists;
    }
    private async void OnRegisterDeviceClicked(object sender, EventArgs e)
    {
        await AppSettings.RegisterDeviceAsync();
    }
    private async void OnUpdateClicked(object sender, EventArgs e)
    {
        try
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Σφάλμα", "Δεν υπάρχει σύνδεση στο Internet.", "OK");
                return;
            }

            // The busy state is set before the registration check, so that check's early return
            // still passes through finally, which restores the indicator and button.
            loadingIndicator.IsVisible = true;
            loadingIndicator.IsRunning = true;
            updateButton.IsEnabled = false;


            if (!AppSettings.IsDeviceRegistered)
            {
                await DisplayAlert("Προσοχή", "Η συσκευή δεν είναι εγγεγραμμένη. Παρακαλώ εγγραφείτε πρώτα.", "OK");
                return;
            }

            var service = new CatalogService();

            var catalog = await service.GetCatalogAsync();
            
            if (catalog == null)
            {
                await Application.Current.MainPage.DisplayAlert("Σφάλμα", "Δεν βρέθηκαν δεδομένα καταλόγου.", "OK");
                return;
            }

            // The database is awaited through InitializeAsync before the catalog is saved into it.
            var localDb = new LocalDatabase(App.dbPath);
            await localDb.InitializeAsync();

            await localDb.SaveCatalogAsync(catalog);
        }
        catch (Exception ex)
        {


            // Any failure in the fetch, initialization or save lands here, and its exception
            // message is shown to the user.
            await Application.Current.MainPage.DisplayAlert("Σφάλμα", $"Απέτυχε η ενημέρωση: {ex.Message}", "OK");
        }
        finally
        {
            loadingIndicator.IsRunning = false;
            loadingIndicator.IsVisible = false;
            updateButton.IsEnabled = true;
        }

    }
    private async void OnDBClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new readDB_Page());
    }
    private async void OnLogoutClicked(object sender, EventArgs e)
    {
        bool confirm = await DisplayAlert("Αποσύνδεση", "Θέλεις να αποσυνδέσεις τη συσκευή;", "Ναι", "Όχι");
        if (!confirm) return;

        // LogoutDeviceAsync reports success as a bool, which selects which of the two messages is
        // shown.
        bool success = await AppSettings.LogoutDeviceAsync();
        string message = success ? "Η συσκευή αποσυνδέθηκε επιτυχώς." : "Αποτυχία αποσύνδεσης.";
        await DisplayAlert("Αποσύνδεση", message, "OK");
    }
    public async void OnDeleteDatabase(object sender, EventArgs e)
    {
        bool confirm = await DisplayAlert("⚠️ Επιβεβαίωση", "Είσαι σίγουρος ότι θέλεις να διαγράψεις ΟΛΑ τα δεδομένα της εφαρμογής;", "Ναι, διαγραφή", "Άκυρο");
        if (!confirm)
            return;

        try
        {
            // Κλείσε την υπάρχουσα σύνδεση
            await App.Database.CloseAsync();

            // Διαγραφή του αρχείου
            if (File.Exists(App.dbPath))
            {
                File.Delete(App.dbPath);
            }

            await DisplayAlert("✅ Επιτυχία", "Η βάση διαγράφηκε!", "OK");

            // Ends the current Android process after the alert is dismissed, so the app does not
            // keep running once its database file is gone.
            Process.KillProcess(Process.MyPid());
        }
        catch (Exception ex)
        {
            await DisplayAlert("❌ Σφάλμα", $"Δεν ήταν δυνατή η διαγραφή: {ex.Message}", "OK");
        }
    }
}
