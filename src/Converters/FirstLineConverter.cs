/*
 * One-way WPF value converter that shows only the first line of a string. Null becomes empty, a
 * non-string value throws, and text is cut before its first carriage return or line feed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Indbo.Converters
{
    public sealed class FirstLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value is not string text)
            {
                throw new InvalidOperationException("The first-line converter requires a string value.");
            }

            // Either break character ends the line, so "a\r\nb" and "a\nb" both give "a", and text
            // that starts with a newline gives an empty string.
            var newLineIndex = text.IndexOfAny(new[] { '\r', '\n' });
            return newLineIndex < 0 ? text : text.Substring(0, newLineIndex);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
