/*
 * Builds an HTML table of items, as an extension on a list, with columns switched on by the report
 * definition's Show flags. The header and each row test the same flags in the same order, so the
 * cells line up under their headings. Text fields are HTML-encoded, while numbers and dates are
 * inserted as formatted. An empty list produces a table with only the header row, followed by a
 * small style block.
 */
using System.Net;
using Indbo.Models;
using Indbo.ViewModels;

/// <summary>
/// Represent a static class of extension methods
/// </summary>
public static class HTMLTableHelper
{
    /// <summary>
    /// HtmlEncode returns null unchanged, so ?? turns a null value into an empty cell. Encoding
    /// also escapes quotes, which matters here because this output is placed inside attribute
    /// values. For example, a value of A&amp;"B" becomes A&amp;amp;&amp;quot;B&amp;quot;.
    /// </summary>
    private static string Html(object? value) => WebUtility.HtmlEncode(value?.ToString()) ?? string.Empty;

    public static string GetHtmlTable(this List<Item> data, DefineHtmlReportViewModel defineReport)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("<table align='center' border='1' class='xmlTable'>\r\n");

        // ------------------------------ make the header
        string header = defineReport.ShowNumber ? "<th>Nummer</th>" : "";
        // Only the date heading carries the column-width class, which the style block at the end
        // sets to 50px.
        header += defineReport.ShowDate ? "<th class='column-width'>Dato</th>" : "";
        header += defineReport.ShowName ? "<th>Navn</th>" : ""; 
        header += defineReport.ShowProduct ? "<th>Fabrikat</th>" : ""; 
        header += defineReport.ShowModel ? "<th>Type/Model</th>" : ""; 
        header += defineReport.ShowPrice ? "<th>Pris</th>" : ""; 
        header += defineReport.ShowPriceToDay ? "<th>Vurdering</th>" : "";
        header += defineReport.ShowNumberOfItems ? "<th>Antal</th>" : "";
        header += defineReport.ShowPicture ? "<th>billede</th>" : "";
        header += defineReport.ShowPictureLink ? "<th>Link til billede</th>" : "";
        header += defineReport.ShowPicture2 ? "<th>billede2</th>" : "";
        header += defineReport.ShowPicture2Link ? "<th>Link til billede2</th>" : "";
        header += defineReport.ShowGroup ? "<th>Gruppe</th>" : ""; 
        header += defineReport.ShowLocation ? "<th>Lokale</th>" : ""; 
        header += defineReport.ShowSerialNumber ? "<th>Serie nummer</th>" : "";
        header += defineReport.ShowDescription ? "<th>Beskrivelse</th>" : "";
        header += defineReport.ShowNote ? "<th>Note</th>" : "";
        header += defineReport.ShowSupplier ? "<th>Leverandør</th>" : "";
        header += defineReport.ShowLink ? "<th>Link</th>" : "";
        header += defineReport.ShowLink2 ? "<th>Link2</th>" : "";
        header += defineReport.ShowLink3 ? "<th>Link3</th>" : "";
        // Any column added here must be added in the same position in the row code below, or cells
        // will shift under the wrong headings.
        sb.AppendLine("<tr>" + header + "</tr>");

        // ------------------------------ make the rows
        string line;
        foreach (var p in data)
        {
            sb.AppendLine("<tr>");
            // Numbers and prices are interpolated without encoding, using the current culture's
            // formatting.
            line = defineReport.ShowNumber ? $"<td>{p.Number}</td>" : "";
            // ToShortDateString follows the current culture, for example 05-03-2024 under da-DK.
            line += defineReport.ShowDate ? $"<td>" + p.Date.ToShortDateString() + "</td>" : "";
            line += defineReport.ShowName ? "<td>" + Html(p.Name) + "</td>" : "";
            line += defineReport.ShowProduct ? "<td>" + Html(p.Product) + "</td>" : "";
            line += defineReport.ShowModel ? "<td>" + Html(p.Model) + "</td>" : "";
            line += defineReport.ShowPrice ? $"<td style=\"text-align: right;\">{p.Price}</td>" : "";
            line += defineReport.ShowPriceToDay ? $"<td style=\"text-align: right;\">{p.PriceToday}</td>" : "";
            line += defineReport.ShowNumberOfItems ? $"<td>{p.NumberOfItems}</td>" : "";
            // The clickable link and the 48×48 thumbnail both use PictureLink.
            line += defineReport.ShowPicture ? $"<td><a href=\"{Html(p.PictureLink)}\"><image src=\"{Html(p.PictureLink)}\" alt=\"{Html(p.PictureLink)}\" width=\"48\" height=\"48\"/></a></td>" : "";
            line += defineReport.ShowPictureLink ? $"<td><a href=\"{Html(p.PictureLink)}\">{Html(p.PictureLink)}</a></td>" : " ";
            line += defineReport.ShowPicture2 ? $"<td><a href=\"{Html(p.Picture2Link)}\"><image src=\"{Html(p.Picture2Link)}\" alt=\"{Html(p.Picture2Link)}\" width=\"48\" height=\"48\"/></a></td>" : "";
            line += defineReport.ShowPicture2Link ? $"<td><a href=\"{Html(p.Picture2Link)}\">{Html(p.Picture2Link)}</a></td>" : " ";
            line += defineReport.ShowGroup ? "<td>" + Html(p.GroupAsText) + "</td>" : ""; 
            line += defineReport.ShowLocation ? "<td>" + Html(p.LocationAsText) + "</td>" : "";
            line += defineReport.ShowSerialNumber ? "<td>" + Html(p.SerialNumber) + "</td>" : "";
            line += defineReport.ShowDescription ? "<td>" + Html(p.Description) + "</td>" : "";
            line += defineReport.ShowNote ? "<td>" + Html(p.Note) + "</td>" : "";
            line += defineReport.ShowSupplier ? "<td>" + Html(p.Supplier) + "</td>" : "";
            line += defineReport.ShowLink ? $"<td><a href=\"{Html(p.Weblink)}\">{Html(p.Weblink)}</a></td>" : "";
            line += defineReport.ShowLink2 ? $"<td><a href=\"{Html(p.Weblink2)}\">{Html(p.Weblink2)}</a></td>" : "";
            line += defineReport.ShowLink3 ? $"<td><a href=\"{Html(p.Weblink3)}\">{Html(p.Weblink3)}</a></td>" : "";
            // All the cells of a row are written as a single line between the opening and closing
            // row tags.
            sb.AppendLine(line);
            sb.AppendLine("</tr>");
        }

        sb.AppendLine("</table>");

        // The style block comes after the table. Browsers apply a style element wherever it
        // appears.
        sb.AppendLine("<style>");
        sb.AppendLine(".column-width { width: 50px; }");
        sb.AppendLine("</style>");

        return sb.ToString();
    }
}
