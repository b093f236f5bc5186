/*
 * Simulates an alcohol tester connection with no hardware. Connect opens a session and reports how
 * many records it holds, and GeTestData then hands them out one at a time until it returns null.
 * _uploadedCount is the only state that Connect and GeTestData share. GeTestData does not check
 * IsConnected, so it also works before Connect, starting from the counter's default of zero.
 * Getters return fixed or clock-based values after a delay, setters only wait, and the
 * ProtocolType setter overloads, the image reads, WriteUploadAck, GetGetDataSerialNumber and
 * ClearInBuffer throw NotImplementedException.
 */
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;
using System;
using System.Threading;

namespace AlcoholTestUploader.Application
{
    /// <summary>
    /// Simulated tester for use without hardware: each call waits 500 ms to mimic device latency
    /// and returns fixed values; overloads that take a ProtocolType throw NotImplementedException.
    /// </summary>
    public class MockDeviceManager : IDeviceManager
    {
        /// <summary>
        /// Records handed out in the current session, from 0 up to onceUploadCount; Connect sets it
        /// to 0 and GeTestData raises it by one per record.
        /// </summary>
        private int _uploadedCount;
        /// <summary>
        /// Number of records one simulated session yields; Connect reports it as the upload count.
        /// </summary>
        private int onceUploadCount = 100;
        public string NotCommandString { get; } = "NO this command!";
        public MockDeviceManager()
        {
            IsConnected = false;
        }

        public bool IsConnected { get; set; }

        /// <summary>
        /// Resets the record counter, so every connect replays records 1 to 100 from the start.
        /// </summary>
        public int? Connect(string serialPortName, ProtocolType protocolType)
        {
            // Both arguments are ignored, so any port name and protocol give the same session.
            _uploadedCount = 0;
            IsConnected = true;
            // Always 100 here; the nullable return type is never null from this class.
            return onceUploadCount;
        }

        public void DisConnect()
        {
            IsConnected = false;
        }

        public TestData GeTestData(ProtocolType protocolType)
        {
            // Returns null once the session's 100 records are used up, which ends the read loop
            // for callers.
            if (_uploadedCount >= onceUploadCount)
            {
                return null;
            }

            // Pre-increment makes DeviceDataId run 1, 2, ... 100, so the first record has id 1,
            // not 0.
            Thread.Sleep(500);
            // Records differ only in DeviceDataId and TestTime. TestTime has minute precision, and
            // with the 500 ms delay about 120 consecutive records share one minute, so many carry
            // the same timestamp.
            return new TestData()
            {
                AlcoholLevel = (0.2M).ToString("F2"),
                CarNumber = "N/A",
                DeviceDataId = ++_uploadedCount,
                DeviceNumber = "hw215451551",
                DrivingLicenseNumber = "N/A",
                Latitude = "N/A",
                Longitude = "N/A",
                PolicOfDuty = "sd",
                Temperature = 22,
                TestResult = TestResultType.饮酒,
                TestTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                Unit = UnitType.Mgl,
                Id = 1,
            };
        }

        public string[] GetAllDeviceModel()
        {
            // Returned at once, without the simulated delay the other getters use.
            return new string[] { "AT9000", "AT8801" };
        }

        public string GetSerialNumber(string comPort)
        {
            Thread.Sleep(500);
            // The port argument is ignored; every port reports the same serial number.
            return "02151515";
        }

        public void SetSerialNumber(ProtocolType selectedProtocol, string comPort, string serialNumber)
        {
            throw new NotImplementedException();
        }

        public void SetSerialNumber(string comPort, string serialNumber)
        {
            // Nothing is stored, so GetSerialNumber still returns its fixed value after this call.
            Thread.Sleep(500);
        }

        public string GetIpPort(string comPort)
        {
            Thread.Sleep(500);
            // Returns "65535", the largest ushort value.
            return ushort.MaxValue.ToString();
        }

        public void SetIpPort(ProtocolType selectedProtocol, string comPort, int ipPort)
        {
            throw new NotImplementedException();
        }

        public void SetIpPort(string comPort, int ipPort)
        {
            // The value is discarded; GetIpPort keeps returning 65535.
            Thread.Sleep(500);
        }

        public string GetIpAddress(string comPort)
        {
            Thread.Sleep(500);
            return "192.168.0.156";
        }

        public void SetIpAddress(ProtocolType selectedProtocol, string comPort, string ipAddress)
        {
            throw new NotImplementedException();
        }

        public void SetTime(ProtocolType selectedProtocol, string comPort)
        {
            throw new NotImplementedException();
        }

        public void SetIpAddress(string comPort, string ipPort)
        {
            // Discards the value, so GetIpAddress is unchanged afterwards.
            Thread.Sleep(500);
        }

        public void SetTime(string comPort)
        {
            Thread.Sleep(500);
        }

        public string GetCalDate(string comPort)
        {
            Thread.Sleep(500);
            // Formatted by the current culture; the time part is always midnight, for example
            // "00:00:00" in an invariant-style format.
            return DateTime.Now.Date.ToString();
        }

        public string GetTime(string comPort)
        {
            Thread.Sleep(500);
            // Local time in the current culture's default format, so the text differs between
            // machines with different regional settings.
            return DateTime.Now.ToString();
        }

        public void SetBlueToothRole(ProtocolType selectedProtocol, string comPort)
        {
            throw new NotImplementedException();
        }

        public bool GetImages(string portName, string deviceId, string dataId, byte imageIndex)
        {
            throw new NotImplementedException();
        }

        public void SetBlueToothRole(string comPort)
        {
            // Only waits; no role is recorded.
            Thread.Sleep(500);
        }

        public bool GetImages(string deviceId, int dataId, byte imageIndex)
        {
            throw new NotImplementedException();
        }

        public string GetGetDataSerialNumber()
        {
            throw new NotImplementedException();
        }

        public void WriteUploadAck()
        {
            throw new NotImplementedException();
        }

        public bool GetImages(string deviceId, string serialPortName, int id, byte imageIndex)
        {
            throw new NotImplementedException();
        }

        public void ClearInBuffer()
        {
            throw new NotImplementedException();
        }
    }
}
