/*
 * Talks to the tester over a serial port at 9600 baud with lines ending CR LF. An upload session
 * keeps state: Connect opens _serialPort and sends the upload command, GeTestData is then called
 * again and again on that open port until it returns null at the tester's acknowledgement line,
 * and DisConnect closes the port. The device number of the last record read is kept for
 * GetGetDataSerialNumber. Each parameter get or set opens its own port, sends one command and
 * closes it, and a set publishes whether the tester accepted it. GetImages also opens its own port
 * and fetches one photo block by block into a file.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using AlcoholTestUploader.Core;
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;
using PubSub4;

namespace AlcoholTestUploader.Application
{
    /// <summary>
    /// The program's link to the tester on a serial port. Commands and replies are text lines; a
    /// record line is the comma-separated fields TestData.Parse reads. Photos come in the binary
    /// blocks of ImageProtocolRequest and ImageProtocolResponse.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        #region Serial settings and command words
        private const int BaudRate = 9600;
        private const int DataBits = 8;
        private const int ReadTimeoutMilliseconds = 3000;
        private const string LineEnd = "\r\n";
        // ISO-8859-1 keeps each byte the tester sends as one char, which TestData.Parse decodes.
        private const string TextEncoding = "iso-8859-1";

        // The tester answers the upload command with one line; for the models whose connect reply
        // carries the record count, the count is the last comma-separated field of that line.
        private const string UploadCommand = "upload";
        private const string UploadAck = "uploadack";
        private const string AcceptedReply = "OK";
        private const string GetSerialNumberCommand = "getsn";
        private const string SetSerialNumberCommand = "setsn:{0}";
        private const string GetIpAddressCommand = "getip";
        private const string SetIpAddressCommand = "setip:{0}";
        private const string GetIpPortCommand = "getport";
        private const string SetIpPortCommand = "setport:{0}";
        private const string GetTimeCommand = "gettime";
        private const string SetTimeCommand = "settime:{0:yyyy-MM-dd HH:mm:ss}";
        private const string GetCalDateCommand = "getcaldate";
        private const string SetBlueToothMasterCommand = "setbtmaster";
        #endregion

        /// <summary>
        /// Set by Connect and read by GeTestData and DisConnect; it stays null until the first
        /// Connect.
        /// </summary>
        private SerialPort _serialPort;
        /// <summary>
        /// Cleared by each Connect, so after a session that read no record GetGetDataSerialNumber
        /// returns null.
        /// </summary>
        private string _dataSerialNumber;

        /// <summary>
        /// A tester that does not know a command answers with this exact line; Request turns that
        /// reply into NoCommandException.
        /// </summary>
        public string NotCommandString { get; } = "NO this command!";

        public int? Connect(string serialPortName, ProtocolType protocolType)
        {
            _dataSerialNumber = null;
            _serialPort = Open(serialPortName);
            var reply = SendCommand(_serialPort, UploadCommand);
            // For models whose connect reply carries no count the caller gets null and shows
            // progress without a total.
            if (!protocolType.SupportConnectReturnTotalCount())
                return null;
            var fields = reply.Split(',');
            // A reply of "x,y,37" gives 37; a reply with no comma is parsed whole, and a last
            // field that is not a number makes int.Parse throw FormatException.
            return int.Parse(fields[fields.Length - 1]);
        }

        public void DisConnect()
        {
            _serialPort?.Close();
        }

        public TestData GeTestData(ProtocolType protocolType)
        {
            while (true)
            {
                string line;
                try
                {
                    // Blocks up to the 3000 ms read timeout; a tester that stays silent that long
                    // is reported as a lost connection.
                    line = _serialPort.ReadLine();
                }
                catch (TimeoutException)
                {
                    throw ConnectMessageException.LostConnect();
                }
                catch (Exception) when (!_serialPort.IsOpen)
                {
                    // DisConnect was called while the session was reading.
                    throw ConnectMessageException.CloseConnect();
                }

                var fields = line.Split(',');
                // A line whose first field is the acknowledgement word ends the list; null tells
                // the caller's loop to stop.
                if (fields[0] == UploadAck)
                    return null;

                // Parse drops a line it cannot read; the session goes on with the next one.
                var testData = TestData.Parse(fields, protocolType);
                if (testData != null)
                {
                    // Overwritten by each record, so the value left after the loop is the device
                    // number of the last record read.
                    _dataSerialNumber = testData.DeviceNumber;
                    return testData;
                }
            }
        }

        public string GetGetDataSerialNumber()
        {
            return _dataSerialNumber;
        }

        public string GetSerialNumber(string comPort)
        {
            return Request(comPort, GetSerialNumberCommand);
        }

        public void SetSerialNumber(ProtocolType selectedProtocol, string comPort, string serialNumber)
        {
            Set(comPort, string.Format(SetSerialNumberCommand, serialNumber));
        }

        public string GetIpPort(string comPort)
        {
            return Request(comPort, GetIpPortCommand);
        }

        public void SetIpPort(ProtocolType selectedProtocol, string comPort, int ipPort)
        {
            Set(comPort, string.Format(SetIpPortCommand, ipPort));
        }

        public string GetIpAddress(string comPort)
        {
            return Request(comPort, GetIpAddressCommand);
        }

        public void SetIpAddress(ProtocolType selectedProtocol, string comPort, string ipAddress)
        {
            Set(comPort, string.Format(SetIpAddressCommand, ipAddress));
        }

        public void SetTime(ProtocolType selectedProtocol, string comPort)
        {
            // Sends the computer's current local time as yyyy-MM-dd HH:mm:ss, on a 24-hour clock
            // with zero-padded fields.
            Set(comPort, string.Format(SetTimeCommand, DateTime.Now));
        }

        public string GetCalDate(string comPort)
        {
            return Request(comPort, GetCalDateCommand);
        }

        public string GetTime(string comPort)
        {
            return Request(comPort, GetTimeCommand);
        }

        public void SetBlueToothRole(ProtocolType selectedProtocol, string comPort)
        {
            try
            {
                Set(comPort, SetBlueToothMasterCommand);
            }
            catch (NoCommandException)
            {
                // A tester without the Bluetooth command reaches the caller as
                // InvalidOperationException rather than NoCommandException.
                throw new InvalidOperationException();
            }
        }

        public bool GetImages(string portName, string deviceId, int dataId, byte imageIndex)
        {
            using (var port = Open(portName))
            using (var image = new MemoryStream())
            {
                // Block numbers start at 0 and go up by one; the loop ends only when the tester
                // reports no block remaining or a block fails.
                for (short blockIndex = 0; ; blockIndex++)
                {
                    var request = new ImageProtocolRequest(dataId, imageIndex, blockIndex).ProtocolBytes;
                    // Drops stray bytes so that the block read next answers this request.
                    port.DiscardInBuffer();
                    port.Write(request, 0, request.Length);
                    ImageProtocolResponse response;
                    try
                    {
                        response = new ImageProtocolResponse(ReadBlock(port));
                    }
                    catch (Exception exception) when (exception is TimeoutException || exception is InvalidCrcResponseException)
                    {
                        // A timeout, or an InvalidCrcResponseException from the response, abandons
                        // the whole photo: no file is written and the blocks read so far are
                        // dropped.
                        return false;
                    }

                    image.Write(response.ImageBlockBytes, 0, response.ImageBlockBytes.Length);
                    // Reports blocks received and blocks remaining; after block 0 with 4 still to
                    // come, the message carries 1 and 4.
                    this.Publish(new ImageUploadStateChangedMessage(blockIndex + 1, response.ImageBlockCountRemains));
                    if (response.ImageBlockCountRemains <= 0)
                        break;
                }

                // The path is the image base folder joined by plain concatenation with
                // deviceId\dataId_imageIndex.jpg; device D1, record 12, photo 2 gives D1\12_2.jpg
                // after the base path.
                var fileName = StaticHelper.GetImageFolderBasePath() + string.Format("{0}\\{1}_{2}.jpg", deviceId, dataId, imageIndex);
                // Creates the device's folder on first use; a folder that already exists is left
                // as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.WriteAllBytes(fileName, image.ToArray());
                return true;
            }
        }

        private static byte[] ReadBlock(SerialPort port)
        {
            var block = new byte[ImageProtocolResponse.ImagePieceByteCount];
            // Read may return fewer bytes than asked for, so it is repeated until the fixed block
            // size is filled; each call can still time out after 3000 ms.
            for (var read = 0; read < block.Length;)
            {
                read += port.Read(block, read, block.Length - read);
            }
            return block;
        }

        private static SerialPort Open(string portName)
        {
            // No parity and one stop bit; writes use the same 3000 ms timeout as reads.
            var port = new SerialPort(portName, BaudRate, Parity.None, DataBits, StopBits.One)
            {
                NewLine = LineEnd,
                Encoding = Encoding.GetEncoding(TextEncoding),
                ReadTimeout = ReadTimeoutMilliseconds,
                WriteTimeout = ReadTimeoutMilliseconds,
            };
            try
            {
                port.Open();
                return port;
            }
            catch (UnauthorizedAccessException)
            {
                // Access denied on open means another program, or another open of this manager,
                // holds the port.
                throw ConnectMessageException.OccupyConnect();
            }
            catch (IOException)
            {
                throw ConnectMessageException.LostConnect();
            }
        }

        private static string SendCommand(SerialPort port, string command)
        {
            // Clears unread bytes so that the line read next is the reply to this command.
            port.DiscardInBuffer();
            port.WriteLine(command);
            try
            {
                return port.ReadLine();
            }
            catch (TimeoutException)
            {
                throw ConnectMessageException.TimeoutConnect();
            }
        }

        /// <summary>
        /// One parameter command on its own opening of the port.
        /// </summary>
        private string Request(string comPort, string command)
        {
            // The port is opened and closed for each request; while an upload session holds the
            // same port, the open fails and is reported as an occupied port.
            using (var port = Open(comPort))
            {
                var reply = SendCommand(port, command);
                if (reply == NotCommandString)
                    throw new NoCommandException();
                return reply;
            }
        }

        private void Set(string comPort, string command)
        {
            // Publishes true only for the exact reply OK and false for any other reply; an unknown
            // command throws before anything is published.
            this.Publish(new SetResultMessage(Request(comPort, command) == AcceptedReply));
        }
    }
}
