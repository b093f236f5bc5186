/*
 * Tests core model rules using plain values. It checks how a comma-separated ImageIds string
 * becomes image numbers and file paths, which ProtocolType values each capability extension method
 * accepts, and how an upload progress message turns two counts into a percentage.
 */
using System.Linq;
using AlcoholTestUploader.Core.Models;
using Xunit;

namespace AlcoholTestUploader.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void ImageIdsGiveImagesAndTheirUris()
        {
            // The empty entry and the non-numeric "x" are expected to be dropped, leaving 1 and 2.
            // Each path is DeviceNumber, a backslash, then DeviceDataId and the image number
            // joined by an underscore.
            var testData = new TestData { DeviceNumber = "AT01", DeviceDataId = 5, ImageIds = "1,,x,2" };

            Assert.Equal(new[] { 1, 2 }, testData.Images);
            Assert.Equal(new[] { "AT01\\5_1.jpg", "AT01\\5_2.jpg" }, testData.ImageUris);

            // Images and ImageUris are read again after this assignment, so they must follow
            // ImageIds. Null gives empty sequences, not an exception.
            testData.ImageIds = null;
            Assert.Empty(testData.Images);
            Assert.Empty(testData.ImageUris);
        }

        [Fact]
        public void ProtocolRulesFollowTheModel()
        {
            var models = new[] { ProtocolType.Model1, ProtocolType.Model2, ProtocolType.Model3, ProtocolType.Model4, ProtocolType.Model5, ProtocolType.Model6 };

            Assert.Equal(new[] { ProtocolType.Model4, ProtocolType.Model6 }, models.Where(item => item.HasImages()).ToArray());
            Assert.Equal(new[] { ProtocolType.Model1, ProtocolType.Model3, ProtocolType.Model4, ProtocolType.Model6 }, models.Where(item => item.HasLongitudeAnLatitudeColumns()).ToArray());
            Assert.Equal(new[] { ProtocolType.Model5, ProtocolType.Model6 }, models.Where(item => item.IsIndiaColumn()).ToArray());
            Assert.Equal(new[] { ProtocolType.Model1, ProtocolType.Model4, ProtocolType.Model6 }, models.Where(item => item.SupportConnectReturnTotalCount()).ToArray());

            // Model3's value is Model1 | Model2, yet a Model3 tester supports Model3 alone.
            var attribute = new SupportedProtocolTypeAttribute(ProtocolType.Model3);
            Assert.Equal(new[] { ProtocolType.Model3 }, models.Where(attribute.Support).ToArray());
        }

        [Fact]
        public void ImageProgressIsAFlooredPercentage()
        {
            // The percentage is the first count over the sum of both, floored: 3 of 4 gives 75, 1
            // of 3 gives 33.33 and so 33, and two zeros give 0 instead of dividing by zero.
            Assert.Equal(75, new ImageUploadStateChangedMessage(3, 1).Procentage);
            Assert.Equal(33, new ImageUploadStateChangedMessage(1, 2).Procentage);
            Assert.Equal(0, new ImageUploadStateChangedMessage(0, 0).Procentage);
        }
    }
}
