/*
 * Carries no data or message, so callers can tell it apart only by its type.
 */
using System;

namespace AlcoholTestUploader.Core
{
    /// <summary>
    /// 命令无响应
    /// </summary>
    public class NoCommandException : Exception
    {
        public NoCommandException()
        {

        }
    }
}
