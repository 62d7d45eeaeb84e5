using System.Diagnostics;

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
        var start = new ProcessStartInfo("dotnet", [typeof(Device.Phone).Assembly.Location])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["XDG_DATA_HOME"] = Path.GetDirectoryName(App.dbPath) },
        };
        using var device = Process.Start(start)!;
        device.StandardInput.Write("5\n6\nOK\n");
        device.StandardInput.Close();
        var screen = device.StandardOutput.ReadToEnd();

        Assert.True(device.WaitForExit(60_000));
        Assert.Contains("[5] 🚪 Έξοδος", screen);
        Assert.DoesNotContain("Βοήθεια ---", screen);
        Assert.NotEqual(0, device.ExitCode);
    }
}
