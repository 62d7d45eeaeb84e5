/*
 * Drives a three-level menu browser: top-level groups (Anoteres), their categories (Katigories)
 * and each category's menu items. Selection cascades: LoadInitialAsync selects the first group,
 * the SelectedAnoteri setter starts a category load that selects the first category, and the
 * SelectedKatigoria setter starts a menu-item load. These follow-up loads are not awaited, so
 * LoadInitialAsync can return before the menu items arrive. Each load opens its own LocalDatabase
 * on App.dbPath.
 */
using Beldetro.Database;
using Beldetro.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Beldetro.ViewModels
{
    public class TimokatalogosViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<AnoteriKatigoria> Anoteres { get; set; } = [];
        public ObservableCollection<Katigoria> Katigories { get; set; } = [];
        public ObservableCollection<Models.MenuItem> MenuItems { get; set; } = [];

        private AnoteriKatigoria selectedAnoteri;
        public AnoteriKatigoria SelectedAnoteri
        {
            get => selectedAnoteri;
            set
            {
                // Assigning the same reference does nothing, so selecting the current group again
                // does not reload its categories.
                if (selectedAnoteri != value)
                {
                    selectedAnoteri = value;
                    OnPropertyChanged(nameof(SelectedAnoteri));
                    _ = LoadKatigoriesAsync(); // fire and forget
                }
            }
        }

        private Katigoria selectedKatigoria;
        public Katigoria SelectedKatigoria
        {
            get => selectedKatigoria;
            set
            {
                if (selectedKatigoria != value)
                {
                    selectedKatigoria = value;
                    OnPropertyChanged(nameof(SelectedKatigoria));
                    _ = LoadMenuItemsAsync();
                }
            }
        }

        /// <summary>
        /// Because the cascade is not awaited, IsBusy can turn false in LoadInitialAsync's finally
        /// block and then true again once LoadMenuItemsAsync starts.
        /// </summary>
        private bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }

        public async Task LoadInitialAsync()
        {
            // Any exception is swallowed, leaving Anoteres as far as it got filled, and IsBusy is
            // reset either way.
            try
            {
                IsBusy = true;
                var db = new LocalDatabase(App.dbPath);
                var list = await db.GetAnoteresAsync();

                Anoteres.Clear();
                foreach (var a in list) Anoteres.Add(a);

                // With no groups this is null; if the selection was already null, the setter sees
                // no change and loads nothing.
                SelectedAnoteri = Anoteres.FirstOrDefault();
            }
            catch (Exception) { }
            finally { IsBusy = false; }
        }

        private async Task LoadKatigoriesAsync()
        {
            // A null group leaves Katigories and the current category unchanged.
            if (SelectedAnoteri == null)
                return;

            var db = new LocalDatabase(App.dbPath);
            var cats = await db.GetKatigoriesByAnoteriAsync(SelectedAnoteri.id);

            Katigories.Clear();
            foreach (var c in cats) Katigories.Add(c);

            // Setting the first category starts the menu-item load. An empty list gives null, and
            // MenuItems keeps its previous items.
            SelectedKatigoria = Katigories.FirstOrDefault();
        }

        private async Task LoadMenuItemsAsync()
        {
            if (SelectedKatigoria == null)
                return;

            IsBusy = true;
            var db = new LocalDatabase(App.dbPath);
            var items = await db.GetMenuItemsByKatigoriaAsync(SelectedKatigoria.id);

            MenuItems.Clear();
            foreach (var i in items) MenuItems.Add(i);
            IsBusy = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
