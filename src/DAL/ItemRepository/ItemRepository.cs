/*
 * Reads and writes the inventory items through a shared SQLite database. The items can also come
 * from legacy XML files or a semicolon-separated CSV import, and an empty database can be seeded
 * with two sample items. Loading or storing with a file name first changes which file the database
 * has active. The parameterless overloads then work on whichever file was opened or saved last.
 * The CSV import reports skipped records in a warning box. It maps each remaining row to an Item
 * whose id is its position in the file.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Xml.Serialization;
using Indbo.DAL.Sqlite;
using Indbo.Factories;
using Indbo.Models;

namespace Indbo.DAL.ItemRepository;

public class ItemRepository : IItemRepository
{
    /// <summary>
    /// The database's active file is the one every parameterless load and store works on; Open and
    /// SaveAs change which file that is.
    /// </summary>
    private readonly SqliteDatabase database;

    public ItemRepository(SqliteDatabase database)
    {
        this.database = database;
    }

    public bool StoreItems(string fileName, ObservableCollection<Item> items)
    {
        // The extension check ignores case, so "Items.DB" passes, while ".xml" or no extension
        // throws before anything is written.
        if (!string.Equals(Path.GetExtension(fileName), ".db", StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException("Indbo items can now only be saved to a SQLite .db file.");

        // Both sides are compared as full paths without regard to case, so a relative name for the
        // file already open does not trigger a copy; only a different file is created via SaveAs
        // before the items are written.
        if (!string.Equals(database.ActivePath, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase))
            database.SaveAs(fileName);

        return StoreItems(items);
    }

    public bool StoreItems(ObservableCollection<Item> items)
    {
        database.StoreItems(items);
        // The result is true whenever database.StoreItems returns without throwing.
        return true;
    }

    public ObservableCollection<Item> LoadItems(string fileName)
    {
        // The old XML format remains readable.
        if (string.Equals(Path.GetExtension(fileName), ".xml", StringComparison.OrdinalIgnoreCase))
        {
            // The XML branch reads the file directly and leaves the database's active file
            // unchanged.
            var serializer = new XmlSerializer(typeof(ObservableCollection<Item>));
            using TextReader reader = new StreamReader(fileName);
            return (ObservableCollection<Item>)serializer.Deserialize(reader);
        }

        // Opening the file makes it the active one, so later calls to StoreItems(items) and
        // LoadItems() use it.
        database.Open(fileName);
        return LoadItems();
    }

    public ObservableCollection<Item> LoadItems()
    {
        return database.LoadItems();
    }

    public ObservableCollection<Item> LoadItemsFromCsv(string fileName)
    {
        var items = new ObservableCollection<Item>();
        // A missing file yields an empty collection with no message.
        if (File.Exists(fileName))
        {
            try
            {
                var skippedRecords = new List<int>();
                // Columns 0 to 16 map in fixed order, and both prices parse with the invariant
                // culture, so "12.50" is 12.5 on any locale; records the reader reports as failing
                // are collected by number.
                var itemsAsCsvFile = fastCSV.ReadFile<ItemFromCsv>(fileName, true, ';', (item, column) =>
                {
                    item.Group = fastCSV.ToInt(column[0]);
                    item.Name = column[1];
                    item.Product = column[2];
                    item.Price = double.Parse(column[3], System.Globalization.CultureInfo.InvariantCulture);
                    item.PriceToday = double.Parse(column[4], System.Globalization.CultureInfo.InvariantCulture);
                    item.Date = column[5];
                    item.Supplier = column[6];
                    item.SerialNumber = column[7];
                    item.Description = column[8];
                    item.Address = column[9];
                    item.PictureLink = column[10];
                    item.NumberOfItems = fastCSV.ToInt(column[11]);
                    item.Location = fastCSV.ToInt(column[12]);
                    item.Weblink = column[13];
                    item.Picture2Link = column[14];
                    item.DocumentLink = column[15];
                    item.Model = column[16];
                    return true;
                }, (recordNumber, exception) => skippedRecords.Add(recordNumber));

                if (skippedRecords.Count > 0)
                {
                    // With 25 skipped records, the message lists the first 20 numbers and appends
                    // " and 5 more".
                    var skippedList = string.Join(", ", skippedRecords.Take(20));
                    var suffix = skippedRecords.Count > 20 ? $" and {skippedRecords.Count - 20} more" : "";
                    MessageBox.Show(
                        $"Skipped {skippedRecords.Count} malformed CSV record(s). Data record number(s), excluding the header: {skippedList}{suffix}.",
                        "CSV import",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }

                if (itemsAsCsvFile.Count > 0)
                {
                    var count = 0;
                    // The counter is captured by the lambda and incremented once per row, so the
                    // rows get ids 0, 1, 2 in file order.
                    items = new ObservableCollection<Item>(itemsAsCsvFile.ConvertAll(x => MapItemFromCsvToItem(count++, x)));
                }
            }
            catch (Exception ex)
            {
                // The exception is shown and then rethrown, so the caller still sees the failure.
                MessageBox.Show(ex.ToString());
                throw;
            }
        }
        return items;
    }

    private Item MapItemFromCsvToItem(int count, ItemFromCsv from)
    {
        // If the date text does not parse, itemDate keeps DateTime's default value and the row is
        // still imported.
        _ = DateTime.TryParse(from.Date, out DateTime itemDate);
        return new Item(count, from.Name, from.Group, from.Product, from.Model, itemDate, from.NumberOfItems, from.Price, from.PriceToday, from.Location, from.Supplier, from.Description, from.Address, from.SerialNumber, from.PictureLink, from.Picture2Link, from.DocumentLink, from.Weblink, "", "");
    }

    public void MakeDummyItems()
    {

        var itemsFromFile = LoadItems();
        // Seeding happens only when the active database holds no items; existing data is left
        // untouched.
        if (itemsFromFile.Count == 0)
        {

            Item item1 = ItemFactory.CreateItem(1, "Laptop 1",
                8,
                "Lenovo", "YOGA 920-13IKB",
                DateTime.ParseExact("06.09.2019 18:04", "dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture),
                1, 13000, 10000, 3,
                "Proshop Aps, Michael Drewsens Vej 2",
                "Processor Intel(R) Core(TM) i7-8550U CPU @ 1.80GHz, 1992 Mhz, 4 Core(s), 8 Logical Processor(s), OSType64BitX64,",
                "16Gb, 1Tbyte HD, 13.9 inch ",
                "system model 80Y7, serie nummer: PF0XPCQ",
                "C:/billeder/hw/YogaLaptop.jpg",
                "C:/db/kvitteringer/hw/YogaLaptop.pdf",
                "C:/Users/ZalneRio/Documents/HW/yoga920-13ikb_yoga920-13ikbglass_ug_da_201709.pdf",
                "https://www.lenovo.com/dk/",
                "https://www.notebookcheck.net/Lenovo-Yoga-920-13IKB-i7-8550U-FHD-Convertible-Review.260198.0.html",
                "https://www.lenovo.com/dk/");
            itemsFromFile.Add(item1);

            Item item2 = ItemFactory.CreateItem(2, "The Vic20",
                8,
                "Retro Games Ltd",
                "The Vic20 / model RGL005",
                DateTime.ParseExact("06.01.2020 18:04", "dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture),
                1, 899, 999, 3,
                "Elgiganten, Viby",
                "Commodore VIC 20 spilkonsollen tager dig tilbage til 1980 erne, men med moderne funktioner føjet til retro-spillene. Den er udstyret med 64 forudinstallerede spil, et HDMI-kabel til forbindelse til dit TV eller din skærm i 720p HD opløsning, samt et joystick med mikro-switches. Du kan vælge mellem 3 tilstande - VIC 20, C64 og Game Carousell. Og du kan gemme dine spilfremskridt via USB, så du ikke er nødt tl st spille frustrerende dele igen og igen.",
                "Modelnavn Commodore RGLA05.SC.61ST",
                "00002129",
                "https://retrogames.biz/app/uploads/thec64-artwork-1024x641.jpg",
                "https://retrogames.biz/app/uploads/thevic20-box-3d-1024x666.png",
                "https://retrogames.biz/thec64/support/manuals-thec64",
                "https://retrogames.biz/thevic20",
                "https://retrogames.biz/thec64/europe",
                "https://youtu.be/A28tvIHcdGg?list=TLGGKm6_LbD1zOYzMDA0MjAyMQ");
            itemsFromFile.Add(item2);
            // The two sample items are written to the database's active file.
            StoreItems(itemsFromFile);
        }
    }
}
