/*
 * Order screen for one table, opened by route with a trapeziId query value that Shell copies into
 * TrapeziId.
 */
using Beldetro.ViewModel;

namespace Beldetro.Pages
{
    [QueryProperty(nameof(TrapeziId), "trapeziId")]
    public partial class TrapeziOrderPage : ContentPage
    {
        public int TrapeziId { get; set; }

        private TrapeziOrderViewModel vm;

        public TrapeziOrderPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Built here rather than in the constructor, because TrapeziId is still 0 when the
            // constructor runs; each return to the page gets a fresh view model.
            vm = new TrapeziOrderViewModel(App.Database, TrapeziId);
            BindingContext = vm;
        }

        // Enter on the code shows the product's name before the line is added.
        private async void OnKodCompleted(object sender, EventArgs e)
        {
            await vm.LookupKodOnomaAsync();
        }
    }
}
