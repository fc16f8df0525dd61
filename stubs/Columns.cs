// Stand-in for the grid library that the behaviour is written against. The columns hold the
// settings that the behaviour reads; they leave out cells, editing, sorting and layout.
using System;
using System.Collections;
using System.Windows.Data;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// How a date-time column edits its values.
    /// </summary>
    public enum DataGridDateTimeColumnEditMode
    {
        Date,
        DateTime,
    }

    /// <summary>
    /// A grid column bound to a member of the rows.
    /// </summary>
    public class DataGridColumn
    {
        private string _filterMemberPath;

        /// <summary>The binding of the column's cells to a row.</summary>
        public Binding Binding { get; set; }

        /// <summary>
        /// The member path that the column's filter reads: the one set here, else the path of
        /// <see cref="Binding"/>.
        /// </summary>
        public string FilterMemberPath
        {
            get { return _filterMemberPath ?? (Binding != null ? Binding.Path.Path : null); }
            set { _filterMemberPath = value; }
        }

        /// <summary>The format string of the column's values.</summary>
        public string Format { get; set; }
    }

    /// <summary>
    /// A column of numbers.
    /// </summary>
    public class DataGridNumericColumn : DataGridColumn
    {
    }

    /// <summary>
    /// A column of text.
    /// </summary>
    public class DataGridTextColumn : DataGridColumn
    {
    }

    /// <summary>
    /// A column whose values are keys into a lookup list.
    /// </summary>
    public class DataGridComboBoxColumn : DataGridColumn
    {
        /// <summary>The lookup list.</summary>
        public IEnumerable ItemsSource { get; set; }

        /// <summary>The member of a lookup item that is shown.</summary>
        public string DisplayMemberPath { get; set; }

        /// <summary>The member of a lookup item that is stored in the row.</summary>
        public string SelectedValuePath { get; set; }
    }

    /// <summary>
    /// A column of dates, or dates and times.
    /// </summary>
    public class DataGridDateTimeColumn : DataGridColumn
    {
        /// <summary>The format of the date part.</summary>
        public string DateFormat { get; set; }

        /// <summary>The format of the time part.</summary>
        public string TimeFormat { get; set; }

        /// <summary>The first day of the week in the column's calendar.</summary>
        public DayOfWeek FirstDayOfWeek { get; set; }

        /// <summary>Whether the column edits dates or dates and times.</summary>
        public DataGridDateTimeColumnEditMode EditMode { get; set; }
    }

    /// <summary>
    /// A column of check boxes.
    /// </summary>
    public class DataGridCheckBoxColumn : DataGridColumn
    {
        /// <summary>Creates the column with its default texts.</summary>
        public DataGridCheckBoxColumn()
        {
            CheckedText = "Checked";
            UncheckedText = "Unchecked";
            UndefinedText = "Undefined";
        }

        /// <summary>Whether a cell may hold null besides true and false.</summary>
        public bool AllowNull { get; set; }

        /// <summary>The text of a true value.</summary>
        public string CheckedText { get; set; }

        /// <summary>The text of a false value.</summary>
        public string UncheckedText { get; set; }

        /// <summary>The text of a null value.</summary>
        public string UndefinedText { get; set; }
    }
}
