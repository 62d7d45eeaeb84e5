/*
 * Manages the tables (Trapezi rows) of the current business day: listing them, adding a numbered
 * table, deleting one, and opening its order, payment and detail pages. LoadTrapeziaAsync reads
 * all tables and keeps those whose CreatedDate lies in App.GetBusinessDayRange, including the
 * start and excluding the end. Adding a table inserts it, opens the new table's page and then
 * reloads the list. Every command property builds a new Command on each read.
 */
using Beldetro.Database;
using Beldetro.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Beldetro.ViewModels
{
    public class TrapeziaViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<Trapezi> Trapezia { get; set; } = [];

        private string newTrapeziName;
        public string NewTrapeziName
        {
            get => newTrapeziName;
            set { newTrapeziName = value; OnPropertyChanged(nameof(NewTrapeziName)); }
        }

        public ICommand AddTrapeziCommand => new Command(async () =>
        {

            // Only names that parse as an integer are accepted: "12" adds a table, while "A1" does
            // nothing and the entry keeps its text. The text itself, not the parsed number, is
            // stored as the name.
            if (int.TryParse(NewTrapeziName, out int number))
            {
                var trapezi = new Trapezi { Name = NewTrapeziName, SessionNumber = 1, Orders = [], CreatedDate = DateTime.Now};
                // This object appears at once but is replaced when LoadTrapeziaAsync rebuilds the
                // list.
                Trapezia.Add(trapezi);

                await SaveTrapeziAsync(NewTrapeziName);

                // Refresh from database to ensure consistency
                await LoadTrapeziaAsync();

                // The entry is cleared only after the save and the reload, so if either throws,
                // the text stays in place.
                NewTrapeziName = "";
            }
        });

        public ICommand OpenOrderCommand => new Command<Trapezi>(async (trapezi) =>
        {
            // Navigate to order page
            await Shell.Current.GoToAsync($"TrapeziOrderPage?trapeziId={trapezi.Id}");
        });

        public ICommand OpenPayCommand => new Command<Trapezi>(async (trapezi) =>
        {
            // Navigate to payment page
            await Shell.Current.GoToAsync($"TrapeziPayPage?trapeziId={trapezi.Id}");
        });

        public ICommand OpenTrapeziCommand => new Command<Trapezi>(async (trapezi) =>
        {
            // Navigate to trapezi page
            await Shell.Current.GoToAsync($"Trapezi_Page?trapeziId={trapezi.Id}");
        });

        public ICommand DeleteTrapeziCommand => new Command<Trapezi>(async (trapezi) =>
        {
            var confirm = await Shell.Current.DisplayAlert(
               "Διαγραφή", $"Θέλεις να αφαιρέσεις το τραπέζι {trapezi.Name};", "Ναι", "Όχι");
            if (!confirm) return;
            // Only the Trapezi row is deleted here, and the list item is removed by reference once
            // the delete completes.
            await App.Database.DeleteAsync(trapezi);
            Trapezia.Remove(trapezi);
        });

        public async Task LoadTrapeziaAsync()
        {
            var db = new LocalDatabase(App.dbPath);
            var allTrapezia = await db.GetTrapeziaAsync();

            // Define current business day range
            var (businessStart, businessEnd) = App.GetBusinessDayRange(DateTime.Now);

            var todayTrapezia = allTrapezia
                .Where(t => t.CreatedDate >= businessStart && t.CreatedDate < businessEnd)
                .ToList();

            Trapezia.Clear();
            foreach (var t in todayTrapezia)
                Trapezia.Add(t);
        }

        private async Task SaveTrapeziAsync(string name)
        {
            // Open the local database
            var db = new LocalDatabase(App.dbPath);
            // The page opens only when the insert returns a row, and this happens before the
            // caller reloads the list.
            var inserted = await db.InsertTrapeziSmartAsync(name);
            // Navigate straight to the trapezi view 
            if (inserted != null)
                await Shell.Current.GoToAsync($"Trapezi_Page?trapeziId={inserted.Id}");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
