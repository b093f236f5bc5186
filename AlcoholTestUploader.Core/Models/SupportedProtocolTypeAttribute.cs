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
        /// Returns true only when protocol is SupportedProtocolTypes. The model values are not
        /// single bits (Model3 is 1 | 2), so they are compared whole, not bit by bit.
        /// </summary>
        public bool Support(ProtocolType protocol)
        {
            if (protocol == SupportedProtocolTypes)
                return true;
            return false;
        }
    }

}
