/*
 * Holds one named, culture-tagged text value with a numeric Id; the name and value are fixed at
 * construction.
 */
namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// 本地及后端资源
    /// 若不能统一控制Doman版本, 可以使用Func&lt;string&gt;
    /// 包含resx的字符串
    /// </summary>
    public class LocalizedString
    {
        /// <summary>
        /// Lets derived types build an instance with nothing set; only derived types may later
        /// change CultureInfoString.
        /// </summary>
        protected LocalizedString()
        {

        }

        public LocalizedString(string cultureInfoString, string name, string value)
        {
            CultureInfoString = cultureInfoString;
            Name = name;
            Value = value;
        }

        public long Id { get; set; }

        public string CultureInfoString { get; protected set; }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
