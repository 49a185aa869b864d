/*
 * Holds one inventory record whose property setters each store the value and then raise a change
 * notification through Caliburn.Micro's PropertyChangedBase, so bound views refresh. The same
 * properties drive XmlSerializer, which maps each one to a named element. GroupAsText and
 * LocationAsText are left out of XML and are only ever filled by an outside caller. The date is
 * written and read through the string property DateSerialized in round-trip format; Date itself is
 * hidden from both the XML and System.Text.Json serializers.
 */
using System;

using Caliburn.Micro;

using System.Xml;
using System.Xml.Serialization;
using System.Text.Json.Serialization;

namespace Indbo.Models
{
    public class Item : PropertyChangedBase
    {
        private int number;
        private string name;
        private int group;
        private string groupAsText;
        private string product;
        private string model;
        private double price;
        private double priceToday;
        private int numberOfItems;
        private int location;
        private string locationAsText;
        private DateTime date;
        private string serialNumber;
        private string description;
        private string note;
        private string supplier;
        private string pictureLink;
        private string picture2Link;
        private string documentLink;
        private string weblink;
        private string weblink2;
        private string weblink3;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor: it creates an empty Item and
        /// then fills it through the property setters.
        /// </summary>
        public Item() { }

        /// <summary>
        /// Every value goes through its property, so constructing an Item raises a change
        /// notification for each one. Group and Location also notify their text properties, which
        /// stay null here because no text is ever passed in.
        /// </summary>
        public Item(int number, string name, int group, string product, string model, DateTime date, int numberOfItems, double price
            , double priceToday, int location, string supplier, string description, string note, string serialNumber, string pictureLink
            , string picture2Link, string documentLink, string weblink, string weblink2, string weblink3) 
        {
            Model = model;
            Number = number;
            Name = name;
            Group = group;
            Product = product;
            Date = date;
            NumberOfItems = numberOfItems;
            Price = price;
            PriceToday = priceToday;
            Location = location;
            Supplier = supplier;
            Description = description;
            Note = note;
            SerialNumber = serialNumber;
            PictureLink = pictureLink;
            Picture2Link = picture2Link;
            DocumentLink = documentLink;
            Weblink = weblink;
            Weblink2 = weblink2;
            Weblink3 = weblink3;
        }

        [XmlElement("Number")]
        public int Number
        {
            get => number;
            set
            {
                number = value;
                NotifyOfPropertyChange(() => Number);
            }
        }

        [XmlElement("Name")]
        public string Name
        {
            get => name;
            set
            {
                name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }
        
        [XmlElement("Group")]
        public int Group
        {
            get => group;
            set
            {
                // Views bound to GroupAsText are told to re-read it, but this setter does not
                // change groupAsText, so the text stays stale until a caller assigns a matching
                // value.
                group = value;
                NotifyOfPropertyChange(() => Group);
                NotifyOfPropertyChange(() => GroupAsText);
            }
        }

        /// <summary>
        /// Display text is not persisted, so after XML deserialization it is null until it is set
        /// again.
        /// </summary>
        [XmlIgnore]
        public string GroupAsText
        {
            get => groupAsText;
            set
            {
                groupAsText = value;
                NotifyOfPropertyChange(() => GroupAsText);
            }
        }

        [XmlElement("Product")]
        public string Product
        {
            get => product;
            set
            {
                product = value;
                NotifyOfPropertyChange(() => Product);
            }
        }

        [XmlElement("Model")]
        public string Model
        {
            get => model;
            set
            {
                model = value;
                NotifyOfPropertyChange(() => Model);
            }
        }
        
        [XmlElement("Price")]
        public double Price
        {
            get => price;
            set
            {
                price = value;
                NotifyOfPropertyChange(() => Price);
            }
        }

        /// <summary>
        /// The element name "PriceToDay" differs in case from the property name. XML element
        /// matching is case-sensitive, so changing either name breaks reading files already saved.
        /// </summary>
        [XmlElement("PriceToDay")]
        public double PriceToday
        {
            get => priceToday;
            set
            {
                priceToday = value;
                NotifyOfPropertyChange(() => PriceToday);
            }
        }

        [XmlElement("NumberOfItems")]
        public int NumberOfItems
        {
            get => numberOfItems;
            set
            {
                numberOfItems = value;
                NotifyOfPropertyChange(() => NumberOfItems);
            }
        }

        [XmlElement("Location")]
        public int Location
        {
            get => location;
            set
            {
                // As with Group, LocationAsText is announced as changed but keeps its old value
                // until a caller sets it.
                location = value;
                NotifyOfPropertyChange(() => Location);
                NotifyOfPropertyChange(() => LocationAsText);
            }
        }

        [XmlIgnore]
        public string LocationAsText
        {
            get => locationAsText;
            set
            {
                locationAsText = value;
                NotifyOfPropertyChange(() => LocationAsText);
            }
        }

        /// <summary>
        /// Date is never serialized directly; DateSerialized carries it in both XML and JSON.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public DateTime Date
        {
            get => date;
            set
            {
                date = value;
                NotifyOfPropertyChange(() => Date);
            }
        }

        /// <summary>
        /// Only XmlIgnore is missing from this property, so System.Text.Json also writes the date,
        /// under the name DateSerialized.
        /// </summary>
        [XmlElement("Date")]
        public string DateSerialized
        {
            // The "o" format writes the full date and time with fractional seconds and a Kind or
            // offset marker, so the value can be parsed back exactly.
            get => Date.ToString("o");

            // A null value throws ArgumentNullException and malformed text throws FormatException,
            // which fails the whole deserialization. Without DateTimeStyles.RoundtripKind, text
            // that carries a UTC or offset marker is converted to local time on parsing.
            set => Date = DateTime.Parse(value);
        }

        [XmlElement("SerialNumber")]
        public string SerialNumber
        {
            get => serialNumber;

            set
            {
                serialNumber = value;
                NotifyOfPropertyChange(() => SerialNumber);
            }
        }

        [XmlElement("Description")]
        public string Description
        {
            get => description;

            set
            {
                description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }

        [XmlElement("Note")]
        public string Note
        {
            get => note;

            set
            {
                note = value;
                NotifyOfPropertyChange(() => Note);
            }
        }

        [XmlElement("Supplier")]
        public string Supplier
        {
            get => supplier;
            set
            {
                supplier = value;
                NotifyOfPropertyChange(() => Supplier);
            }
        }


        [XmlElement("PictureLink")]
        public string PictureLink
        {
            get => pictureLink;
            set
            {
                pictureLink = value;
                NotifyOfPropertyChange(() => PictureLink);
            }
        }

        [XmlElement("Picture2Link")]
        public string Picture2Link
        {
            get => picture2Link;
            set
            {
                picture2Link = value;
                NotifyOfPropertyChange(() => Picture2Link);
            }
        }

        [XmlElement("DocumentLink")]
        public string DocumentLink
        {
            get => documentLink; 
            set
            {
                documentLink = value;
                NotifyOfPropertyChange(() => DocumentLink);
            } 
        }

        /// <summary>
        /// The element is named "WebLink" while the property is Weblink; the same case-sensitivity
        /// applies here as for PriceToDay.
        /// </summary>
        [XmlElement("WebLink")]
        public string Weblink
        {
            get => weblink;
            set
            {
                weblink = value;
                NotifyOfPropertyChange(() => Weblink);
            }
        }

        [XmlElement("WebLink2")]
        public string Weblink2
        {
            get => weblink2;
            set
            {
                weblink2 = value;
                NotifyOfPropertyChange(() => Weblink2);
            }
        }

        [XmlElement("WebLink3")]
        public string Weblink3
        {
            get => weblink3;
            set
            {
                weblink3 = value;
                NotifyOfPropertyChange(() => Weblink3);
            }
        }

    }
}
