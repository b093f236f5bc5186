/*
 * A stored test record with display helpers. Most properties are plain values filled by
 * TestData.Parse, and UnitDisplay and TemperatureDisplay format values for the UI. The ImageIds
 * and VideoIds setters parse comma-separated ids into the unmapped Images, ImageUris and Videos
 * arrays. Those arrays are refreshed only when the id strings are assigned.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Windows;

namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// 酒精测试数据
    /// </summary>
    public partial class TestData
    {
        private string _imageIds;

        private string _videoIds;

        public long Id { get; set; }

        /// <summary>
        /// Selection state only, excluded from database mapping.
        /// </summary>
        [NotMapped]
        public bool IsChecked { get; set; }

        /// <summary>
        /// 检测结果
        /// </summary>
        public TestResultType TestResult { get; set; }

        /// <summary>
        /// 上传给后台的数据ID号
        /// </summary>
        public int DeviceDataId { get; set; }

        /// <summary>
        /// 检测设备唯一编号
        /// </summary>
        public string DeviceNumber { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        public string CarNumber { get; set; }

        /// <summary>
        /// 驾驶执照号码
        /// </summary>
        public string DrivingLicenseNumber { get; set; }

        /// <summary>
        /// 测试时间
        /// </summary>
        public string TestTime { get; set; }

        /// <summary>
        /// 检测值--酒精度
        /// </summary>
        public string AlcoholLevel { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public UnitType Unit { get; set; }

        /// <summary>
        /// 显示计量单位
        /// </summary>
        public string UnitDisplay
        {
            get
            {
                // Looks up a resource keyed by the enum member name, so Mg100ml gives
                // UnitType_Mg100ml; a non-string resource makes the cast throw.
                return (string)Application.Current.Resources[string.Format("UnitType_{0}", this.Unit)];
            }
        }

        /// <summary>
        /// 环境温度
        /// </summary>
        public decimal Temperature { get; set; }

        /// <summary>
        /// 环境温度
        /// </summary>
        public string TemperatureDisplay
        {
            get
            {
                // Shows one decimal place in the current culture, so 23.44 displays as 23.4°C.
                return string.Format("{0:F1}°C", this.Temperature);
            }
        }

        /// <summary>
        /// 执勤警号
        /// </summary>
        public string PolicOfDuty { get; set; }

        /// <summary>
        /// 上传数据的类型
        /// </summary>
        public ProtocolType ProtocolType { get; set; }

        /// <summary>
        /// 巡逻车身份ID
        /// </summary>
        public string CrewId { get; set; }

        /// <summary>
        /// 执法者
        /// </summary>
        public string Inspector { get; set; }

        /// <summary>
        /// 测试地点
        /// </summary>
        public string TestLocation { get; set; }

        /// <summary>
        /// 所属机构
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// "," 分割的图像分索引(索引在上传图像时给出);
        /// 长度不超过3--不超过一张照片,可能没有照片
        /// </summary>
        public string ImageIds
        {
            get
            {
                return _imageIds;
            }
            set
            {
                _imageIds = value;

                // Keeps only entries that parse as integers, so "0,2,x" gives [0,2]; null gives an
                // empty array through the ?? fallback.
                Images = (value == null
                             ? null
                             : value.Split(',').Where(item =>
                                                          {
                                                              int result;
                                                              return int.TryParse(item, out result);
                                                          }).Select(int.Parse).ToArray()) ?? new int[0];

                // Builds paths relative to the images folder: DeviceNumber D01, DeviceDataId 15
                // and ids [0,2] give D01\15_0.jpg and D01\15_2.jpg. DeviceNumber and DeviceDataId
                // must already be set, because the paths are built here and not recomputed.
                ImageUris = Images.Select(imageId => string.Format("{0}\\{1}_{2}.jpg", DeviceNumber, DeviceDataId, imageId)).ToArray();
            }
        }

        /// <summary>
        /// "," 分割的图像分索引(索引在上传图像时给出)长度不超过3--不超过一张视频,可能没有视频
        /// </summary>
        public string VideoIds
        {
            get
            {
                return _videoIds;
            }
            set
            {
                _videoIds = value;

                // Parses ids the same way as ImageIds, but builds no paths.
                Videos = (value == null
                             ? null
                             : value.Split(',').Where(item =>
                                                      {
                                                          int result;
                                                          return int.TryParse(item, out result);
                                                      }).Select(item => int.Parse(item)).ToArray()) ?? new int[0];
            }
        }

        /// <summary>
        /// Starts empty, unlike ImageUris and Videos, which stay null until ImageIds or VideoIds is
        /// assigned.
        /// </summary>
        [NotMapped]
        public int[] Images { get; set; } = new int[0];

        [NotMapped]
        public string[] ImageUris { get; set; }

        [NotMapped]
        public int[] Videos { get; set; }
    }
}
