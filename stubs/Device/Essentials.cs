// Stand-ins for the phone's own answers to MAUI Essentials, which throws for these on plain net10.0.

using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Beldetro.Device;

static class Essentials
{
    /// <summary>Hands the device's own implementations to Essentials, as a platform does.</summary>
    public static void Install(string preferencesFile)
    {
        Set(typeof(Preferences), "SetDefault", new FilePreferences(preferencesFile));
        Set(typeof(DeviceInfo), "SetCurrent", new MachineInfo());
        Set(typeof(AppInfo), "SetCurrent", new AssemblyAppInfo(typeof(App).Assembly));
        Set(typeof(Connectivity), "SetCurrent", new InterfaceConnectivity());
    }

    static void Set(Type essential, string method, object implementation) =>
        essential.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [implementation]);
}

/// <summary>Preferences kept in a JSON file, so they outlive a restart as on the phone.</summary>
sealed class FilePreferences(string file) : IPreferences
{
    readonly Dictionary<string, string> values = File.Exists(file)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? []
        : [];

    static string Key(string key, string? sharedName) => sharedName is null ? key : $"{sharedName}/{key}";

    public bool ContainsKey(string key, string? sharedName = null) => values.ContainsKey(Key(key, sharedName));

    public void Remove(string key, string? sharedName = null)
    {
        values.Remove(Key(key, sharedName));
        Save();
    }

    public void Clear(string? sharedName = null)
    {
        foreach (var key in values.Keys.Where(k => sharedName is null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
            values.Remove(key);
        Save();
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        values[Key(key, sharedName)] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        Save();
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        values.TryGetValue(Key(key, sharedName), out var value)
            ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
            : defaultValue;

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, JsonSerializer.Serialize(values));
    }
}

/// <summary>This machine as the device.</summary>
sealed class MachineInfo : IDeviceInfo
{
    public string Model => Environment.MachineName;
    public string Manufacturer => "";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.VersionString;
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => DevicePlatform.Create(Environment.OSVersion.Platform.ToString());
    /// <summary>
    /// These two values are fixed at Phone and Virtual, whatever this machine is.
    /// </summary>
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>The app's name and version, from its assembly.</summary>
sealed class AssemblyAppInfo(Assembly app) : IAppInfo
{
    public string PackageName => app.GetName().Name!;
    public string Name => app.GetName().Name!;
    public string VersionString => Version.ToString();
    public Version Version => app.GetName().Version!;
    public string BuildString => Version.Build.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// Does nothing here, whereas MAUI opens the app's settings screen.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// Always Light here; MAUI reports the system's current theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

/// <summary>Internet while a network interface of this machine is up.</summary>
sealed class InterfaceConnectivity : IConnectivity
{
    static NetworkInterface[] Up => NetworkInterface.GetAllNetworkInterfaces()
        .Where(n => n.OperationalStatus == OperationalStatus.Up).ToArray();

    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        Up.Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi : ConnectionProfile.Ethernet).Distinct();

    public NetworkAccess NetworkAccess => Up.Length > 0 ? NetworkAccess.Internet : NetworkAccess.None;

    /// <summary>
    /// Handlers are dropped, so this event is never raised, unlike MAUI, which raises it when
    /// connectivity changes.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}
