using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;

namespace AlcoholTesterUploader.WPF.ViewModels
{
    internal static class ComPortNames
    {
        /// <summary>
        /// Brings a port list up to date with the computer's serial ports; a port that is still there
        /// stays in place, so it stays selected.
        /// </summary>
        public static void Refresh(ObservableCollection<string> comPorts)
        {
            var portNames = SerialPort.GetPortNames();
            foreach (var removed in comPorts.Except(portNames).ToList())
                comPorts.Remove(removed);
            foreach (var added in portNames.Except(comPorts).ToList())
                comPorts.Add(added);
        }
    }
}
