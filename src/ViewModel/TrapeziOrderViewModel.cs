/*
 * Collects a table's order lines in memory before writing them to SQLite. AddOrderAsync parses the
 * code and quantity inputs, looks the code up among menu items and appends a line to TempOrders,
 * and NegatePrice can flip a line's effective price to negative after a confirmation dialog.
 * FinalizeOrderAsync merges lines that share a code and effective price. It then adds their
 * quantities to matching stored rows of the same table or inserts new rows, clears the list and
 * navigates back. Error text and the looked-up name reach the view through PropertyChanged, often
 * raised by hand.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Beldetro.Models;
using Microsoft.Maui.Controls;
using SQLite;
using MenuItem = Beldetro.Models.MenuItem;

namespace Beldetro.ViewModel
{
    public class TrapeziOrderViewModel : INotifyPropertyChanged
    {
        private readonly SQLiteAsyncConnection db;
        private readonly int trapeziId;
        /// <summary>
        /// The constructor hooks CollectionChanged on this initial instance, so HasOrders is
        /// re-announced on every add, remove or clear.
        /// </summary>
        private ObservableCollection<OrderItem> tempOrders = new();

        public ObservableCollection<OrderItem> TempOrders
        {
            get => tempOrders;
            set
            {
                tempOrders = value;
                OnPropertyChanged(nameof(TempOrders));
                OnPropertyChanged(nameof(HasOrders));
            }
        }

        /// <summary>
        /// A null collection makes the lifted comparison false.
        /// </summary>
        public bool HasOrders => TempOrders?.Count > 0;
        public string KodInput { get; set; }
        public string QuantityInput { get; set; }

        private string kodOnoma;
        public string KodOnoma
        {
            get => kodOnoma;
            set
            {
                if (kodOnoma != value)
                {
                    kodOnoma = value;
                    OnPropertyChanged(nameof(KodOnoma));
                }
            }
        }

        /// <summary>
        /// Its setter raises no notification, so assignments reach the view only through explicit
        /// OnPropertyChanged calls.
        /// </summary>
        public string KodError { get; set; }

        public ICommand AddOrderCommand => new Command(async () => await AddOrderAsync());
        public ICommand DeleteOrderCommand => new Command<OrderItem>(DeleteOrder);
        public ICommand FinalizeOrderCommand => new Command(async () => await FinalizeOrderAsync());
        public ICommand NegatePriceCommand => new Command<OrderItem>(item => NegatePrice(item));

        public TrapeziOrderViewModel(SQLiteAsyncConnection db, int trapeziId)
        {
            this.db = db;
            this.trapeziId = trapeziId;
            TempOrders.CollectionChanged += (s, e) => OnPropertyChanged(nameof(HasOrders));
        }

        /// <summary>
        /// Returns null when no menu item has this code.
        /// </summary>
        private async Task<MenuItem?> LookupMenuItemAsync(int kod) =>
            await db.Table<MenuItem>().Where(m => m.kod == kod).FirstOrDefaultAsync();

        public async Task AddOrderAsync()
        {
            KodError = string.Empty;

            // Both fields must parse as integers and the quantity must be at least 1, so "0" or
            // "-2" is rejected just like "abc".
            if (!int.TryParse(KodInput, out int kod) ||
                !int.TryParse(QuantityInput, out int qty) || qty <= 0)
            {
                KodError = "Μη έγκυρα δεδομένα.";
                OnPropertyChanged(nameof(KodError));
                return;
            }

            var menuItem = await LookupMenuItemAsync(kod);
            if (menuItem == null)
            {
                KodError = "Ο κωδικός δεν αντιστοιχεί σε προϊόν.";
                OnPropertyChanged(nameof(KodError));
                return;
            }

            KodOnoma = menuItem.KodOnoma;
            KodError = string.Empty;
            OnPropertyChanged(nameof(KodError));

            decimal parsedPrice = 0;
            // If the stored price text does not parse, TryParse leaves parsedPrice at 0. Invariant
            // culture means a value such as "3.50" is read with a dot as the decimal separator.
            decimal.TryParse(menuItem.timi, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out parsedPrice);

            var orderItem = new OrderItem
            {
                Kod = kod,
                Onoma = menuItem.onoma,
                Quantity = qty,
                PaidQuantity = 0,
                Price = parsedPrice,
                TrapeziId = trapeziId
            };

            TempOrders.Add(orderItem);
            // Clears the code and sets the quantity back to "1", ready for the next entry.
            KodInput = string.Empty;
            OnPropertyChanged(nameof(KodInput));
            QuantityInput = "1";
            OnPropertyChanged(nameof(QuantityInput));
        }

        private void DeleteOrder(OrderItem item) => TempOrders.Remove(item);

        private async Task NegatePrice(OrderItem item)
        {
            // Zero-priced lines have nothing to negate.
            if (item == null || item.Price == 0)
                return;

            bool confirm = await Shell.Current.DisplayAlert(
                "Επιβεβαίωση",
                $"Θέλεις να αλλάξεις την τιμή του '{item.Onoma}' σε αρνητική;",
                "Ναι",
                "Όχι");

            if (!confirm)
                return;

            // Using -Math.Abs keeps the result negative on repeated use: 3.50 becomes -3.50 and
            // stays -3.50. An earlier custom price takes precedence over Price.
            item.CustomPrice = -Math.Abs(item.CustomPrice ?? item.Price);
            // Changing a line's price does not raise CollectionChanged, so the collection property
            // is re-announced instead.
            OnPropertyChanged(nameof(TempOrders));
        }

        private async Task FinalizeOrderAsync()
        {
            // Lines are grouped by code and effective price. For example, two lines of code 5 at
            // 3.50 (qty 1 and 2) plus one negated line give a group (5, 3.50, qty 3) with no
            // CustomPrice. The negated line forms a group (5, -3.50, qty 1) whose CustomPrice is
            // -3.50 because that differs from the first line's Price.
            var groupedOrders = TempOrders
                .GroupBy(o => new { o.Kod, Price = o.CustomPrice ?? o.Price })
                .Select(g => new OrderItem
                {
                    Kod = g.Key.Kod,
                    Price = g.Key.Price,
                    CustomPrice = g.Key.Price != g.First().Price ? g.Key.Price : (decimal?)null,

                    Onoma = g.First().Onoma,
                    Quantity = g.Sum(x => x.Quantity),
                    PaidQuantity = 0,
                    TrapeziId = trapeziId,
                }).ToList();

            var existingOrders = await db.Table<OrderItem>().Where(o => o.TrapeziId == trapeziId).ToListAsync();

            foreach (var newItem in groupedOrders)
            {
                // Stored rows are matched the same way, by code and effective price, so a negated
                // line never merges into a positive one.
                var existing = existingOrders.FirstOrDefault(o => o.Kod == newItem.Kod && (o.CustomPrice ?? o.Price) == (newItem.CustomPrice ?? newItem.Price));

                if (existing != null)
                {
                    // Only Quantity is increased; the stored row's PaidQuantity and prices are
                    // kept.
                    existing.Quantity += newItem.Quantity;
                    await db.UpdateAsync(existing);
                }
                else
                {
                    await db.InsertAsync(newItem);
                }
            }

            // The pending list is cleared only after all writes finish, and then the view returns
            // to the previous page.
            TempOrders.Clear();
            await Shell.Current.GoToAsync("..");
        }

        public async Task LookupKodOnomaAsync()
        {
            KodError = string.Empty;
            // Only the code is validated here; the quantity input plays no part.
            KodOnoma = string.Empty;

            if (!int.TryParse(KodInput, out int kod))
            {
                KodError = "Μη έγκυρος κωδικός.";
                OnPropertyChanged(nameof(KodError));
                return;
            }

            var menuItem = await LookupMenuItemAsync(kod);
            if (menuItem == null)
            {
                KodError = "Ο κωδικός δεν αντιστοιχεί σε προϊόν.";
                OnPropertyChanged(nameof(KodError));
                return;
            }

            KodOnoma = menuItem.KodOnoma;
            OnPropertyChanged(nameof(KodOnoma));
            OnPropertyChanged(nameof(KodError));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
