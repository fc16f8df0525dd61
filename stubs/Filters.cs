// Stand-in for the grid library that the behaviour is written against. The filters are controls
// that hold what the behaviour sets on them; they leave out drawing, input and the filtering of
// rows, which is the grid's own work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.DateTimeEditors
{
    /// <summary>
    /// Whether a date-time picker edits dates or dates and times.
    /// </summary>
    public enum C1DateTimePickerEditMode
    {
        Date,
        DateTime,
    }
}

namespace C1.WPF.DataGrid
{
    using C1.WPF.DateTimeEditors;

    /// <summary>
    /// A column's whole filter, as the grid's filter events carry it.
    /// </summary>
    public interface IDataGridFilter
    {
    }

    /// <summary>
    /// One filter in a <see cref="DataGridFilterList"/>.
    /// </summary>
    public interface IDataGridFilterUnity
    {
    }

    /// <summary>
    /// The brushes that every filter control takes from its grid.
    /// </summary>
    public abstract class DataGridFilterControl : Control
    {
        /// <summary>The brush of an element under the mouse.</summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(DataGridFilterControl));

        /// <summary>The brush of a pressed element.</summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(DataGridFilterControl));

        /// <summary>The brush of a focused element.</summary>
        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(DataGridFilterControl));

        /// <summary>The background of a selected element.</summary>
        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(DataGridFilterControl));

        /// <summary>The background of an input box.</summary>
        public static readonly DependencyProperty InputBackgroundProperty = DependencyProperty.Register("InputBackground", typeof(Brush), typeof(DataGridFilterControl));

        /// <summary>The foreground of an input box.</summary>
        public static readonly DependencyProperty InputForegroundProperty = DependencyProperty.Register("InputForeground", typeof(Brush), typeof(DataGridFilterControl));
    }

    /// <summary>
    /// A column's filter that wraps other content, such as a <see cref="DataGridFilterList"/>.
    /// </summary>
    public class DataGridContentFilter : DataGridFilterControl, IDataGridFilter
    {
        /// <summary>The wrapped content.</summary>
        public object Content { get; set; }
    }

    /// <summary>
    /// Filters stacked one above the other.
    /// </summary>
    public class DataGridFilterList : DataGridFilterControl
    {
        /// <summary>The filters, in stacking order.</summary>
        public List<IDataGridFilterUnity> Items { get; set; }
    }

    /// <summary>
    /// Compares numbers with a typed value.
    /// </summary>
    public class DataGridNumericFilter : DataGridFilterControl, IDataGridFilterUnity
    {
        /// <summary>The format string of the typed value.</summary>
        public string Format { get; set; }
    }

    /// <summary>
    /// Matches text with a typed value.
    /// </summary>
    public class DataGridTextFilter : DataGridFilterControl, IDataGridFilterUnity
    {
    }

    /// <summary>
    /// Matches typed text with the shown member of a lookup list.
    /// </summary>
    public class DataGridComboBoxTextFilter : DataGridTextFilter
    {
        /// <summary>The lookup list.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DataGridMultiValueFilter.ItemsSourceProperty.AddOwner(typeof(DataGridComboBoxTextFilter));

        /// <summary>The member of a lookup item that is shown.</summary>
        public static readonly DependencyProperty DisplayMemberPathProperty = DataGridMultiValueFilter.DisplayMemberPathProperty.AddOwner(typeof(DataGridComboBoxTextFilter));

        /// <summary>The member of a lookup item that is matched with the rows.</summary>
        public static readonly DependencyProperty ValueMemberPathProperty = DataGridMultiValueFilter.ValueMemberPathProperty.AddOwner(typeof(DataGridComboBoxTextFilter));
    }

    /// <summary>
    /// Offers a list of values to pick from.
    /// </summary>
    public class DataGridMultiValueFilter : DataGridFilterControl, IDataGridFilterUnity
    {
        /// <summary>Identifies the <see cref="ItemsSource"/> dependency property.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataGridMultiValueFilter));

        /// <summary>Identifies the <see cref="DisplayMemberPath"/> dependency property.</summary>
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(DataGridMultiValueFilter));

        /// <summary>Identifies the <see cref="ValueMemberPath"/> dependency property.</summary>
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register("ValueMemberPath", typeof(string), typeof(DataGridMultiValueFilter));

        /// <summary>The values offered.</summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The member of an offered item that is shown.</summary>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        /// <summary>The member of an offered item that is matched with the rows.</summary>
        public string ValueMemberPath
        {
            get { return (string)GetValue(ValueMemberPathProperty); }
            set { SetValue(ValueMemberPathProperty, value); }
        }
    }

    /// <summary>
    /// Compares dates, or dates and times, with a picked value.
    /// </summary>
    public class DataGridDateTimeFilter : DataGridFilterControl, IDataGridFilterUnity
    {
        /// <summary>The format of the date part.</summary>
        public string DateFormat { get; set; }

        /// <summary>The format of the time part.</summary>
        public string TimeFormat { get; set; }

        /// <summary>The first day of the week in the picker's calendar.</summary>
        public DayOfWeek FirstDayOfWeek { get; set; }

        /// <summary>Whether the picker edits dates or dates and times.</summary>
        public C1DateTimePickerEditMode EditMode { get; set; }
    }

    /// <summary>
    /// Matches a check box state.
    /// </summary>
    public class DataGridCheckBoxFilter : DataGridFilterControl, IDataGridFilterUnity
    {
        /// <summary>Whether null can be picked besides true and false.</summary>
        public bool IsThreeState { get; set; }
    }
}
