/*
 * Binds the page to a DaysViewModel built on App.Database and loads its days whenever the page
 * appears.
 */
using Beldetro.ViewModels;

namespace Beldetro.Pages
{
    public partial class DaysPage : ContentPage
    {
        DaysViewModel vm;

        public DaysPage()
        {
            InitializeComponent();

            vm = new DaysViewModel(App.Database);
            BindingContext = vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Because this runs on every appearance, returning to the page reloads the days.
            await vm.LoadDaysAsync();
        }
    }
}
