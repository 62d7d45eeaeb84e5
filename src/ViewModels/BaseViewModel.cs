/*
 * Gives derived view models a PropertyChanged event and a helper to raise it. When called from a
 * property with no argument, the helper sends that property's name.
 */
using SQLite;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Beldetro.Models;
using Microsoft.Maui.Controls;



namespace Beldetro.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
