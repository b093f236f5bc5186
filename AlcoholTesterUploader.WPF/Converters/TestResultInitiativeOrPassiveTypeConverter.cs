using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using AlcoholTestUploader.Core.Models;

namespace AlcoholTesterUploader.WPF.Converters
{
    /// <summary>
    /// Whether a test was taken on the driver's initiative, passively, or was refused, from its
    /// TestResultType: the passive codes give the resource "TestResultPassive", the two refusal
    /// codes "TestResultRejected", every other code "TestResultInitiative".
    /// </summary>
    public class TestResultInitiativeOrPassiveTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as TestResultType?)
            {
                case TestResultType.被动测试:
                case TestResultType.正常_被动:
                case TestResultType.醉酒_被动:
                    return Application.Current.Resources["TestResultPassive"];
                case TestResultType.拒绝测试1:
                case TestResultType.拒绝测试2:
                    return Application.Current.Resources["TestResultRejected"];
                default:
                    return Application.Current.Resources["TestResultInitiative"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
