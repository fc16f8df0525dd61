/*
 * Builds a grid of three rows and five columns, one of each kind, and sets the advanced filters
 * behaviour on it. PrintFilter then opens each column's filter through the grid and prints its
 * member path, its filter types and its value list. A fourth row is added afterwards and the
 * Number column's filter is opened again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

using C1.WPF.DataGrid;
using C1.WPF.DataGrid.Filters;

namespace Example
{
    /// <summary>
    /// A row of the example grid.
    /// </summary>
    public class Row
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public int Kind { get; set; }
        public DateTime Date { get; set; }
        public bool? Done { get; set; }
    }

    /// <summary>
    /// Sets the behaviour on a grid with one column of each kind, opens each column's filter and
    /// prints what the behaviour put in it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF controls such as the grid must be created on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The keys 1 and 2 are the values that Row.Kind holds.
            var kinds = new[] { new KeyValuePair<int, string>(1, "Fruit"), new KeyValuePair<int, string>(2, "Tool") };
            var rows = new ObservableCollection<Row>
            {
                new Row { Number = 3, Name = "Pear", Kind = 1, Date = new DateTime(2026, 3, 1), Done = true },
                new Row { Number = 1, Name = "Saw", Kind = 2, Date = new DateTime(2026, 1, 5), Done = false },
                new Row { Number = 3, Name = "Fig", Kind = 1, Date = new DateTime(2026, 3, 1), Done = null },
            };
            var grid = new C1DataGrid { ItemsSource = rows };

            var number = new DataGridNumericColumn { Binding = new Binding("Number"), Format = "N1" };
            var columns = new DataGridColumn[]
            {
                number,
                new DataGridTextColumn { Binding = new Binding("Name") },
                new DataGridComboBoxColumn { Binding = new Binding("Kind"), ItemsSource = kinds, DisplayMemberPath = "Value", SelectedValuePath = "Key" },
                new DataGridDateTimeColumn { Binding = new Binding("Date"), Format = "yyyy-MM-dd" },
                new DataGridCheckBoxColumn { Binding = new Binding("Done"), AllowNull = true },
            };

            // Set before the first OpenFilter, because the grid raises FilterLoading only on a
            // column's first open and keeps the filter that its handlers leave.
            C1AdvancedFiltersBehavior.SetAdvancedFiltersBehavior(grid, new C1AdvancedFiltersBehavior());

            foreach (DataGridColumn column in columns)
            {
                PrintFilter(grid, column);
            }

            // The Number filter is already stored, so the second open raises only FilterOpened.
            rows.Add(new Row { Number = 7, Name = "Axe", Kind = 2, Date = new DateTime(2026, 2, 9), Done = true });
            PrintFilter(grid, number);
        }

        /// <summary>
        /// Opens the column's filter and prints its member path, the types of its filters and the
        /// entries of its value list.
        /// </summary>
        private static void PrintFilter(C1DataGrid grid, DataGridColumn column)
        {
            // Throws if the filter is null or isn't a content filter that wraps a filter list.
            var filters = (DataGridFilterList)((DataGridContentFilter)grid.OpenFilter(column)).Content;
            // Single throws unless the list holds exactly one multi-value filter; key-value
            // entries print by their key.
            var entries = filters.Items.OfType<DataGridMultiValueFilter>().Single().ItemsSource.Cast<object>()
                .Select(o => o is KeyValuePair<string, object> entry ? entry.Key : o);
            // With no path set, FilterMemberPath falls back to the binding's path, such as
            // "Number".
            Console.WriteLine("{0}: {1} | {2}", column.FilterMemberPath,
                string.Join(", ", filters.Items.Select(f => f.GetType().Name)), string.Join(", ", entries));
        }
    }
}
