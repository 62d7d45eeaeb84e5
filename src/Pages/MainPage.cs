/*
 * The landing page shows whether the device is registered and opens the table, price list,
 * statistics and settings pages; the first three open only when AppSettings.IsDeviceRegistered is
 * true. Each time the page appears, it runs the expiry check, refreshes the status label, prints
 * the OrderItem table's columns to the console and subscribes to StatusMessage so other code can
 * change the label. It unsubscribes when the page disappears.
 */
using CommunityToolkit.Mvvm.Messaging;
using Beldetro.Pages;
using Beldetro.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SQLite;
using System;

namespace Beldetro.Pages;
public class TableInfo
{
    public int cid { get; set; }
    public string name { get; set; }
    public string type { get; set; }
    public int notnull { get; set; }
    public string dflt_value { get; set; }
    public int pk { get; set; }
}
public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();

    }

    /// <summary>
    /// Runs as async void, so OnAppearing goes on without waiting for the column list to print.
    /// </summary>
    private async void CheckPragma()
    {
        var connection = new SQLiteAsyncConnection(App.dbPath);
        var result = await connection.QueryAsync<TableInfo>("PRAGMA table_info(OrderItem)");
        foreach (var column in result)
        {
            Console.WriteLine($"Column: {column.name} ({column.type})");
        }
    }

    private void CheckDate()
    {
        var deadline = new DateTime(2027, 10, 1);

        // Compares local time with the fixed deadline; once it has passed, the alert is started,
        // the thread waits one second and the process ends.
        if (DateTime.Now > deadline)
        {
            DisplayAlert("Λήξη Εφαρμογής", "Η ημερομηνία έχει περάσει!", "οκ");
            Task.Delay(1000).Wait();
            Environment.Exit(0);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        CheckDate();
        UpdateDeviceStatus();
        CheckPragma();
        // Registration happens on every appearance; the matching Unregister in OnDisappearing
        // keeps the next appearance from registering the same recipient twice, which the messenger
        // rejects.
        WeakReferenceMessenger.Default.Register<StatusMessage>(this, (r, m) =>
        {
            // A message replaces only the label text; the color stays as UpdateDeviceStatus last
            // set it.
            statusLabel.Text = m.Value;
        });
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        WeakReferenceMessenger.Default.Unregister<StatusMessage>(this);
    }

    private void UpdateDeviceStatus()
    {
        // When registered, the label shows DeviceId in green; otherwise it shows a red warning.
        if (AppSettings.IsDeviceRegistered)
        {
            statusLabel.Text = "✅ Η συσκευή είναι εγγεγραμμένη\nID: " + AppSettings.DeviceId;
            statusLabel.TextColor = Colors.Green;
        }
        else
        {
            statusLabel.Text = "⚠️ Η συσκευή ΔΕΝ είναι εγγεγραμμένη";
            statusLabel.TextColor = Colors.Red;
        }
    }

    private async void OnTrapeziaButtonClicked(object sender, EventArgs e)
    {
        if (AppSettings.IsDeviceRegistered)
            await Navigation.PushAsync(new Beldetro.Pages.TrapeziaPage());
        else
            await DisplayAlert("Προσοχή", "Η συσκευή δεν είναι εγγεγραμμένη.", "OK");
    }

    private async void OnTimokatalogosClicked(object sender, EventArgs e)
    {
        if (AppSettings.IsDeviceRegistered)
            await Navigation.PushAsync(new Beldetro.Pages.TimokatalogosPage());
        else
            await DisplayAlert("Προσοχή", "Η συσκευή δεν είναι εγγεγραμμένη.", "OK");
    }

    private void OnExitClicked(object sender, EventArgs e)
    {
        // Ends the Android process directly instead of leaving through navigation, so this handler
        // works only on Android.
        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
    }

    private async void OnSettingsClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Beldetro.Pages.SettingsPage());
    }

    private async void OnStatisticsClicked(object sender, EventArgs e)
    {
        if (AppSettings.IsDeviceRegistered)
            await Navigation.PushAsync(new Pages.DaysPage());
        else
            await DisplayAlert("Προσοχή", "Η συσκευή δεν είναι εγγεγραμμένη.", "OK");
    }

    private async void OnHelpClicked(object sender, EventArgs e)
    {
        var text = "📘 Οδηγίες Χρήσης Beldetro\n\n" +
                   "• Προσθήκη τραπεζιού: Πληκτρολογήστε αριθμό και πατήστε ➕\n" +
                   "• Πληρωμή: Επιλέξτε είδη και πληρώστε μερικώς ή πλήρως\n" +
                   "• Συνεδρίες: Δημιουργούνται αυτόματα όταν το τραπέζι εξοφληθεί\n" + 
                   "• Χρώματα τραπεζιών:\n" +
                   "   🟩 Πράσινο = εξοφλημένο\n" +
                   "   🟧 Πορτοκαλί = με υπόλοιπο\n\n" +
                   "Για περισσότερες πληροφορίες, επικοινωνήστε με τον υπεύθυνο.";
        await DisplayAlert("Βοήθεια", text, "OK");
    }
}
