/*
 * Builds an Item by passing all twenty arguments straight to its constructor in the same order;
 * the documentation argument becomes Item.DocumentLink.
 */
using Indbo.Models;

namespace Indbo.Factories
{
    public class ItemFactory
    {
        public static Item CreateItem(int number, string name, int group, string product, string model, System.DateTime date, int numberOfItems, double price
            , double priceToday, int location, string supplier, string description, string note, string serialNumber, string pictureLink
            , string picture2Link, string documentation, string weblink, string weblink2, string weblink3)
        {
            // Many arguments share the string type, so two swapped positions here still compile
            // but store values in the wrong properties.
            return new Item(number, name, group, product, model, date, numberOfItems, price, priceToday, location, supplier, description, note, serialNumber, pictureLink, picture2Link, documentation, weblink, weblink2, weblink3);
        }
    }
}
