using System;
using Indbo.Models;

namespace Indbo.Api.Models;

// Data-transfer model for items exposed via the API.
public class ItemDto
{
    public int Number { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Group { get; set; }
    public int Location { get; set; }
    public string Product { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    /// <summary>
    /// Both prices travel as double, as on the domain item.
    /// </summary>
    public double Price { get; set; }
    public double PriceToday { get; set; }
    public int NumberOfItems { get; set; }
    /// <summary>
    /// Defaults to DateTime.MinValue in round-trip "o" format, so a DTO that is never filled from
    /// an item still carries a timestamp string instead of an empty one.
    /// </summary>
    public string DateSerialized { get; set; } = DateTime.MinValue.ToString("o");
    public string SerialNumber { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Note { get; set; } = string.Empty;
    public string Supplier { get; set; } = string.Empty;
    public string PictureLink { get; set; } = string.Empty;
    public string Picture2Link { get; set; } = string.Empty;
    public string DocumentLink { get; set; } = string.Empty;
    public string Weblink { get; set; } = string.Empty;
    public string Weblink2 { get; set; } = string.Empty;
    public string Weblink3 { get; set; } = string.Empty;
}

// Helper methods for converting between domain objects and DTOs.
public static class ItemDtoMapper
{
    /// <summary>
    /// There is no null check, so a null item throws NullReferenceException.
    /// </summary>
    public static ItemDto ToDto(Item item)
    {
        return new ItemDto
        {
            Number = item.Number,
            Name = item.Name,
            Group = item.Group,
            Location = item.Location,
            Product = item.Product,
            Model = item.Model,
            Price = item.Price,
            PriceToday = item.PriceToday,
            NumberOfItems = item.NumberOfItems,
            DateSerialized = item.DateSerialized,
            SerialNumber = item.SerialNumber,
            Description = item.Description,
            Note = item.Note,
            Supplier = item.Supplier,
            PictureLink = item.PictureLink,
            Picture2Link = item.Picture2Link,
            DocumentLink = item.DocumentLink,
            Weblink = item.Weblink,
            Weblink2 = item.Weblink2,
            Weblink3 = item.Weblink3
        };
    }

    public static Item ToDomain(ItemDto dto)
    {
        var item = new Item
        {
            Number = dto.Number,
            Name = dto.Name,
            Group = dto.Group,
            Location = dto.Location,
            Product = dto.Product,
            Model = dto.Model,
            Price = dto.Price,
            PriceToday = dto.PriceToday,
            NumberOfItems = dto.NumberOfItems,
            SerialNumber = dto.SerialNumber,
            Description = dto.Description,
            Note = dto.Note,
            Supplier = dto.Supplier,
            PictureLink = dto.PictureLink,
            Picture2Link = dto.Picture2Link,
            DocumentLink = dto.DocumentLink,
            Weblink = dto.Weblink,
            Weblink2 = dto.Weblink2,
            Weblink3 = dto.Weblink3
        };

        // An omitted JSON field keeps the property default, so only an explicit empty, whitespace
        // or null date reaches this check. Such a value is skipped rather than written onto the
        // item.
        if (!string.IsNullOrWhiteSpace(dto.DateSerialized))
            item.DateSerialized = dto.DateSerialized;

        return item;
    }
}
