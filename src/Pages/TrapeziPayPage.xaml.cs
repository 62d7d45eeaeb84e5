/*
 * Shows a table's order items for payment, creating its view model on each appearance from the
 * shared database and the navigation query values. When an order item id and quantity arrive with
 * navigation, and the item still has at least that much available to select, it is preselected as
 * a payment. The swipe handlers pass the swiped payment or order item to the view model's remove
 * or select command.
 */
using Beldetro.Models;
using Beldetro.ViewModel;
using SQLite;

namespace Beldetro.Pages
{
    [QueryProperty(nameof(TrapeziId), "trapeziId")]
    [QueryProperty(nameof(OrderItemId), "orderItemId")]
    [QueryProperty(nameof(QuantityToPay), "quantityToPay")]
    public partial class TrapeziPayPage : ContentPage
    {
        private SQLiteAsyncConnection db;
        public int TrapeziId { get; set; }
        public int OrderItemId { get; set; }
        public int QuantityToPay { get; set; }

        private TrapeziPayViewModel vm;

        public TrapeziPayPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            db = App.Database;

            // A new view model is built every time the page appears, so earlier selections are
            // replaced and only the query-based preselection below is reapplied.
            vm = new TrapeziPayViewModel(db, TrapeziId);
            BindingContext = vm;
            await vm.LoadOrdersAsync();
            // Zero or unset query values skip preselection; for example orderItemId 5 with
            // quantityToPay 2 adds a two-unit payment only if item 5 has at least 2 available.
            if (OrderItemId > 0 && QuantityToPay > 0)
            {
                var item = vm.OrderItems.FirstOrDefault(o => o.Id == OrderItemId);
                if (item != null && item.AvailableToSelect >= QuantityToPay)
                {
                    vm.SelectedPayments.Add(new PaymentSelection
                    {
                        Item = item,
                        QuantityToPay = QuantityToPay
                    });
                    // The item's selected count is raised to match the added payment before the
                    // total is re-announced.
                    item.SelectedQuantity += QuantityToPay;
                    vm.NotifyTotalChanged();
                }
            }
        }
        private void OnSwipeDeleteSelect(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            if (swipeItem?.CommandParameter is PaymentSelection payment)
            {
                // The command runs only when it exists and accepts this payment; otherwise the
                // swipe does nothing.
                if (BindingContext is TrapeziPayViewModel vm && vm.RemovePaymentCommand?.CanExecute(payment) == true)
                {
                    vm.RemovePaymentCommand.Execute(payment);
                }
            }
        }
        private void OnSwipeAddPayment(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            if (swipeItem?.CommandParameter is OrderItem orderItem)
            {
                if (BindingContext is TrapeziPayViewModel vm && vm.SelectForPaymentCommand?.CanExecute(orderItem) == true)
                {
                    vm.SelectForPaymentCommand.Execute(orderItem);
                }
            }
        }
    }
}
