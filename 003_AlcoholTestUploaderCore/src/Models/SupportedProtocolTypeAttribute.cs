using AlcoholTestUploader.Core.Interfaces;
using System;

namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// Alcohol tester attribute,used for identify device
    /// </summary>
    public class SupportedProtocolTypeAttribute : Attribute
    {
        public SupportedProtocolTypeAttribute(ProtocolType supportedProtocolTypes)
        {
            SupportedProtocolTypes = supportedProtocolTypes;
        }
        public ProtocolType SupportedProtocolTypes { get; set; }

        /// <summary>
        /// Returns true only when every bit set in protocol is also set in SupportedProtocolTypes.
        /// A protocol value of zero always matches.
        /// </summary>
        public bool Support(ProtocolType protocol)
        {
            if ((protocol & SupportedProtocolTypes) == protocol)
                return true;
            return false;
        }
    }

}
