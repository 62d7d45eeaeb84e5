/*
 * Loads one table's header line and its order items from SQLite and exposes money totals and
 * navigation for the page bound to it. The constructor only stores the connection and table id;
 * LoadDataAsync must run before the header and list hold anything. The three amount texts are
 * computed on every read, and this class raises their change notices only at the end of
 * LoadDataAsync.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Beldetro.Models;           // για Trapezi, OrderItem, PaymentRecord
using Microsoft.Maui.Controls;
using SQLite;
using Microsoft.Maui.Storage;

namespace Beldetro.ViewModel
{
    public class Trapezi_ViewModel : INotifyPropertyChanged
    {
        private readonly SQLiteAsyncConnection db;

        private readonly int trapeziId;

        private bool _isReadOnly;
        /// <summary>
        /// Setting this raises notices for both names because IsEditable reads the same field;
        /// without the second notice, bindings to IsEditable would keep the old value.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                _isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        public bool IsEditable => !_isReadOnly;





        public string TrapeziHeader { get; set; }

        public ObservableCollection<OrderItem> OrderItems { get; set; } = new ObservableCollection<OrderItem>();






        /// <summary>
        /// Each text sums over OrderItems when read and shows two decimals, so an empty list gives
        /// €0.00.
        /// </summary>
        public string TotalAmountText => $"Σύνολο: €{OrderItems.Sum(o => o.Total):F2}";
        public string PaidAmountText   => $"Πληρωμένα: €{OrderItems.Sum(o => o.PaidAmount):F2}";
        public string RemainingAmountText => $"Υπόλοιπο: €{OrderItems.Sum(o => o.RemainingAmount):F2}";












        public Trapezi_ViewModel(SQLiteAsyncConnection db, int trapeziId)
        {
            this.db = db;
            this.trapeziId = trapeziId;
        }

        public async Task LoadDataAsync()
        {
            // Εξαγωγή του τραπεζιού με βάση το trapeziId
            var trapeziOfId = await db.Table<Trapezi>().Where(t => t.Id == trapeziId).FirstOrDefaultAsync();

            // Συνθήκη για την ετικέτα Header
            TrapeziHeader = $"Τραπέζι {trapeziOfId.Name} [{trapeziOfId.SessionNumber}] - {trapeziOfId.CreatedDate:dd/MM/yyyy}";

            // Εξαγωγή των παραγγελιών με βάση το trapeziId
            var orderOfTrapezi = await db.Table<OrderItem>().Where(o => o.TrapeziId == trapeziId).ToListAsync();

            // Clearing first keeps repeated loads from adding the same rows twice. The refill is
            // ordered by Kod, then by EffectivePrice.
            OrderItems.Clear(); 

            //OrderItem ---> ObservableCollection
            foreach (var orderItem in orderOfTrapezi.OrderBy(o => o.Kod).ThenBy(o => o.EffectivePrice).ToList())
                OrderItems.Add(orderItem);

            // Ενημέρωση UI
            OnPropertyChanged("TrapeziHeader");
            // TrapeziHeader is a plain auto property, and the totals depend on the list's
            // contents, so the UI learns of new values only through these calls.
            OnPropertyChanged("OrderItems");
            OnPropertyChanged("TotalAmountText");
            OnPropertyChanged("PaidAmountText");
            OnPropertyChanged("RemainingAmountText"); 
        }













        /// <summary>
        /// A new Command is built on each read of the property. The table id is passed to the
        /// payment page as a route query value.
        /// </summary>
        public ICommand GoToPaymentCommand =>
            new Command(async () =>
            {
                await Shell.Current.GoToAsync($"TrapeziPayPage?trapeziId={trapeziId}");
            });

        public ICommand GoToOrderCommand =>
            new Command(async () =>
            {
                await Shell.Current.GoToAsync($"TrapeziOrderPage?trapeziId={trapeziId}");
            });


        
        


        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// With CallerMemberName, a call with no argument from a property passes that property's
        /// name.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    }
}
