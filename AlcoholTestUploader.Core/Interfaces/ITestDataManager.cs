/*
 * Contract for the local store of test records, grouped by device number, plus a lookup from
 * serial number to protocol that may yield null.
 */
using AlcoholTestUploader.Core.Models;
using System.Collections.Generic;

namespace AlcoholTestUploader.Core.Interfaces
{
    public interface ITestDataManager
    {
        void AddOrUpdate(TestData testData);

        void ClearAll(string deviceNumber);

        string[] GetAllDeviceNumbers();

        List<TestData> GetDatasByDeviceNumber(string deviceNumber);

        ProtocolType? GetProtocolTypeBySerialNumber(string selectedSerialNumber);
    }
}
