using System.Collections.Generic;
using AlcoholTestUploader.Core.Models;

namespace AlcoholTesterUploader.WPF.ViewModels
{
    public partial class BurnParmatersViewModel
    {
        /// <summary>
        /// The models offered in the picker, labelled from the resources.
        /// </summary>
        public List<KeyValuePair<string, ProtocolType>> ProtocolTypes { get; } = EnumHelper.GetProtocolTypeNameValues();

        public void RefreshAvliableComPorts()
        {
            ComPortNames.Refresh(AvliableComPorts);
        }
    }
}
