/*
 * Confirms that when a serial port cannot be opened, both connecting and reading the serial number
 * fail with a ConnectMessageException whose ConnectType is 丢失连接.
 */
using System.IO;
using AlcoholTestUploader.Application;
using AlcoholTestUploader.Core.Models;
using Xunit;

namespace AlcoholTestUploader.Tests
{
    public class DeviceManagerTests
    {
        [Fact]
        public void APortThatCannotBeOpenedIsALostConnection()
        {
            // The parent directory does not exist, so this port path can never be opened.
            var missingPort = Path.Combine(Path.GetTempPath(), "no-such-dir", "ttyTester");
            var deviceManager = new DeviceManager();

            var onConnect = Assert.Throws<ConnectMessageException>(() => deviceManager.Connect(missingPort, ProtocolType.Model1));
            var onRead = Assert.Throws<ConnectMessageException>(() => deviceManager.GetSerialNumber(missingPort));

            Assert.Equal(ConnectType.丢失连接, onConnect.ConnectType);
            Assert.Equal(ConnectType.丢失连接, onRead.ConnectType);
        }
    }
}
