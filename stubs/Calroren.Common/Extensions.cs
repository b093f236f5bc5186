// Stand-in for the maker's shared library Calroren.Common (not published): the enum and string
// extensions the program calls.
using System;
using System.ComponentModel;
using System.Linq;

namespace Calroren.Common.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's DescriptionAttribute, else the value's name.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var name = value.ToString();
            var attribute = value.GetType().GetField(name)?
                                 .GetCustomAttributes(typeof(DescriptionAttribute), false)
                                 .OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute?.Description ?? name;
        }
    }

    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static string DefaultIfEmptyOrWhiteSpace(this string value, string defaultValue)
        {
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }

        /// <summary>
        /// The first maxLength characters of the value; a shorter value or null is returned as it is.
        /// </summary>
        public static string Truncate(string value, int maxLength)
        {
            return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
    }
}
