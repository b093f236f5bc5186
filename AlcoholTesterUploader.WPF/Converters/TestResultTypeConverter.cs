/*
 * Turns a TestResultType into display text for WPF bindings; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Calroren.Common.Extensions;

namespace AlcoholTesterUploader.WPF.Converters
{
    /// <summary>
    /// The text of a TestResultType: the resource "TestResultType_{name}", else the value's
    /// description.
    /// </summary>
    public class TestResultTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value named X looks up TestResultType_X; a missing key gives null, which falls
            // back to the description, and a value that is not an enum gives null.
            return Application.Current.Resources[string.Format("TestResultType_{0}", value)] ?? (value as Enum)?.GetEnumDescription();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
