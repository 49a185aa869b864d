/*
 * Holds one imported row in plain public fields. Date stays raw text, and the fields match Item's
 * only partly: Address is present, while Number, Note, Weblink2 and Weblink3 are not.
 */
namespace Indbo.Models
{
    public class ItemFromCsv
    {
        public int Group;
        public string Name;
        public string Product;
        public double Price;
        public double PriceToday;
        public string Date;
        public string Supplier;
        public string SerialNumber;
        public string Description;
        public string Address;
        public string PictureLink;
        public int NumberOfItems;
        public int Location;
        public string Weblink;
        public string Picture2Link;
        public string DocumentLink;
        public string Model;
    }
}
