// Stand-in for the third-party fastCSV reader, which no registry serves. Splitting records into
// fields, quotes included, is handed on to CsvHelper.
using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;

public static class fastCSV
{
    /// <summary>
    /// Passes a new T and the columns of each data record to the mapper and keeps the records whose
    /// mapper returns true. A record whose mapper throws is left out and reported to onError with
    /// its number, counted from 1 without the header.
    /// </summary>
    public static List<T> ReadFile<T>(string fileName, bool hasHeader, char delimiter, Func<T, string[], bool> mapper, Action<int, Exception> onError)
        where T : new()
    {
        var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = delimiter.ToString(),
            HasHeaderRecord = hasHeader,
            BadDataFound = null
        };
        using var reader = new StreamReader(fileName);
        using var parser = new CsvParser(reader, configuration);
        var result = new List<T>();
        if (hasHeader && !parser.Read())
            return result;

        var recordNumber = 0;
        while (parser.Read())
        {
            recordNumber++;
            var item = new T();
            try
            {
                if (mapper(item, parser.Record!))
                    result.Add(item);
            }
            catch (Exception exception)
            {
                onError(recordNumber, exception);
            }
        }
        return result;
    }

    /// <summary>
    /// Throws on anything but a whole number, so the record holding it is reported.
    /// </summary>
    public static int ToInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);
}
