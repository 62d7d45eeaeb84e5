/*
 * Builds one paid and unpaid summary per business day from every table, order item and payment
 * record, listed newest day first. Tables are grouped by the start date of the range
 * App.GetBusinessDayRange gives for their creation time. Each day then collects its tables'
 * payments and open quantities. OpenDayCommand opens Day_Page with that day's date.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Beldetro.Models;
using Microsoft.Maui.Controls;
using SQLite;

namespace Beldetro.ViewModels
{
    public class DaysViewModel : INotifyPropertyChanged
    {
        private readonly SQLiteAsyncConnection db;

        public ObservableCollection<DaySummary> Days { get; set; } = new ObservableCollection<DaySummary>();

        public ICommand OpenDayCommand => new Command<DaySummary>(async (day) =>
        {
           // The date is passed as yyyy-MM-dd in the route query.
           await Shell.Current.GoToAsync($"Day_Page?date={day.Date:yyyy-MM-dd}");
        });


        public DaysViewModel(SQLiteAsyncConnection db)
        {
            this.db = db;
        }

        public async Task LoadDaysAsync()
        {
            var allTrapezia = await db.Table<Trapezi>().ToListAsync();
            var allOrders = await db.Table<OrderItem>().ToListAsync();
            var allPayments = await db.Table<PaymentRecord>().ToListAsync();

            // Only the first range of each group is kept. Tables are later matched against that
            // single range.
            var groupedByDate = allTrapezia
                .Select(t => App.GetBusinessDayRange(t.CreatedDate))
                .GroupBy(r => r.start.Date)
                .ToDictionary(g => g.Key, g => g.First());




            // Clearing first keeps repeated loads from listing the same day twice.
            Days.Clear();

            foreach (var date in groupedByDate.Keys.OrderByDescending(d => d))
            {
                var (start, end) = groupedByDate[date];

                // The range includes its start and excludes its end, so a table created exactly at
                // end belongs to the next day.
                var trapeziIds = allTrapezia
                    .Where(t => t.CreatedDate >= start && t.CreatedDate < end)
                    .Select(t => t.Id)
                    .ToList();



                    // A payment counts on the day its table belongs to, even when it is made after
                    // the day's end, as the unpaid total already counts its pieces as paid.
                    var dayPayments = allPayments
                        .Where(p => trapeziIds.Contains(p.TrapeziId))
                        .ToList();

                    var totalPaid = dayPayments.Sum(p => p.Amount);


                var orders = allOrders
                    .Where(o => trapeziIds.Contains(o.TrapeziId))
                    .ToList();

                // Unpaid value is the unpaid quantity times Price. For example, Quantity 3 with
                // PaidQuantity 1 at Price 2.50 adds 5.00.
                var totalUnpaid = orders.Sum(o => (o.Quantity - o.PaidQuantity) * o.Price);



                Days.Add(new DaySummary
                {
                    Date = date,
                    TotalPaid = totalPaid,
                    TotalUnpaid = totalUnpaid
                });
            }
            OnPropertyChanged(nameof(Days));
        }


        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
