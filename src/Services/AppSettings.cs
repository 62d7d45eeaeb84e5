/*
 * Keeps the device's registration state in Preferences and registers or logs out the device with
 * the backend. DeviceId is created on first read and stored, so registration and later logout send
 * the same id. Registration posts the id, client id and app version as JSON. A success reply sets
 * the registered flag, broadcasts a status message and records the check time; any other outcome
 * leaves the flag false. Logout clears the stored keys whenever the server answers, but keeps them
 * if the request throws.
 */
using CommunityToolkit.Mvvm.Messaging;
using Beldetro.Models;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace Beldetro.Services;

public static class AppSettings
{
    const string RegisteredKey = "IsDeviceRegistered";
    const string DeviceIdKey = "DeviceId";
    public static int Pelatis_id = 1;

    /// <summary>
    /// The backend's API address; the environment variable BELDETRO_API_URL points it elsewhere.
    /// </summary>
    public static string ApiUrl =>
        Environment.GetEnvironmentVariable("BELDETRO_API_URL") ?? "https://backend.example/api/";

    public static bool IsDeviceRegistered
    {
        get => Preferences.Get(RegisteredKey, false);
        set => Preferences.Set(RegisteredKey, value);
    }

    public static string DeviceId
    {
        get
        {
            // A missing, empty or whitespace-only stored value causes a new id to be generated and
            // saved.
            var id = Preferences.Get(DeviceIdKey, string.Empty);

            if (string.IsNullOrWhiteSpace(id))
            {
                id = GenerateDeviceId();
                Preferences.Set(DeviceIdKey, id);
            }

            return id;
        }
    }

    /// <summary>
    /// The result has the form "{platform}-{model}-{guid}", so each call gives a new unique id.
    /// </summary>
    static string GenerateDeviceId()
    {
        var model = DeviceInfo.Platform.ToString() + "-" + DeviceInfo.Model;
        var uuid = Guid.NewGuid().ToString();
        return $"{model}-{uuid}";
    }


    public static async Task<bool> RegisterDeviceAsync()
    {
        // Reading DeviceId here creates and stores an id if none exists yet.
        var deviceId = DeviceId;


        var jsonRequest = new
        {
            deviceId = deviceId,
            Pelatis_id = AppSettings.Pelatis_id,
            version = AppInfo.VersionString,
            platform = "2025.01.01"
        };

        var content = new StringContent(
            JsonSerializer.Serialize(jsonRequest),
            Encoding.UTF8,
            "application/json"
        );

        try
        {
            var client = new HttpClient();

            var response = await client.PostAsync(
                ApiUrl + "registerDevice.php",
                content
            );

            var json = await response.Content.ReadAsStringAsync();

            var result = JsonSerializer.Deserialize<RegisterResponse>(json);

            // The HTTP status code is not checked; only the parsed success field decides. A "null"
            // body gives a null result and takes the failure branch.
            if (result?.success == true)
            {
                IsDeviceRegistered = true;
                WeakReferenceMessenger.Default.Send(new StatusMessage("Η συσκευή εγγράφηκε επιτυχώς"));

                Preferences.Set(DeviceIdKey, deviceId);

                // Stored as a long tick count in UTC.
                Preferences.Set("LastOnlineCheckTicks", DateTime.UtcNow.Ticks);

                return true;
            }
            else
            {
                // The alert is awaited before the flag is reset, so the call returns only after it
                // is dismissed.
                await Shell.Current.DisplayAlert("Σφάλμα", "Αποτυχία εγγραφής συσκευής.", "OK");
                IsDeviceRegistered = false;
                return false;
            }

        }
        catch
        {
            // Network errors and malformed JSON land here; no alert is shown on this path.
            IsDeviceRegistered = false;
            return false;
        }
    }

    public static async Task<bool> LogoutDeviceAsync()
    {
        // Reads the raw preference instead of DeviceId, so no new id is generated. With no stored
        // id, it returns false without a network call.
        var id = Preferences.Get(DeviceIdKey, string.Empty);

        if (string.IsNullOrEmpty(id))
            return false;

        var content = new StringContent(
            JsonSerializer.Serialize(new { deviceId = id }),
            Encoding.UTF8,
            "application/json"
        );

        try
        {
            var client = new HttpClient();

            var response = await client.PostAsync(
                ApiUrl + "logoutDevice.php",
                content
            );

            var json = await response.Content.ReadAsStringAsync();

            var result = JsonSerializer.Deserialize<RegisterResponse>(json);

            if (result?.success == true)
            {
                ClearRegistration();
                return true;
            }
            else
            {
                // A reply without success still clears local registration; only the return value
                // differs.
                ClearRegistration();
                return false;
            }
        }
        catch
        {
            // Stored keys are kept, so logout can be tried again.
            return false;
        }
    }
    /// <summary>
    /// After this, the next DeviceId read generates a fresh id.
    /// </summary>
    public static void ClearRegistration()
    {
        Preferences.Remove(RegisteredKey);
        Preferences.Remove(DeviceIdKey);
        Preferences.Remove(DeviceIdKey);
        Preferences.Remove("CatalogVersion");
        Preferences.Remove("AppVersion");
        Preferences.Remove("MessageOfTheDay");
        Preferences.Remove("LastOnlineCheck");
    }
}
