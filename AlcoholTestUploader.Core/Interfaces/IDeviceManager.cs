/*
 * Contract for working with a tester over a serial port. It covers connecting with a chosen
 * protocol, reading test records, and reading or writing device settings such as the serial
 * number, IP address and port, clock and Bluetooth role. It also fetches stored images by record
 * id and image index. Setters take the protocol as well as the port, while getters take only the
 * port.
 */
using AlcoholTestUploader.Core.Models;

namespace AlcoholTestUploader.Core.Interfaces
{
    public interface IDeviceManager
    {
        int? Connect(string serialPortName, ProtocolType protocolType);
        
        void DisConnect();
        
        TestData GeTestData(ProtocolType protocolType); 
        
        string GetSerialNumber(string comPort);
       
        void SetSerialNumber(ProtocolType selectedProtocol, string comPort, string serialNumber);
        
        string GetIpPort(string comPort);
       
        void SetIpPort(ProtocolType selectedProtocol, string comPort, int ipPort);
        
        string GetIpAddress(string comPort);
      
        void SetIpAddress(ProtocolType selectedProtocol, string comPort, string ipAddress);
       
        void SetTime(ProtocolType selectedProtocol, string comPort);

        string GetCalDate(string comPort);

        string GetTime(string comPort);
        
        void SetBlueToothRole(ProtocolType selectedProtocol, string comPort);
        
        bool GetImages(string portName, string deviceId, int dataId, byte imageIndex);
        
        string GetGetDataSerialNumber();

        string NotCommandString { get; }
    }
}
