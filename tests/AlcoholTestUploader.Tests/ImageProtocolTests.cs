/*
 * Tests the byte layout of the image transfer protocol. A request frame is built from a data id, a
 * file index and a block index. A fixed-size response block is parsed back into its fields and
 * refused once its LRC no longer matches.
 */
using System.IO;
using System.Linq;
using AlcoholTestUploader.Core.Models;
using Xunit;

namespace AlcoholTestUploader.Tests
{
    public class ImageProtocolTests
    {
        [Fact]
        public void RequestCarriesTheBlockAddressAndItsLrc()
        {
            var request = new ImageProtocolRequest(0x01020304, 2, 0x0105);

            // The frame is 0xFF, the id low byte first, the file index, a zero byte, the block
            // index low byte first, then the LRC. The covered bytes sum to 2+5+1+4+3+2+1 = 18 =
            // 0x12, and 0x12 + 0xEE = 0x100.
            Assert.Equal(new byte[] { 0xFF, 0x04, 0x03, 0x02, 0x01, 0x02, 0x00, 0x05, 0x01, 0xEE }, request.ProtocolBytes);
            // The LRC makes the covered bytes sum to 0 modulo 256.
            Assert.Equal(0, (2 + 5 + 1 + 4 + 3 + 2 + 1 + request.Crc) % 256);
        }

        /// <summary>
        /// Builds a response block with BinaryWriter, which writes little-endian. The payload is
        /// zero-padded to the full payload size, and the appended LRC covers every byte after the
        /// leading 0xFF.
        /// </summary>
        private static byte[] Block(int dataId, byte fileIndex, short blockIndex, byte[] payload, short remains)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((byte) 0xFF);
                writer.Write(dataId);
                writer.Write(fileIndex);
                writer.Write((byte) 0x00);
                writer.Write(blockIndex);
                writer.Write((short) payload.Length);
                writer.Write(payload);
                writer.Write(new byte[ImageProtocolResponse.ImagePiecePayloadByteCount - payload.Length]);
                writer.Write(remains);
                writer.Flush();
                var bytes = stream.ToArray();
                return bytes.Concat(new[] { ImageProtocolResponse.CalculateLrc(bytes.Skip(1).ToArray()) }).ToArray();
            }
        }

        [Fact]
        public void ResponseBlockIsParsedAndACorruptedOneRefused()
        {
            var payload = Enumerable.Range(0, 300).Select(i => (byte) i).ToArray();
            var bytes = Block(77, 1, 3, payload, 4);
            Assert.Equal(ImageProtocolResponse.ImagePieceByteCount, bytes.Length);

            var response = new ImageProtocolResponse(bytes);

            Assert.Equal(77, response.TestDataId);
            Assert.Equal(1, response.FileIndex);
            Assert.Equal(3, response.BlockIndex);
            Assert.Equal(payload, response.ImageBlockBytes);
            Assert.Equal(4, response.ImageBlockCountRemains);

            // The payload starts at offset 11, so byte 20 is inside it. Flipping one bit changes
            // the byte sum, and the stored LRC no longer matches.
            bytes[20] ^= 0x10;
            Assert.Throws<InvalidCrcResponseException>(() => new ImageProtocolResponse(bytes));
        }
    }
}
