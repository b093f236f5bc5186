/*
 * Supplies fixed settings: a data folder name, the image folder path built on it, and a header
 * flag.
 */
namespace AlcoholTestUploader.Core
{
    public static class ConstStrings
    {
        public const string DataDirectoryFolderName = "AlcoholTesterUploaderDataFolder";
        public static string GetImageFolderBasePath()
        {
            // The result ends in a backslash and sits under the machine-wide application data
            // folder.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\" + DataDirectoryFolderName + "\\Images\\";
        }

        public static bool ShowGridTestResultHeader { get { return true; } }
    }
}
