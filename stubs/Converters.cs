// Stand-in for the grid library that the behaviour is written against. The converters write a
// value with a format string and the helper reads a row's member; they leave out parsing text
// back into values and every other helper of the grid.
using System;
using System.Globalization;
using System.Windows.Data;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Writes a bound value as text with the format string given as the converter's parameter.
    /// </summary>
    public class DataGridBoundConverter : IValueConverter
    {
        /// <summary>
        /// Gives the value written with the format string in the culture: an IFormattable through
        /// its ToString(format, culture), anything else through ToString(). Null stays null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(parameter as string, culture);
            }
            return value == null ? null : value.ToString();
        }

        /// <summary>Not supported: the converter only writes values.</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Writes a number as text with a format string.
    /// </summary>
    public class DataGridNumericConverter : DataGridBoundConverter
    {
    }

    /// <summary>
    /// Writes a date-time as text with a format string.
    /// </summary>
    public class DataGridDateTimeConverter : DataGridBoundConverter
    {
    }

    /// <summary>
    /// Reads the values that the filters work on from the rows.
    /// </summary>
    public static class C1DataGridFilterHelper
    {
        /// <summary>
        /// Gives the value at a dotted property path of the item, read by reflection. A null on
        /// the way gives null.
        /// </summary>
        public static T GetPropertyValue<T>(object item, string path)
        {
            foreach (string name in path.Split('.'))
            {
                if (item == null)
                {
                    break;
                }
                item = item.GetType().GetProperty(name).GetValue(item, null);
            }
            return item == null ? default(T) : (T)item;
        }
    }
}
