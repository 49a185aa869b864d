/*
 * Data-layer counterpart of the item manager contract with the same store and load overloads, but
 * without loading from the last saved database.
 */
using System.Collections.ObjectModel;
using Indbo.Models;

namespace Indbo.DAL.ItemRepository
{
    public interface IItemRepository
    {
        bool StoreItems(ObservableCollection<Item> items);
        bool StoreItems(string fileName, ObservableCollection<Item> item);
        ObservableCollection<Item> LoadItems();
        ObservableCollection<Item> LoadItems(string fileName);
        ObservableCollection<Item> LoadItemsFromCsv(string fileName);
        void MakeDummyItems();
    }
}
