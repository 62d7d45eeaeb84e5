/*
 * Makes a TrapeziaViewModel the page's binding context, runs its add command when the entry
 * completes, and awaits its load each time the page appears.
 */
using System;
using Microsoft.Maui.Controls;
using Beldetro.ViewModels;

namespace Beldetro.Pages;

public partial class TrapeziaPage : ContentPage
{
    private TrapeziaViewModel viewModel;

    public TrapeziaPage()
    {
        InitializeComponent();
        viewModel = new TrapeziaViewModel();
        BindingContext = viewModel;
    }

    private void OnTrapeziEntryCompleted(object sender, EventArgs e)
    {
        // This reads BindingContext instead of the field, so if the context is replaced with
        // another type, nothing runs.
        if (BindingContext is TrapeziaViewModel vm)
        {
            // Nothing runs when the command is null or CanExecute returns false.
            if (vm.AddTrapeziCommand?.CanExecute(null) == true)
            {
                vm.AddTrapeziCommand.Execute(null);
            }
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await viewModel.LoadTrapeziaAsync();
    }
}
