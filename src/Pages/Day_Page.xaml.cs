/*
 * Shows one day's data: the first time the page appears it builds a DayViewModel for the date
 * passed in the navigation query and loads its data. After that it forwards item selections and
 * delete clicks to that view model.
 */
using Beldetro.ViewModels;
using Beldetro.Models;
using System.Linq;

namespace Beldetro.Pages
{
    [QueryProperty(nameof(DateString), "date")] // Maps "date" from URL to this property
    public partial class Day_Page : ContentPage
    {
        public string DateString { get; set; }

        public Day_Page()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The view model is built only once, so later appearances keep the existing context
            // and do not reload.
            if (BindingContext is not DayViewModel)
            {
                // A missing or unparseable date falls back to the current date and time.
                var date = DateTime.TryParse(DateString, out var parsedDate) ? parsedDate : DateTime.Now;

                var viewModel = new DayViewModel(App.Database, date);
                BindingContext = viewModel;
                await viewModel.LoadDataAsync();
            }
        }

        private async void OnTrapeziSelected(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with an empty selection, which
            // this check ignores.
            if (e.CurrentSelection.FirstOrDefault() is TrapeziSummary selected)
            {
                if (BindingContext is DayViewModel vm)
                {
                    await vm.OpenTrapeziAsync(selected.TrapeziId);
                }
            }
            ((CollectionView)sender).SelectedItem = null; // Reset selection
        }


        private async void DeleteDayButton_Clicked(object sender, EventArgs e)
        {
            if (BindingContext is DayViewModel vm)
            {
                await vm.DeleteDayAsync();
            }
        }
    }
}
