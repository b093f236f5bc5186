/*
 * Thrown by ImageProtocolResponse when the received checksum differs from the recomputed one.
 */
using System;

namespace AlcoholTestUploader.Core.Models
{
    public class InvalidCrcResponseException : Exception
    {
        public InvalidCrcResponseException()
        {

        }
    }
}
