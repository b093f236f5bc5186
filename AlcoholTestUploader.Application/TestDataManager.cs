/*
 * Stores test records in one Entity Framework context, which is created and loaded when the
 * manager is built; each record is keyed by its device data id together with its device number.
 * Writes replace or delete records and commit at once. Reads filter by device number, and the list
 * queries run without tracking.
 */
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace AlcoholTestUploader.Application
{
    public class TestDataManager : ITestDataManager
    {
        readonly AlcoholTestUploaderContext _dbContext;

        public TestDataManager()
        {
            _dbContext = new AlcoholTestUploaderContext();
            _dbContext.TestDatas.Load();
        }

        private bool Any(long deviceDataId, string deviceNumber)
        {
            return _dbContext.TestDatas.Any(item => item.DeviceDataId == deviceDataId && item.DeviceNumber == deviceNumber);
        }

        /// <summary>
        /// 添加新的数据
        /// </summary>
        public void AddOrUpdate(TestData testData)
        {
            // A record with the same device data id and device number is deleted and committed
            // first, and the new record is then inserted in a second save, so a repeat of that
            // pair replaces the old record instead of adding another.
            var old = _dbContext.TestDatas.FirstOrDefault(item => item.DeviceDataId == testData.DeviceDataId && item.DeviceNumber == testData.DeviceNumber);
            if (old != null)
            {
                _dbContext.TestDatas.Remove(old);
                _dbContext.SaveChanges();
            }

            _dbContext.TestDatas.Add(testData);
            _dbContext.SaveChanges();
        }

        /// <summary>
        /// 清空设备下所有数据
        /// </summary>
        public void ClearAll(string deviceNumber)
        {
            var query = _dbContext.TestDatas.Where(item => item.DeviceNumber == deviceNumber);
            _dbContext.TestDatas.RemoveRange(query);
            _dbContext.SaveChanges();
        }

        public string[] GetAllDeviceNumbers()
        {
            // The distinct device numbers found in stored records.
            return _dbContext.TestDatas.AsNoTracking().Select(item => item.DeviceNumber).Distinct().ToArray();
        }

        public List<TestData> GetDatasByDeviceNumber(string deviceNumber)
        {
            // Sorted by descending Id, so records with Ids 3, 7 and 5 come back as 7, 5, 3.
            return _dbContext.TestDatas.AsNoTracking().Where(item => item.DeviceNumber == deviceNumber).OrderByDescending(item => item.Id).ToList();
        }

        public ProtocolType? GetProtocolTypeBySerialNumber(string selectedSerialNumber)
        {
            // Null when no record has this device number.
            return _dbContext.TestDatas.FirstOrDefault(item => item.DeviceNumber == selectedSerialNumber)?.ProtocolType;
        }
    }
}
