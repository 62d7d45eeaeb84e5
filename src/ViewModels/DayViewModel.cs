/*
 * Builds a summary of the tables (Trapezi rows) and payments for one business day, and can delete
 * that day's data. The business day runs from 06:00 on the target date up to, but not including,
 * 06:00 the next day, and loading and deleting use the same window. LoadDataAsync must run before
 * the collections are filled, and it raises PropertyChanged for SubHeaderText at the end. Tapping
 * a summary opens that table's page in read-only mode.
 */
using Beldetro.Database;
using Beldetro.Models;
using Microsoft.Maui.Storage;
using SQLite;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Beldetro.ViewModels
{
    public class DayViewModel : INotifyPropertyChanged
    {
        private readonly SQLiteAsyncConnection db;
        private readonly DateTime targetDate;
        private readonly Database.LocalDatabase localDb;

        public string HeaderText => $"{targetDate:dd/MM/yyyy}";

        public string SubHeaderText
        {
            get
            {
                // The totals are recomputed from the current summaries on every read, so with no
                // summaries all three are 0.
                decimal total = Trapezia.Sum(t => t.Total);
                decimal paid = Trapezia.Sum(t => t.Paid);
                decimal remaining = Trapezia.Sum(t => t.Remaining);

                // Remaining is printed with a leading minus, so 5.00 remaining shows as -5.00€.
                return $" Εισπράξεις:{paid:F2}€ από {total:F2}€, Υπόλοιπο: -{remaining:F2}€";
            }
        }

        public ObservableCollection<TrapeziSummary> Trapezia { get; set; } = [];

        public ObservableCollection<PaymentRecord> Payments { get; set; } = [];

        public DayViewModel(SQLiteAsyncConnection db, DateTime date)
        {
            this.db = db;
            // The time of day is dropped, so the 06:00 offset below is always measured from
            // midnight.
            targetDate = date.Date;
            // A separate LocalDatabase on App.dbPath, used only to resolve each payment's related
            // table.
            localDb = new LocalDatabase(App.dbPath);
        }

        // On load
        public async Task LoadDataAsync()
        {
            // A table created at 02:30 falls before this date's 06:00 start, so it belongs to the
            // previous business day.
            DateTime businessStart = targetDate.AddHours(6); 
            DateTime businessEnd = businessStart.AddDays(1);

            // Load all trapezi for the day
            var trapezia = await db.Table<Trapezi>()
                .Where(t => t.CreatedDate >= businessStart && t.CreatedDate < businessEnd)
                .ToListAsync();

            // Names that are numbers sort by value, so "2" comes before "10"; names that do not
            // parse get int.MaxValue and go last.
            trapezia = trapezia
                .OrderBy(t => int.TryParse(t.Name, out int num) ? num : int.MaxValue)
                .ToList();

            // Load ALL orders (so we dont re-query per trapezi)
            var orders = await db.Table<OrderItem>().ToListAsync();

            // Load related payments
            var payments = (await db.Table<PaymentRecord>().ToListAsync())
                    .Where(p => p.Timestamp >= businessStart && p.Timestamp < businessEnd)
                    .OrderBy(p => p.Timestamp)
                    .ToList();

            // Payments is rebuilt from scratch, so loading a second time does not duplicate rows.
            Payments.Clear();
            foreach (var p in payments)
            {
                // Each payment triggers its own lookup, awaited in turn, before the payment is
                // added to the collection.
                p.RelatedTrapezi = await localDb.GetTrapeziByIdAsync(p.TrapeziId);
                Payments.Add(p);
            }

            // Build summaries
            Trapezia.Clear();
            foreach (var t in trapezia)
            {
                // Compute the group
                var relevant = orders.Where(o => o.TrapeziId == t.Id).ToList();

                // Example: 3 items at 2.50 with 1 paid gives total 7.50, paid 2.50 and remaining
                // 5.00.
                decimal total = relevant.Sum(o => (o.Quantity) * o.Price);
                decimal paid = relevant.Sum(o => (o.PaidQuantity) * o.Price);
                decimal remaining = total - paid;

                Trapezia.Add(new TrapeziSummary
                {
                    TrapeziId = t.Id,
                    Name = t.Name,
                    Session = t.SessionNumber,
                    Total = total,
                    Paid = paid,
                    Remaining = remaining
                });
            }

            // Notify summary text
            OnPropertyChanged(nameof(SubHeaderText));
        }

        // Open Trapezi Page
        public ICommand TrapeziTappedCommand => new Command<TrapeziSummary>(async (trapezi) =>
        {
            // The property builds a new Command on each read, and a null parameter is ignored.
            if (trapezi == null) return;
            await OpenTrapeziAsync(trapezi.TrapeziId);
        });

        /// <summary>
        /// Passes the table id and ReadOnly=true as query parameters to the Trapezi_Page route.
        /// </summary>
        public async Task OpenTrapeziAsync(int trapeziId)
        {
            // Navigate to that Trapezi view
            await Shell.Current.GoToAsync($"Trapezi_Page?trapeziId={trapeziId}&ReadOnly=true");
        }

        /// <summary>
        /// After confirmation, deletes every table created in this date's window along with its
        /// order items and payment records, then goes back one level. Payment records are matched
        /// by table id, not by timestamp.
        /// </summary>
        public async Task DeleteDayAsync()
        {
            bool confirm = await Shell.Current.DisplayAlert("Διαγραφή Ημέρας", $"Θέλεις να διαγράψεις όλα τα δεδομένα της {targetDate:dd/MM/yyyy};", "Ναι", "Όχι");
            if (!confirm) return;

            // This uses App.Database, not the connection given to the constructor, because the
            // local name shadows the field.
            var db = App.Database;

            // 1 Define business day window for the selected date
            DateTime businessStart = targetDate.AddHours(6);
            DateTime businessEnd = businessStart.AddDays(1);

            // 2 Get all Trapezia within that window
            var trapezia = await db.Table<Trapezi>()
                .ToListAsync();

            // All tables are read first, and the window is applied in memory.
            var targetTrapezia = trapezia
                .Where(t => t.CreatedDate >= businessStart && t.CreatedDate < businessEnd)
                .ToList();

            // Child rows are deleted by these ids before the tables themselves. With no tables in
            // the window nothing is deleted, but the success alert still shows.
            var trapeziIds = targetTrapezia.Select(t => t.Id).ToList();

            // 3 Delete all related OrderItems
            foreach (var id in trapeziIds)
                await db.ExecuteAsync("DELETE FROM OrderItem WHERE TrapeziId = ?", id);

            // 4 Delete all related PaymentRecords
            foreach (var id in trapeziIds)
                await db.ExecuteAsync("DELETE FROM PaymentRecord WHERE TrapeziId = ?", id);

            // 5 Delete the Trapezia themselves
            foreach (var t in targetTrapezia)
                await db.DeleteAsync(t);
            
            await Shell.Current.DisplayAlert("Ολοκληρώθηκε", "Η ημέρα διαγράφηκε επιτυχώς.", "OK");
            await Shell.Current.GoToAsync("..");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
   => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

}
