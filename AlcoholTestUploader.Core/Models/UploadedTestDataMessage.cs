/*
 * Carries no data, so receivers act on its type alone.
 */
namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// 上传成功后发出Message
    /// </summary>
    public class UploadedTestDataMessage
    {
        public UploadedTestDataMessage()
        {

        }
    }
}
