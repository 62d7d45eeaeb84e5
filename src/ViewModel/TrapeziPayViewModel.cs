using SQLite;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Beldetro.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui; // για τον τύπο Keyboard

namespace Beldetro.ViewModel
{
    /// <summary>
    /// View model for the payment screen of one table. Picks collect in SelectedPayments and reach
    /// the database only in ConfirmPayment.
    /// </summary>
    public class TrapeziPayViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<PaymentSelection> SelectedPayments { get; set; } = new ObservableCollection<PaymentSelection>();


        private readonly SQLiteAsyncConnection db;
        private readonly int trapeziId;

        public TrapeziPayViewModel(SQLiteAsyncConnection db, int trapeziId)
        {
            this.db = db;
            this.trapeziId = trapeziId;
            OrderItems = new ObservableCollection<OrderItem>();
        }

        /// <summary>
        /// Opens the screen with one entry already selected. A null selection leaves the list
        /// empty.
        /// </summary>
        public TrapeziPayViewModel(SQLiteAsyncConnection db, int trapeziId, PaymentSelection initialSelection)
        {
            this.db = db;
            this.trapeziId = trapeziId;
            OrderItems = new ObservableCollection<OrderItem>();
            SelectedPayments = new ObservableCollection<PaymentSelection>();

            if (initialSelection != null)
            {
                SelectedPayments.Add(initialSelection);
            }
        }





        public async Task LoadOrdersAsync()
        {
            var items = await db.Table<OrderItem>()
                                .Where(o => o.TrapeziId == trapeziId)
                                .ToListAsync();

            OrderItems.Clear();
            // Only items with something left to pay are listed, so fully paid items drop out of
            // the list.
            foreach (var item in items.Where(o => o.Remaining > 0))
                OrderItems.Add(item);
        }




        public void NotifyTotalChanged()
        {
            OnPropertyChanged(nameof(TotalToCollect));
        }



        /// <summary>
        /// Each pick adds a separate PaymentSelection, so the same item can appear in several
        /// entries.
        /// </summary>
        public ICommand SelectForPaymentCommand => new Command<OrderItem>(async (item) =>
        {
            if (item == null || item.AvailableToSelect <= 0)
            {
                await Shell.Current.DisplayAlert("Προσοχή", "Δεν υπάρχουν διαθέσιμα τεμάχια για πληρωμή.", "OK");
                return;
            }

            int quantityToPay = 1; // Προεπιλογή για μονάδιο

            // The prompt is shown only when more than one piece is left. maxLength 2 keeps the
            // typed quantity at 99 or less.
            if (item.Remaining > 1) // Αν έχει ανάγκη πληρωμής πολλών, ζήτα ποσότητα
            {
                string input = await Shell.Current.DisplayPromptAsync(
                    "Πληρωμή",
                    $"Πόσα τεμάχια από '{item.Onoma}' θέλεις να πληρωθούν;",
                    "OK",
                    "Άκυρο",
                    placeholder: "1",
                    maxLength: 2,
                    keyboard: Keyboard.Numeric);

                // Άκυρο returns null and adds nothing. Empty input keeps the default of one piece; a
                // typed quantity may not exceed the pieces that other entries have not picked.
                if (input == null)
                    return;
                if (string.IsNullOrWhiteSpace(input))
                    quantityToPay = 1;
                else if (!int.TryParse(input, out quantityToPay) || quantityToPay <= 0 || quantityToPay > item.AvailableToSelect)
                {
                    await Shell.Current.DisplayAlert("Σφάλμα", "Μη έγκυρη ποσότητα.", "OK");
                    return;
                }
            }

            // SelectedQuantity grows with every pick. RemovePaymentCommand subtracts the same
            // QuantityToPay, so the two must stay paired.
            item.SelectedQuantity += quantityToPay;
            SelectedPayments.Add(new PaymentSelection
            {
                Item = item,
                QuantityToPay = quantityToPay // Χρήση της νέας ποσότητας
            });
            // TotalToCollect is computed, so the binding refreshes only when notified.
            OnPropertyChanged(nameof(TotalToCollect));
        });



        public ObservableCollection<OrderItem> OrderItems { get; set; }

        /// <summary>
        /// An empty selection gives 0.
        /// </summary>
        public decimal TotalToCollect =>
            SelectedPayments.Sum(p => p.Amount);


        public ICommand ConfirmPaymentCommand => new Command(ConfirmPayment);




        /// <summary>
        /// Replaces any earlier picks with one entry per listed item for its whole Remaining.
        /// </summary>
        public ICommand FullPaymentCommand => new Command(async () =>
        {
            if (SelectedPayments == null || OrderItems == null) return;

            try
            {
                // Καθαρισμός προηγούμενων επιλογών
                SelectedPayments.Clear();

                // Iterates over a copy of the list.
                foreach (var item in OrderItems.ToList())
                {
                    if (item != null && item.Remaining > 0)
                    {
                        // The whole Remaining is now picked, so the item has nothing left to select.
                        item.SelectedQuantity = item.Remaining;
                        var selection = new PaymentSelection
                        {
                            Item = item,
                            QuantityToPay = item.Remaining
                        };

                        SelectedPayments.Add(selection);
                    }
                }
                OnPropertyChanged(nameof(SelectedPayments));
                OnPropertyChanged(nameof(TotalToCollect));
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Σφάλμα", "Η επιλογή όλων απέτυχε: " + ex.Message, "OK");
            }
        });





        /// <summary>
        /// Checks every entry before any write. An invalid quantity therefore stops the payment
        /// with nothing saved.
        /// </summary>
        public async void ConfirmPayment()
        {
            decimal totalAmount = 0;
            // Filled from the items rather than the field. The record gets the TrapeziId of the
            // last entry processed.
            int trapeziId = 0;
            

            if (SelectedPayments == null || SelectedPayments.Count == 0)
            {
                await Shell.Current.DisplayAlert("Προσοχή", "Δεν υπάρχουν είδη προς πληρωμή.", "OK");
                return;
            }

            try
            {
                // Επαλήθευση ποσοτήτων
                foreach (var entry in SelectedPayments)
                {
                    var item = entry.Item;
                    int qty = entry.QuantityToPay;

                    // The entries of one item together may not exceed its Remaining.
                    if (item == null || qty <= 0 || SelectedPayments.Where(p => p.Item == item).Sum(p => p.QuantityToPay) > item.Remaining)
                    {
                        await Shell.Current.DisplayAlert("Σφάλμα", $"Μη έγκυρη ποσότητα για το είδος {item?.Onoma}.", "OK");
                        return;
                    }
                }

                // Εκτέλεση πληρωμών
                foreach (var entry in SelectedPayments)
                {
                    var item = entry.Item;
                    int qty = entry.QuantityToPay;

                    //Συμπλήρωση των πληρωμένων
                    item.PaidQuantity += qty;
                    item.SelectedQuantity = 0; // Καθαρίζουμε την επιλογή
                    // Items are saved one by one. If a save throws, the items saved before it keep
                    // their new PaidQuantity, and no PaymentRecord is inserted.
                    await db.UpdateAsync(item);

                    // Example: 3 pieces at 2.50 add 7.50.
                    totalAmount += qty * item.Price;
                    trapeziId = item.TrapeziId;
                }

                // Καταγραφή πληρωμής αν υπάρχει χρέωση
                if (totalAmount > 0)
                {
                    // Written only when the total is above zero, so a payment of zero-price items
                    // updates quantities but leaves no record. Timestamp is local time, which
                    // DaysViewModel compares against business-day ranges.
                    var record = new PaymentRecord
                    {
                        TrapeziId = trapeziId,
                        Timestamp = DateTime.Now,
                        Amount = totalAmount
                    };
                    await db.InsertAsync(record);
                }

                //Ενημέρωση UI και προτροπή για επιστροφή
                SelectedPayments.Clear();
                // Reloads from the database so that items now fully paid drop out of the list.
                await RefreshOrderItemsAsync();
                OnPropertyChanged(nameof(TotalToCollect));
                await Shell.Current.DisplayAlert("Επιτυχία", $"Η πληρωμή των €{totalAmount:F2} καταχωρήθηκε.", "OK");

                // Επιστροφή στην προηγούμενη οθόνη
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Σφάλμα", "Η πληρωμή απέτυχε: " + ex.Message, "OK");
            }
        }



            /// <summary>
            /// Same filter as LoadOrdersAsync. Does nothing without a connection.
            /// </summary>
            public async Task RefreshOrderItemsAsync()
        {
            if (db == null) return;

             var updatedItems = await db
           .Table<OrderItem>()
           .Where(o => o.TrapeziId == trapeziId)
           .ToListAsync();

            var remainingItems = updatedItems
                .Where(o => o.Remaining > 0)
                .ToList();

            OrderItems.Clear();

            foreach (var item in remainingItems)
            {
                OrderItems.Add(item);
            }
        }




        // Command για αφαίρεση από πληρωμή
        public ICommand RemovePaymentCommand => new Command<PaymentSelection>(async (selection) =>
        {
            // Ignores null selections and selections without an item.
            if (selection?.Item == null)
                return;

            var item = selection.Item;
            int qty = selection.QuantityToPay;

            // Επιστροφή της επιλεγμένης ποσότητας στο SelectedQuantity
            item.SelectedQuantity -= qty;

            // Αφαιρούμε το selection από το πληρωτέο
            SelectedPayments.Remove(selection);

            // Ενημέρωση UI
            OnPropertyChanged(nameof(TotalToCollect));
        });


        /// <summary>
        /// Like SelectForPaymentCommand, without its prompt: SelectedQuantity grows by the same
        /// quantity, so either removal can give it back.
        /// </summary>
        public async Task AddToPaymentAsync(OrderItem item, int quantityToPay)
        {
            if (item == null || quantityToPay <= 0 || quantityToPay > item.AvailableToSelect)
                return;

            item.SelectedQuantity += quantityToPay;

            // Προσθήκη του PaymentSelection στην προς πληρωμή λίστα
            SelectedPayments.Add(new PaymentSelection
            {
                Item = item,
                QuantityToPay = quantityToPay
            });

            // Αφαίρεση από τη λίστα εκκρεμών μόνο αν ολοκληρώθηκε η πληρωμή
            if (item.Remaining == 0)
                OrderItems.Remove(item);

            // Ενημέρωση UI για το συνολικό ποσό προς πληρωμή
            OnPropertyChanged(nameof(TotalToCollect));
        }





        /// <summary>
        /// A pending entry of SelectedPayments was never paid: it only leaves the list and gives
        /// back its SelectedQuantity. Any other selection undoes a payment: PaidQuantity is lowered
        /// and saved at once. Any PaymentRecord already written stays as it is.
        /// </summary>
        public async Task RemoveFromPaymentAsync(PaymentSelection selection)
        {
            if (selection?.Item == null || selection.QuantityToPay <= 0)
                return;

            var item = selection.Item;
            bool pending = SelectedPayments.Contains(selection);

            // Επιστρέφει την ποσότητα που είχε πληρωθεί
            if (!pending)
            {
                item.PaidQuantity -= selection.QuantityToPay;

                // Αποθηκεύει ενημερωμένο το OrderItem στη βάση
                await db.UpdateAsync(item);
            }

            // Αφαίρεσε από τη λίστα προς πληρωμή
            SelectedPayments.Remove(selection);

            // Επανάφερε το είδος στη λίστα εκκρεμών αν δεν υπάρχει ήδη
            if (!OrderItems.Contains(item) && item.Remaining > 0)
                OrderItems.Add(item);

            // Μειώνει την επιλεγμένη ποσότητα πληρωμής
            if (pending)
                item.SelectedQuantity -= selection.QuantityToPay;

            OnPropertyChanged(nameof(TotalToCollect));
        }





        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
