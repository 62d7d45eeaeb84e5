/*
 * Binds the page to one view model created with it. The page calls LoadInitialAsync each time it
 * appears, so the load runs again on every return.
 */
using Beldetro.ViewModels;

namespace Beldetro.Pages;

public partial class TimokatalogosPage : ContentPage
{
    private TimokatalogosViewModel vm;

    public TimokatalogosPage()
    {
        InitializeComponent();
        vm = new TimokatalogosViewModel();
        BindingContext = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await vm.LoadInitialAsync();
    }
}
