/*
 * Turns one split device record line into a TestData for a given protocol. It fills the common
 * fields from columns 0 to 8, then, for every protocol but Model2, reads the device number and
 * whichever optional columns the StaticHelper checks enable. Car and licence numbers are
 * reinterpreted as bytes according to the UI culture.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace AlcoholTestUploader.Core.Models
{
    public partial class TestData
    {
        public static TestData Parse(string[] data, ProtocolType protocolType)
        {
            try
            {
                // An upload acknowledgement line is not a record, so it yields null.
                if (data[0] == "uploadack")
                {
                    return null;
                }

                TestData testData = new TestData();
                testData.DeviceDataId = int.Parse(data[0]);
                testData.TestTime = data[1];
                testData.AlcoholLevel = data[2];
                // Unit and result are cast straight from the integer, so values outside the enums
                // pass through unchecked.
                testData.Unit = (UnitType)int.Parse(data[3]);
                testData.TestResult = (TestResultType)int.Parse(data[4]);
                testData.CarNumber = ConvertCarNumber(data[5]);
                testData.DrivingLicenseNumber = ConvertDrivingLicenseNumber(data[6]);
                testData.PolicOfDuty = data[7];
                testData.Temperature = decimal.Parse(data[8]);
                testData.ProtocolType = protocolType;

                // Model2 records end after column 8 and need no further columns.
                if (protocolType != ProtocolType.Model2)
                {
                    // Other protocols need at least 11 columns; fewer raises ProtocolErrorMessage.
                    if (data.Length > 10)
                    {
                        try
                        {
                            // The device number must be set before ImageIds, because that setter
                            // builds ImageUris from DeviceNumber and DeviceDataId.
                            testData.DeviceNumber = data[9].TrimEnd(' ', '\r', '\n');
                            if (protocolType.HasLongitudeAnLatitudeColumns())
                            {
                                testData.Latitude = data[10];
                                testData.Longitude = data[11];
                            }
                            if (protocolType.HasImages())
                            {
                                testData.ImageIds = data[12];
                            }
                            // Extra columns start at 10 and shift by 2 when location is present
                            // and by 1 when images are, so Model5 reads columns 10 to 13 and
                            // Model6 reads 13 to 16.
                            if (protocolType.IsIndiaColumn())
                            {
                                testData.CrewId = data[10 + (protocolType.HasLongitudeAnLatitudeColumns() ? 2 : 0) +
                                                       (protocolType.HasImages() ? 1 : 0)];
                                testData.Inspector = data[11 +
                                                          (protocolType.HasLongitudeAnLatitudeColumns() ? 2 : 0) +
                                                          (protocolType.HasImages() ? 1 : 0)];
                                testData.TestLocation = data[12 +
                                                             (protocolType.HasLongitudeAnLatitudeColumns() ? 2 : 0) +
                                                             (protocolType.HasImages() ? 1 : 0)];
                                testData.Department = data[13 + (protocolType.HasLongitudeAnLatitudeColumns() ? 2 : 0) +
                                                           (protocolType.HasImages() ? 1 : 0)];
                            }
                        }
                        catch (IndexOutOfRangeException)
                        {
                            // A line with exactly 11 columns still ends here for any protocol that
                            // reads column 11 or beyond, such as Model1.
                            throw new ProtocolErrorMessage();
                        }
                    }
                    else
                    {
                        throw new ProtocolErrorMessage();
                    }
                }
                return testData;
            }
            catch (Exception exception)
            {
                // Every other exception becomes a null result, including a failed int or decimal
                // parse or fewer than nine columns.
                if (exception is ProtocolErrorMessage) throw;
                return null;
            }
        }

        private static string ConvertCarNumber(string acsciiExtenedString)
        {
            if (acsciiExtenedString == "N/A")
                return acsciiExtenedString;

            // A partial N/A marker is removed before conversion, so N/A12 becomes 12.
            if (acsciiExtenedString.Contains("N/A"))
            {
                acsciiExtenedString = acsciiExtenedString.Replace("N/A","");
            }

            var bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(acsciiExtenedString);
            // The culture is read from the UI dispatcher's thread, not the calling one; with no
            // running Application this throws, and Parse returns null.
            var uiCulture = Application.Current.Dispatcher.Thread.CurrentUICulture;
            if (uiCulture.Name == "zh-CN" || uiCulture.Name == "en-US")
            {
                // The first two bytes are decoded with GBK and the rest as ASCII.
                var chineseString = Encoding.GetEncoding("GBK").GetString(bytes.Take(2).ToArray());
                var unicodeString = Encoding.ASCII.GetString(bytes.Skip(2).ToArray());
                return chineseString + unicodeString;
            }

            // Other cultures read the bytes in pairs as little-endian UTF-16, so 8 received
            // characters become 4.
            return Encoding.Unicode.GetString(bytes);
        }
        /// <summary>
        /// Uses the same culture split as ConvertCarNumber, but zh-CN and en-US keep the text
        /// unchanged, and a partial N/A is not removed.
        /// </summary>
        private static string ConvertDrivingLicenseNumber(string acsciiExtenedString)
        {
            if (acsciiExtenedString == "N/A")
                return acsciiExtenedString;

            var uiCulture = Application.Current.Dispatcher.Thread.CurrentUICulture;
            if (uiCulture.Name == "zh-CN" || uiCulture.Name == "en-US")
            {
                return acsciiExtenedString;
            }

            var bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(acsciiExtenedString);
            return Encoding.Unicode.GetString(bytes);
        }
    }
}
