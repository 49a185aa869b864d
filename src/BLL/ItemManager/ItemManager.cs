/*
 * Item manager over an injected item repository. It adds a license gate when saving to the default
 * store and error handling when loading. A failed load shows the exception message in a message
 * box and returns an empty collection instead of throwing, so callers cannot tell a failed load
 * from an empty database.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Indbo.BLL.ItemManager;
using Indbo.DAL.ItemRepository;
using Indbo.Models;
using Unity;
using Util;

namespace Indbo.BLL.ItemManager
{
    public class ItemManager : IItemManager
    {
        private IItemRepository itemRepository;

        [InjectionConstructor]
        public ItemManager(IItemRepository itemRepository)
        {
            this.itemRepository = itemRepository;
        }

        public bool StoreItems(string fileName, ObservableCollection<Item> items)
        {
            return itemRepository.StoreItems(fileName, items);
        }

        /// <summary>
        /// Saving to the default store is allowed when the registry license is valid or when the
        /// collection has fewer than 25 items: 24 items save without a license, 25 do not. False is
        /// returned both when the gate refuses and when the repository reports failure.
        /// </summary>
        public bool StoreItems(ObservableCollection<Item> items)
        {
            License.ReadLicenseFromRegistry("IndboCore", out long numberOfUnits, out long dateWhenGenerated);
            if (License.IsValidLicense("IndboCore", numberOfUnits, dateWhenGenerated) ||
                items.Count < 25)
            {
                if (itemRepository.StoreItems(items))
                {
                    return true;
                }
            }
            return false;
        }

        public ObservableCollection<Item> LoadItemsFromLastSavedDB()
        {
            // An empty registry value selects the parameterless load instead of a named file.
            string lastSavedDB = Registry.ReadKeyValueFromRegistry("IndboCore", "LastSavedDb");
            return lastSavedDB != "" ? LoadItems(lastSavedDB) : LoadItems();
        }

        public ObservableCollection<Item> LoadItemsFromCsv(string fileName)
        {
            return itemRepository.LoadItemsFromCsv(fileName);
        }

        public ObservableCollection<Item> LoadItems(string fileName)
        {
            try
            {
                return itemRepository.LoadItems(fileName);
            }
            catch (Exception ex)
            {
                // The exception is swallowed after its message is shown, and [] yields a new empty
                // ObservableCollection.
                MessageBox.Show(ex.Message);
                return [];
            }
        }

        public ObservableCollection<Item> LoadItems()
        {
            try
            {
                return itemRepository.LoadItems();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return [];
            }
        }

        public void MakeDummyItems()
        {
            itemRepository.MakeDummyItems();
        }
    }
}
