/*
 * Exception type that reports a connection's state. Each static factory fills IsConnected and
 * ConnectType for one outcome, and only Connected also records an upload count. DeviceId stays
 * publicly settable, so the caller can attach it after creation.
 */
using System;

namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// 异常分：
    /// 正常连接
    /// 超时
    /// 占用
    /// </summary>
    public class ConnectMessageException : Exception
    {
        public static ConnectMessageException Connected(int totalUploadDataCount)
        {
            // The only outcome with IsConnected true; the count is stored as given, with no range
            // check.
            return new ConnectMessageException { IsConnected = true, ConnectType = ConnectType.已连接, TotalUploadDataCount = totalUploadDataCount};
        }

        public static ConnectMessageException LostConnect()
        {
            return new ConnectMessageException { IsConnected = false, ConnectType = ConnectType.丢失连接 };
        }

        public static ConnectMessageException CloseConnect()
        {
            return new ConnectMessageException { IsConnected = false, ConnectType = ConnectType.手动关闭连接 };
        }

      

        public static ConnectMessageException TimeoutConnect()
        {
            return new ConnectMessageException { IsConnected = false, ConnectType = ConnectType.超时 };
        }

        public static ConnectMessageException OccupyConnect()
        {
            return new ConnectMessageException { IsConnected = false, ConnectType = ConnectType.占用 };
        }

        public bool IsConnected { get; private set; }

        public ConnectType ConnectType { get; private set; }

        public string DeviceId { get; set; }

        public int TotalUploadDataCount { get; private set; }
    }
}
