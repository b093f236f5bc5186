/*
 * Thrown by TestData.Parse when a record lacks its protocol's extra columns.
 */
using System;

namespace AlcoholTestUploader.Core.Models
{
    public class ProtocolErrorMessage : Exception
    {
        public ProtocolErrorMessage()
        {

        }
    }
}
