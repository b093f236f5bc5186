using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using AlcoholTestUploader.Core.Models;

namespace AlcoholTesterUploader.WPF.ViewModels
{
    public partial class BurnParmatersViewModel
    {
        /// <summary>
        /// The models offered in the picker, labelled from the resources.
        /// </summary>
        public List<KeyValuePair<string, ProtocolType>> ProtocolTypes { get; } = EnumHelper.GetProtocolTypeNameValues();

        /// <summary>
        /// Brings the port list up to date; a port that is still there stays selected.
        /// </summary>
        public void RefreshAvliableComPorts()
        {
            var portNames = SerialPort.GetPortNames();
            foreach (var removed in AvliableComPorts.Except(portNames).ToList())
                AvliableComPorts.Remove(removed);
            foreach (var added in portNames.Except(AvliableComPorts).ToList())
                AvliableComPorts.Add(added);
        }
    }
}
