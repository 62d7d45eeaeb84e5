/*
 * Opens a table's order view from Shell navigation, reading the table id and a read-only flag from
 * the query. On each appearance it builds and binds a view model for that table and loads its
 * data. A swipe on an order item chooses how many units to pay and navigates to the payment page
 * with the table, the item and that quantity.
 */
using Beldetro.Models;
using Beldetro.ViewModel;
using SQLite;

namespace Beldetro.Pages
{
    [QueryProperty(nameof(TrapeziId), "trapeziId")]
    [QueryProperty(nameof(IsReadOnly), "ReadOnly")]
    public partial class Trapezi_Page : ContentPage
    {
        SQLiteAsyncConnection db;
        Trapezi_ViewModel vm;

        public int TrapeziId { get; set; }
        public bool IsReadOnly { get; set; }

        public Trapezi_Page()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            db = App.Database;
            // A fresh view model is built and reloaded on every appearance, so amounts changed on
            // the payment page show on return.
            vm = new Trapezi_ViewModel(db, TrapeziId);
            BindingContext = vm;
            vm.IsReadOnly = IsReadOnly;
            await vm.LoadDataAsync();
        }

        private async void OnSwipePayFromTrapezi(object sender, EventArgs e)
        {
            if (sender is SwipeItem swipeItem && swipeItem.CommandParameter is OrderItem orderItem)
            {
                // Stays 1 when exactly one unit remains, since no prompt is shown then.
                int quantityToPay = 1; // Default to 1

                // Check if remaining amount is zero
                if (orderItem.Remaining <= 0)
                {
                    await DisplayAlert("Σφάλμα", $"Το είδος '{orderItem.Onoma}' έχει ήδη πληρωθεί πλήρως.", "ΟΚ");
                    return;
                }

                // If there's more than 1 remaining, ask the user how many to pay
                if (orderItem.Remaining > 1)
                {
                    string result = await DisplayPromptAsync(
                        "Πληρωμή",
                        $"Πόσα τεμάχια από '{orderItem.Onoma}' θέλεις να πληρωθούν;",
                        "OK",
                        "Άκυρο",
                        "1",
                        maxLength: 2,
                        keyboard: Keyboard.Numeric);

                    // Cancel or non-numeric input fails TryParse; with 3 remaining, entering 5 is
                    // rejected, and maxLength caps input at 99.
                    if (!int.TryParse(result, out quantityToPay) || quantityToPay <= 0 || quantityToPay > orderItem.Remaining)
                    {
                        await DisplayAlert("Σφάλμα", "Μη έγκυρη ποσότητα.", "OK");
                        return;
                    }
                }

                // The quantity is sent as an int inside the parameter dictionary rather than as
                // query-string text.
                var navigationParams = new Dictionary<string, object>
        {
            { "trapeziId", orderItem.TrapeziId },
            { "orderItemId", orderItem.Id },
            { "quantityToPay", quantityToPay }
        };

                await Shell.Current.GoToAsync("TrapeziPayPage", navigationParams);
            }
        }


    }
}
