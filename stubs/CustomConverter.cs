// Stand-in for the grid library that the behaviour is written against. These are the two
// binding helpers that the behaviour calls; the library's other helpers are left out.
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
    /// <summary>
    /// A value converter made from a function.
    /// </summary>
    public class CustomConverter : IValueConverter
    {
        private readonly Func<object, Type, object, CultureInfo, object> _convert;

        private CustomConverter(Func<object, Type, object, CultureInfo, object> convert)
        {
            _convert = convert;
        }

        /// <summary>
        /// Makes a converter whose Convert calls the function with the value, the target type,
        /// the parameter and the culture.
        /// </summary>
        public static IValueConverter Create(Func<object, Type, object, CultureInfo, object> convert)
        {
            return new CustomConverter(convert);
        }

        /// <summary>Calls the function that the converter was made from.</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _convert(value, targetType, parameter, culture);
        }

        /// <summary>Not supported: the converter only converts one way.</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Binding helpers for elements.
    /// </summary>
    public static class BindingExtensions
    {
        /// <summary>
        /// Binds the property to the member of the source that the lambda names, as a Binding
        /// with that member as its path and the source as its Source does.
        /// </summary>
        public static BindingExpressionBase SetBinding<TSource, TValue>(this FrameworkElement element, DependencyProperty property, TSource source, Expression<Func<TSource, TValue>> member)
        {
            string path = ((MemberExpression)member.Body).Member.Name;
            return element.SetBinding(property, new Binding(path) { Source = source });
        }
    }
}
