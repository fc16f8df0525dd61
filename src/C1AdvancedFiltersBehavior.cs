/*
 * Replaces the default column filters of a C1DataGrid with composite filters that combine several
 * filter parts per column. Setting the attached property on a grid runs the change callback. The
 * callback detaches any previous behavior instance and then attaches the new one, which subscribes
 * to the grid's FilterLoading and FilterOpened events. On FilterLoading, numeric, combo box, text,
 * date-time and checkbox columns each receive a DataGridContentFilter that wraps a
 * DataGridFilterList. The sub-filters in that list get their brushes from the grid. On
 * FilterOpened, the distinct-value lists inside such a composite are re-read from their bindings,
 * so they match the data at the moment the filter is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using C1.WPF.DataGrid;
using System.Linq.Expressions;

namespace C1.WPF.DataGrid.Filters
{
    public class C1AdvancedFiltersBehavior : DependencyObject
    {
        #region ** fields

        /// <summary>
        /// Attached property that carries one behavior instance per grid. Attaching happens only
        /// through this property's change callback, which calls OnDetaching on the old value before
        /// OnAttached on the new one, so the old instance stops reacting to the grid's filter
        /// events before the new one starts.
        /// </summary>
        public static readonly DependencyProperty AdvancedFiltersBehaviorProperty = DependencyProperty.RegisterAttached(
            "AdvancedFiltersBehavior", typeof(C1AdvancedFiltersBehavior), typeof(C1AdvancedFiltersBehavior), 
            new PropertyMetadata(null, new PropertyChangedCallback((d, a) =>
            {
                // The old instance is unhooked first, while its AssociatedObject still points to
                // the grid it subscribed to; the -= calls in OnDetaching must reach that same grid
                // to remove the handlers.
                if (a.OldValue != null)
                {
                    C1AdvancedFiltersBehavior bh = (C1AdvancedFiltersBehavior)a.OldValue;
                    bh.OnDetaching();
                    bh.AssociatedObject = d as C1DataGrid;
                }
                if (a.NewValue != null)
                {
                    // The target must be a C1DataGrid: the cast yields null for any other element,
                    // and OnAttached subscribes to events through AssociatedObject.
                    C1AdvancedFiltersBehavior bh = (C1AdvancedFiltersBehavior)a.NewValue;
                    bh.AssociatedObject = d as C1DataGrid;
                    bh.OnAttached();
                }
            })));
        #endregion

        #region ** properties

        /// <summary>
        /// Grid whose filter events this instance handles, and the source object for every brush
        /// and ItemsSource binding created in the event handlers. It holds one grid, so an instance
        /// serves one grid at a time.
        /// </summary>
        private C1DataGrid AssociatedObject
        {
            get;
            set;
        }

        #endregion

        #region ** methods

        /// <summary>
        /// Subscribes the two handlers. They are instance methods, so OnDetaching can remove
        /// exactly these delegates later with -=.
        /// </summary>
        private void OnAttached()
        {
            this.AssociatedObject.FilterLoading += AssociatedObject_FilterLoading;
            this.AssociatedObject.FilterOpened += AssociatedObject_FilterOpened;
        }

        /// <summary>
        /// Mirror of OnAttached. It must name the same handlers and the same grid, otherwise the
        /// grid keeps a reference to this instance and keeps calling it.
        /// </summary>
        private void OnDetaching()
        {
            this.AssociatedObject.FilterLoading -= AssociatedObject_FilterLoading;
            this.AssociatedObject.FilterOpened -= AssociatedObject_FilterOpened;
        }

        /// <summary>
        /// Static Get accessor that lets the attached property be read from XAML or code on a
        /// C1DataGrid.
        /// </summary>
        public static C1AdvancedFiltersBehavior GetAdvancedFiltersBehavior(C1DataGrid obj)
        {
            return (C1AdvancedFiltersBehavior)obj.GetValue(C1AdvancedFiltersBehavior.AdvancedFiltersBehaviorProperty);
        }

        /// <summary>
        /// Static Set accessor. Storing a value here is what triggers the change callback and thus
        /// attaching.
        /// </summary>
        public static void SetAdvancedFiltersBehavior(C1DataGrid obj, C1AdvancedFiltersBehavior value)
        {
            obj.SetValue(C1AdvancedFiltersBehavior.AdvancedFiltersBehaviorProperty, value);
        }

        #endregion

        #region ** eventhandlers

        /// <summary>
        /// Runs each time a column filter is opened. It acts only when the filter has the shape
        /// CreateContainer builds, a DataGridContentFilter whose Content is a DataGridFilterList;
        /// any other filter is left untouched. For each multi-value part, UpdateTarget pulls the
        /// ItemsSource binding again, so the converter built in FilterLoading rebuilds the distinct
        /// value list from the current rows or combo items instead of the values present when the
        /// filter was first loaded.
        /// </summary>
        void AssociatedObject_FilterOpened(object sender, DataGridColumnValueEventArgs<IDataGridFilter> e)
        {
            DataGridContentFilter contentFilter = (e.Value as DataGridContentFilter);

            if (contentFilter != null)
            {
                DataGridFilterList filterList = contentFilter.Content as DataGridFilterList;

                if (filterList != null)
                {
                    // Only DataGridMultiValueFilter items are refreshed; the text, numeric,
                    // date-time and checkbox parts keep their state.
                    foreach (IDataGridFilterUnity filter in filterList.Items)
                    {
                        DataGridMultiValueFilter mvfilter = filter as DataGridMultiValueFilter;

                        if (mvfilter != null)
                        {
                            // UpdateTarget re-evaluates source to target, which re-runs the
                            // binding converter; the user's current selection in the other parts
                            // is not touched by this call.
                            mvfilter.GetBindingExpression(DataGridMultiValueFilter.ItemsSourceProperty).UpdateTarget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a composite filter for the column being loaded. The column type tests run in
        /// order and the first match wins. A column that matches none of them keeps whatever filter
        /// the grid already placed in e.Value. Each branch gets an empty list and its wrapper from
        /// CreateContainer, fills the list with type-specific parts, and hands the wrapper back
        /// through e.Value.
        /// </summary>
        void AssociatedObject_FilterLoading(object sender, DataGridColumnEditableValueEventArgs<IDataGridFilter> e)
        {
            if (e.Column is DataGridNumericColumn)
            {
                DataGridNumericColumn numericColumn = e.Column as DataGridNumericColumn;

                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                // filtersContainer starts empty; its Items are assigned at the end of the branch,
                // and filter is the wrapper that is returned to the grid.
                CreateContainer(out filtersContainer, out filter);    //common part

                // Format is copied once from the column, not bound, so a later change to the
                // column's Format does not reach this filter until it is loaded again.
                DataGridNumericFilter numericFilter = new DataGridNumericFilter()
                {
                    Format = numericColumn.Format,
                };
                // Each lambda picks the grid property that supplies the value, so the part follows
                // the grid's look. FocusBrush and SelectedBackground both come from the grid's
                // SelectedBackground, and the input area uses the row colours.
                numericFilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                numericFilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                numericFilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                numericFilter.SetBinding(DataGridNumericFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                numericFilter.SetBinding(DataGridNumericFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                numericFilter.SetBinding(DataGridNumericFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                numericFilter.SetBinding(DataGridNumericFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
                numericFilter.SetBinding(DataGridNumericFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                numericFilter.SetBinding(DataGridNumericFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                DataGridTextFilter textFilter = new DataGridTextFilter();
                textFilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                textFilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                textFilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                DataGridMultiValueFilter listFilter = new DataGridMultiValueFilter();
                // One converter instance per loaded filter, captured by the ItemsSource converter
                // lambda below and reused on every re-evaluation, including the refreshes
                // triggered by FilterOpened.
                DataGridNumericConverter numericConverter = new DataGridNumericConverter();
                // These paths match the KeyValuePair built by the converter: Key holds the
                // formatted display text and Value holds the raw cell value used for matching.
                listFilter.DisplayMemberPath = "Key";
                listFilter.ValueMemberPath = "Value";
                // Binds to the grid's ItemsSource and turns the rows into a distinct, sorted list
                // of this column's values. Example: rows whose FilterMemberPath values are 3, 1, 3
                // give Distinct 3, 1, then OrderBy gives 1, 3, and the result is the pairs ("1",
                // 1) and ("3", 3), formatted with the column Format under
                // CultureInfo.CurrentCulture rather than the binding's culture argument.
                listFilter.SetBinding(DataGridMultiValueFilter.ItemsSourceProperty, new Binding("ItemsSource")
                {
                    Source = AssociatedObject,
                    Converter = CustomConverter.Create(
                    (value, type, parameter, culture) =>
                    {
                        // A value that is not enumerable, such as a null ItemsSource, is passed
                        // through unchanged.
                        if (value is System.Collections.IEnumerable)
                        {
                            // The query is lazy and runs when the filter enumerates it. OrderBy on
                            // object uses the default comparer, so the values must be mutually
                            // comparable; mixed types with no common comparison throw when the
                            // list is enumerated.
                            return from o in ((System.Collections.IEnumerable)value).Cast<object>().Select(o => C1DataGridFilterHelper.GetPropertyValue<object>(o, numericColumn.FilterMemberPath)).Distinct().OrderBy(o => o)
                                   select new KeyValuePair<string, object>(numericConverter.Convert(o, typeof(string), numericColumn.Format, CultureInfo.CurrentCulture) as string, o);
                        }
                        return value;
                    })
                });
                // The same brush wiring as the lambda form, written as Binding objects with string
                // paths that are resolved by name on the grid at run time.
                listFilter.SetBinding(Control.BackgroundProperty, new Binding("Background") { Source = AssociatedObject });
                listFilter.SetBinding(Control.ForegroundProperty, new Binding("Foreground") { Source = AssociatedObject });
                listFilter.SetBinding(Control.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                // Three parts for numeric columns: a numeric condition, a text condition and a
                // distinct-value list. Of these, only the list is refreshed by FilterOpened.
                filtersContainer.Items = new List<IDataGridFilterUnity>() { numericFilter, textFilter, listFilter };

                // Assigning e.Value is what makes the grid use this composite instead of its own
                // default filter.
                e.Value = filter;
            }
            else if (e.Column is DataGridComboBoxColumn)
            {
                // Combo box columns get a text part and a value list. Both take their items from
                // the column's own ItemsSource, so the choices come from the combo's items and not
                // from the grid rows.
                DataGridComboBoxColumn cbcolumn = e.Column as DataGridComboBoxColumn;

                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);    //common part

                DataGridMultiValueFilter cbpart = new DataGridMultiValueFilter();
                // Display and value paths follow the column's DisplayMemberPath and
                // SelectedValuePath, so the list shows the same text as the cells and matches on
                // the same selected value.
                cbpart.SetBinding(DataGridMultiValueFilter.DisplayMemberPathProperty, new Binding("DisplayMemberPath") { Source = e.Column });
                cbpart.SetBinding(DataGridMultiValueFilter.ValueMemberPathProperty, new Binding("SelectedValuePath") { Source = e.Column });
                // Because this ItemsSource binding's source is the column, the UpdateTarget call
                // in FilterOpened re-reads the column's item list, not the grid's rows.
                cbpart.SetBinding(DataGridMultiValueFilter.ItemsSourceProperty, new Binding("ItemsSource") { Source = e.Column });
                cbpart.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                cbpart.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                cbpart.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                cbpart.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                cbpart.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                cbpart.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                cbpart.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                cbpart.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                DataGridComboBoxTextFilter textfilter = new DataGridComboBoxTextFilter();
                // Lambda-based bindings with the column as source, which keep the text part
                // pointing at the same items, display path and value path as the list part.
                textfilter.SetBinding(DataGridComboBoxTextFilter.ItemsSourceProperty, cbcolumn, column => column.ItemsSource);
                textfilter.SetBinding(DataGridComboBoxTextFilter.DisplayMemberPathProperty, cbcolumn, column => column.DisplayMemberPath);
                textfilter.SetBinding(DataGridComboBoxTextFilter.ValueMemberPathProperty, cbcolumn, column => column.SelectedValuePath);
                textfilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                textfilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                textfilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                textfilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                textfilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                textfilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
                textfilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                textfilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                textfilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                // The text part comes first and the value list second. The list's ItemsSource
                // binding is what FilterOpened refreshes.
                filtersContainer.Items = new List<IDataGridFilterUnity>() { textfilter, cbpart };
                e.Value = filter;
            }
            else if (e.Column is DataGridTextColumn)
            {
                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                // Text columns get a free-text condition and a distinct-value list, with the same
                // brush wiring as the other branches.
                DataGridTextFilter textFilter = new DataGridTextFilter();
                textFilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                textFilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                textFilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                DataGridMultiValueFilter listFilter = new DataGridMultiValueFilter();

                var textColumn = e.Column as DataGridTextColumn;
                // The bound converter formats each distinct value with the text column's Format
                // for display. The raw value is still kept in Value for matching.
                var boundConverter = new DataGridBoundConverter();

                listFilter.DisplayMemberPath = "Key";
                listFilter.ValueMemberPath = "Value";
                listFilter.SetBinding(DataGridMultiValueFilter.ItemsSourceProperty, new Binding("ItemsSource")
                {
                    Source = AssociatedObject,
                    Converter = CustomConverter.Create(
                    (value, type, parameter, culture) =>
                    {
                        if (value is System.Collections.IEnumerable)
                        {
                            // Same distinct-and-sort pipeline as the numeric branch, read through
                            // FilterMemberPath. Example: "b", "a", "b" becomes the pairs for "a"
                            // and then "b".
                            return from o in ((System.Collections.IEnumerable)value).Cast<object>().Select(o => C1DataGridFilterHelper.GetPropertyValue<object>(o, textColumn.FilterMemberPath)).Distinct().OrderBy(o => o)
                                   select new KeyValuePair<string, object>(boundConverter.Convert(o, typeof(string), textColumn.Format, CultureInfo.CurrentCulture) as string, o);
                        }
                        return value;
                    })
                });
                listFilter.SetBinding(Control.BackgroundProperty, new Binding("Background") { Source = AssociatedObject });
                listFilter.SetBinding(Control.ForegroundProperty, new Binding("Foreground") { Source = AssociatedObject });
                listFilter.SetBinding(Control.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                filtersContainer.Items = new List<IDataGridFilterUnity>() { textFilter, listFilter };

                e.Value = filter;
            }
            else if (e.Column is DataGridDateTimeColumn)
            {
                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                // Date-time columns get a date-time picker part, a text part and a value list.
                var dateTimeColumn = e.Column as DataGridDateTimeColumn;


                // Date and time formats and the first day of week are copied once from the column
                // when the filter is loaded.
                DataGridDateTimeFilter dtFilter = new DataGridDateTimeFilter()
                {
                    DateFormat = dateTimeColumn.DateFormat,
                    TimeFormat = dateTimeColumn.TimeFormat,
                    FirstDayOfWeek = dateTimeColumn.FirstDayOfWeek,
                };
                dtFilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                dtFilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                dtFilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                dtFilter.SetBinding(DataGridDateTimeFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                dtFilter.SetBinding(DataGridDateTimeFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                dtFilter.SetBinding(DataGridDateTimeFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
                dtFilter.SetBinding(DataGridDateTimeFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                dtFilter.SetBinding(DataGridDateTimeFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                dtFilter.SetBinding(DataGridDateTimeFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                // If the column filters on a member other than its bound path while it edits only
                // dates, the picker switches to DateTime mode, since the filtered member can
                // differ from the displayed date. A null Binding skips this test and falls to the
                // else branch.
                if (dateTimeColumn.Binding != null && dateTimeColumn.FilterMemberPath != dateTimeColumn.Binding.Path.Path && dateTimeColumn.EditMode == DataGridDateTimeColumnEditMode.Date)
                {
                    dtFilter.EditMode = C1.WPF.DateTimeEditors.C1DateTimePickerEditMode.DateTime;
                }
                else
                {
                    // Otherwise the column's mode is mapped directly: DateTime stays DateTime, and
                    // every other column edit mode becomes Date.
                    dtFilter.EditMode = dateTimeColumn.EditMode == DataGridDateTimeColumnEditMode.DateTime ? C1.WPF.DateTimeEditors.C1DateTimePickerEditMode.DateTime : C1.WPF.DateTimeEditors.C1DateTimePickerEditMode.Date;
                }

                DataGridTextFilter textFilter = new DataGridTextFilter();
                textFilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                textFilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                textFilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                DataGridMultiValueFilter listFilter = new DataGridMultiValueFilter();
                // The date-time converter renders each distinct value with the column's Format
                // under the current culture for the list's Key.
                DataGridDateTimeConverter dateTimeConverter = new DataGridDateTimeConverter();
                listFilter.DisplayMemberPath = "Key";
                listFilter.ValueMemberPath = "Value";
                listFilter.SetBinding(DataGridMultiValueFilter.ItemsSourceProperty, new Binding("ItemsSource")
                {
                    Source = AssociatedObject,
                    Converter = CustomConverter.Create(
                    (value, type, parameter, culture) =>
                    {
                        if (value is System.Collections.IEnumerable)
                        {
                            // Distinct values are sorted ascending, so earlier dates appear first,
                            // for example Jan 5 before Feb 1. The raw values stay in Value for
                            // matching.
                            return from o in ((System.Collections.IEnumerable)value).Cast<object>().Select(o => C1DataGridFilterHelper.GetPropertyValue<object>(o, dateTimeColumn.FilterMemberPath)).Distinct().OrderBy(o => o)
                                   select new KeyValuePair<string, object>(dateTimeConverter.Convert(o, typeof(string), dateTimeColumn.Format, CultureInfo.CurrentCulture) as string, o);
                        }
                        return value;
                    })
                });
                listFilter.SetBinding(Control.BackgroundProperty, new Binding("Background") { Source = AssociatedObject });
                listFilter.SetBinding(Control.ForegroundProperty, new Binding("Foreground") { Source = AssociatedObject });
                listFilter.SetBinding(Control.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                filtersContainer.Items = new List<IDataGridFilterUnity>() { dtFilter, textFilter, listFilter };

                e.Value = filter;
            }
            else if (e.Column is DataGridCheckBoxColumn)
            {
                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                // Checkbox columns get a checkbox part, a text part and a value list. The checkbox
                // part is bound only to background, foreground and border brush.
                var checkboxColumn = e.Column as DataGridCheckBoxColumn;

                // Three-state mode follows the column's AllowNull, so a null (undefined) state can
                // be chosen only when the column allows nulls.
                DataGridCheckBoxFilter checkboxFilter = new DataGridCheckBoxFilter()
                {
                    IsThreeState = checkboxColumn.AllowNull
                };
                checkboxFilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                checkboxFilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                checkboxFilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);

                DataGridTextFilter textFilter = new DataGridTextFilter();
                textFilter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
                textFilter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
                textFilter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, dg => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, dg => dg.RowForeground);

                DataGridMultiValueFilter listFilter = new DataGridMultiValueFilter();

                listFilter.DisplayMemberPath = "Key";
                listFilter.ValueMemberPath = "Value";
                listFilter.SetBinding(DataGridMultiValueFilter.ItemsSourceProperty, new Binding("ItemsSource")
                {
                    Source = AssociatedObject,
                    Converter = CustomConverter.Create(
                    (value, type, parameter, culture) =>
                    {
                        if (value is System.Collections.IEnumerable)
                        {
                            // OrderByDescending with the default object comparer puts true before
                            // false, and null sorts lowest, so it comes last. Example: values
                            // true, null, false, true give distinct true, null, false; sorted,
                            // they become true, false, null, shown as CheckedText, UncheckedText
                            // and UndefinedText.
                            return from o in ((System.Collections.IEnumerable)value).Cast<object>().Select(o => C1DataGridFilterHelper.GetPropertyValue<object>(o, checkboxColumn.FilterMemberPath)).Distinct().OrderByDescending(o => o)
                                   select new KeyValuePair<string, object>(
                                       o == null ? checkboxColumn.UndefinedText
                                       : o.Equals(true) ? checkboxColumn.CheckedText
                                       : o.Equals(false) ? checkboxColumn.UncheckedText
                                       : checkboxColumn.UndefinedText,
                                       o) ;
                        }
                        return value;
                    })
                });
                listFilter.SetBinding(Control.BackgroundProperty, new Binding("Background") { Source = AssociatedObject });
                listFilter.SetBinding(Control.ForegroundProperty, new Binding("Foreground") { Source = AssociatedObject });
                listFilter.SetBinding(Control.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                listFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                // The checkbox part comes first, then the text part, then the value list refreshed
                // by FilterOpened.
                filtersContainer.Items = new List<IDataGridFilterUnity>() { checkboxFilter, textFilter, listFilter };

                e.Value = filter;
            }
        }

        /// <summary>
        /// Builds the two outer layers shared by every branch: a DataGridFilterList that will hold
        /// the parts, and a DataGridContentFilter whose Content is that list. FilterOpened
        /// recognizes composites by exactly this shape. Both layers take their brushes from the
        /// grid, with FocusBrush and SelectedBackground sharing the grid's SelectedBackground.
        /// </summary>
        private void CreateContainer(out DataGridFilterList filtersContainer, out DataGridContentFilter filter)
        {
            filtersContainer = new DataGridFilterList();
            filtersContainer.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
            filtersContainer.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
            filtersContainer.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
            filtersContainer.SetBinding(DataGridFilterList.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
            filtersContainer.SetBinding(DataGridFilterList.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
            filtersContainer.SetBinding(DataGridFilterList.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
            filtersContainer.SetBinding(DataGridFilterList.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);

            // The wrapper is returned through e.Value. Its Content must stay the
            // DataGridFilterList, since FilterOpened casts Content to that type to find the
            // multi-value parts.
            filter = new DataGridContentFilter() { Content = filtersContainer };
            filter.SetBinding(Control.BackgroundProperty, AssociatedObject, dg => dg.Background);
            filter.SetBinding(Control.ForegroundProperty, AssociatedObject, dg => dg.Foreground);
            filter.SetBinding(Control.BorderBrushProperty, AssociatedObject, dg => dg.BorderBrush);
            filter.SetBinding(DataGridContentFilter.SelectedBackgroundProperty, AssociatedObject, dg => dg.SelectedBackground);
            filter.SetBinding(DataGridContentFilter.MouseOverBrushProperty, AssociatedObject, dg => dg.MouseOverBrush);
            filter.SetBinding(DataGridContentFilter.PressedBrushProperty, AssociatedObject, dg => dg.PressedBrush);
            filter.SetBinding(DataGridContentFilter.FocusBrushProperty, AssociatedObject, dg => dg.SelectedBackground);
        }

        #endregion
    }
}
