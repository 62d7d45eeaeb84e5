/*
 * Loads the full Trapezi, OrderItem and PaymentRecord tables, unfiltered, into three bindable
 * collections.
 */
using Beldetro.Models;
using SQLite;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Beldetro.ViewModels
{
    public class ReadDBViewModel : INotifyPropertyChanged
    {
        private readonly SQLiteAsyncConnection db;

        public ObservableCollection<Trapezi> Trapezia { get; set; } = [];

        public ObservableCollection<OrderItem> Orders { get; set; } = [];

        public ObservableCollection<PaymentRecord> Payments { get; set; } = [];

        public ReadDBViewModel(SQLiteAsyncConnection db)
        {
            this.db = db;
        }

        public async Task LoadDataAsync()
        {
            // Read all tables
            var trapeziaList = await db.Table<Trapezi>().ToListAsync();
            var ordersList = await db.Table<OrderItem>().ToListAsync();
            var paymentsList = await db.Table<PaymentRecord>().ToListAsync();

            // Update observable collections
            Trapezia.Clear();
            // All three reads finish before any collection is cleared, so a failed read leaves the
            // previous contents in place.
            Orders.Clear();
            Payments.Clear();

            // Each call replaces the contents, so repeated loads do not add duplicates.
            foreach (var s in trapeziaList) Trapezia.Add(s);
            foreach (var o in ordersList) Orders.Add(o);
            foreach (var p in paymentsList) Payments.Add(p);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
   => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
