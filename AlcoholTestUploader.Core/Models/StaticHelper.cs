/*
 * Per-model feature checks and an image display helper. The ProtocolType extensions tell
 * TestData.Parse which optional columns a record line has, and they report image and total-count
 * support. The Image extension loads a thumbnail from the folder that GetImageFolderBasePath
 * names.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AlcoholTestUploader.Core.Models
{
    public static class StaticHelper
    {
        public const string DataDirectoryFolderName = "AlcoholTesterUploaderDataFolder";

        public static bool HasImages(this ProtocolType protocolType)
        {
            // True only for Model4 and Model6; for these, Parse reads column 12 as image ids.
            return protocolType == ProtocolType.Model4 || protocolType == ProtocolType.Model6;
        }

        public static bool HasLongitudeAnLatitudeColumns(this ProtocolType protocolType)
        {
            // Every model except Model2 and Model5, so Model1, Model3, Model4 and Model6 carry
            // latitude and longitude.
            return protocolType != ProtocolType.Model2 && protocolType != ProtocolType.Model5;
        }

        public static bool IsIndiaColumn(this ProtocolType protocolType)
        {
            // Model5 and Model6 add four trailing columns, which Parse reads after any location
            // and image columns.
            return protocolType == ProtocolType.Model5 || protocolType == ProtocolType.Model6;
        }

        public static bool SupportConnectReturnTotalCount(this ProtocolType protocolType)
        {
            switch (protocolType)
            {
                case ProtocolType.Model1:
                case ProtocolType.Model4:
                case ProtocolType.Model6:
                    return true;
                case ProtocolType.Model2:
                case ProtocolType.Model3:
                case ProtocolType.Model5:
                    return false;
                default:
                    // Any other numeric value, such as 0 or 7, reports no support.
                    return false;
            }
        }

        /// <summary>
        /// 当image的source设置为null时也不会引发propertychanged回调
        /// </summary>
        /// <param name="image"></param>
        public static void UpdateImageElementByTag(this Image image)
        {
            try
            {
                // The Tag's string form is appended as a path relative to the images folder.
                string fileName = string.Format("{0}\\{1}", GetImageFolderBasePath(), image.Tag);
                FileInfo fileInfo = new FileInfo(fileName);
                // A missing or empty file leaves Source untouched and the element visible.
                if (fileInfo.Exists && fileInfo.Length > 0)
                {
                    // FileShare.ReadWrite lets the file be opened while another writer still has
                    // it open. OnLoad decodes the whole image in EndInit, so the stream is closed
                    // right after.
                    using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read,FileShare.ReadWrite))
                    {
                        fileStream.Seek(0, SeekOrigin.Begin);
                        BitmapImage imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.CacheOption = BitmapCacheOption.OnLoad;
                        imageSource.StreamSource = fileStream;
                        // Decodes straight to a 25 by 25 pixel thumbnail, so memory use stays
                        // small whatever the file size.
                        imageSource.DecodePixelWidth = 25;
                        imageSource.DecodePixelHeight = 25;
                        imageSource.EndInit();
                        image.Source = imageSource;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as a bad path or an undecodable file, hides the element
                // instead of propagating.
                image.Visibility = Visibility.Hidden;
            }
        }

        public static string GetImageFolderBasePath()
        {
            // The machine-wide application data folder, then the data folder name and Images,
            // ending in a backslash.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + 
                string.Format("\\{0}\\", DataDirectoryFolderName) + "Images\\";
        }
    }
}
