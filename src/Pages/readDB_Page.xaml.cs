/*
 * Binds the page to a view model built over the app's shared database, and reloads that model's
 * data each time the page appears.
 */
using Beldetro.ViewModels;

namespace Beldetro.Pages;

public partial class readDB_Page : ContentPage
{
    private ReadDBViewModel vm;

    public readDB_Page()
    {
        InitializeComponent();
        vm = new ReadDBViewModel(App.Database);
        BindingContext = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await vm.LoadDataAsync();
    }
}
