// Stand-in for the grid library that the behaviour is written against. The grid keeps its rows
// and brushes and raises the filter events when a program opens a column's filter; it leaves out
// drawing, columns, cells, editing and the filtering of rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// A grid's rows and brushes, and the host's part in opening a column's filter.
    /// </summary>
    public class C1DataGrid : Control
    {
        #region ** fields

        /// <summary>Identifies the <see cref="ItemsSource"/> dependency property.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(C1DataGrid));

        /// <summary>Identifies the <see cref="MouseOverBrush"/> dependency property.</summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1DataGrid));

        /// <summary>Identifies the <see cref="PressedBrush"/> dependency property.</summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1DataGrid));

        /// <summary>Identifies the <see cref="SelectedBackground"/> dependency property.</summary>
        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1DataGrid));

        /// <summary>Identifies the <see cref="RowBackground"/> dependency property.</summary>
        public static readonly DependencyProperty RowBackgroundProperty = DependencyProperty.Register("RowBackground", typeof(Brush), typeof(C1DataGrid));

        /// <summary>Identifies the <see cref="RowForeground"/> dependency property.</summary>
        public static readonly DependencyProperty RowForegroundProperty = DependencyProperty.Register("RowForeground", typeof(Brush), typeof(C1DataGrid));

        /// <summary>
        /// The filter that FilterLoading left for each column opened so far.
        /// </summary>
        private readonly Dictionary<DataGridColumn, IDataGridFilter> _filters = new Dictionary<DataGridColumn, IDataGridFilter>();

        #endregion

        #region ** properties

        /// <summary>The grid's rows.</summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The brush of an element under the mouse.</summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>The brush of a pressed element.</summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        /// <summary>The background of a selected element.</summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        /// <summary>The background of a row.</summary>
        public Brush RowBackground
        {
            get { return (Brush)GetValue(RowBackgroundProperty); }
            set { SetValue(RowBackgroundProperty, value); }
        }

        /// <summary>The foreground of a row.</summary>
        public Brush RowForeground
        {
            get { return (Brush)GetValue(RowForegroundProperty); }
            set { SetValue(RowForegroundProperty, value); }
        }

        #endregion

        #region ** events

        /// <summary>
        /// Raised the first time a column's filter opens, with a null Value. The Value that the
        /// handlers leave is the column's filter from then on.
        /// </summary>
        public event EventHandler<DataGridColumnEditableValueEventArgs<IDataGridFilter>> FilterLoading;

        /// <summary>Raised each time a column's filter opens, with that filter.</summary>
        public event EventHandler<DataGridColumnValueEventArgs<IDataGridFilter>> FilterOpened;

        #endregion

        #region ** methods

        /// <summary>
        /// Does what the grid does when a column's filter button is pressed: loads the column's
        /// filter the first time, then raises FilterOpened with it.
        /// </summary>
        public IDataGridFilter OpenFilter(DataGridColumn column)
        {
            IDataGridFilter filter;
            if (!_filters.TryGetValue(column, out filter))
            {
                var loading = new DataGridColumnEditableValueEventArgs<IDataGridFilter>(column, null);
                FilterLoading?.Invoke(this, loading);
                filter = _filters[column] = loading.Value;
            }
            FilterOpened?.Invoke(this, new DataGridColumnValueEventArgs<IDataGridFilter>(column, filter));
            return filter;
        }

        #endregion
    }

    /// <summary>
    /// The column and value of a grid event.
    /// </summary>
    public class DataGridColumnValueEventArgs<T> : EventArgs
    {
        /// <summary>Creates the arguments for a column and its value.</summary>
        public DataGridColumnValueEventArgs(DataGridColumn column, T value)
        {
            Column = column;
            Value = value;
        }

        /// <summary>The column that the event is about.</summary>
        public DataGridColumn Column { get; private set; }

        /// <summary>The column's value.</summary>
        public T Value { get; protected set; }
    }

    /// <summary>
    /// The column and value of a grid event whose handlers may replace the value.
    /// </summary>
    public class DataGridColumnEditableValueEventArgs<T> : DataGridColumnValueEventArgs<T>
    {
        /// <summary>Creates the arguments for a column and its value.</summary>
        public DataGridColumnEditableValueEventArgs(DataGridColumn column, T value)
            : base(column, value)
        {
        }

        /// <summary>The column's value, which a handler may set.</summary>
        public new T Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }
    }
}
