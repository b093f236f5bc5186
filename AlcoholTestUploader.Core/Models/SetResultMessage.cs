/*
 * Wraps one success flag that is set at construction and read-only afterwards.
 */
namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// 设置设备参数成功/失败 消息
    /// </summary>
    public class SetResultMessage
    {
        public bool Result { get; private set; }

        public SetResultMessage(bool result)
        {
            Result = result;
        }
    }
}
