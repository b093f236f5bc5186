/*
 * Connection outcomes, one assigned by each ConnectMessageException factory.
 */
namespace AlcoholTestUploader.Core.Models
{
    public enum ConnectType
    {
        已连接,
        超时,
        占用,
        丢失连接,
        手动关闭连接
    }
}
