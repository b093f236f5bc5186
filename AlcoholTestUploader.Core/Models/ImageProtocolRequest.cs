/*
 * Builds the fixed 10-byte request frame that asks the device for one block of a record's image
 * file. The constructor writes a 0xFF header, the little-endian record id, the file index, a zero
 * byte, the little-endian block index and an LRC checksum. It keeps the finished frame in
 * ProtocolBytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// 获取图像命令
    /// </summary>
    /// <remarks>
    /// 获取图像命令
    /// 发送 == [FFH] [DATAID4] [IMGIDX] [00H] [K] [...] 3 4 1 1 2
    /// 接收 == [FFH] [DATAID4] [IMGIDX] [00H] [K] [AVAIL1] [AVAIL2] [...] [0] [REMN1] [REMN2] 3 4 1 1 2 2 1024 ( ...）2 2 
    /// 说明： 
    /// DATAID 是检测记录编号，
    /// IMGIDX 图像索引0,1,2,3为照片， 4为视频 
    /// K 是数据块的序号，每个数据块1024字节。   检测设备中的数据图像文件不大于32768字节
    /// AVAIL是 每正常响应一个请求图像命令返回的可用数据，始终为1024字节，除非最后一个数据包
    /// </remarks>
    public class ImageProtocolRequest
    {
        public ImageProtocolRequest(int testDataId, byte fileIndex,short blockIndex)
        {
            TestDataId = testDataId;
            FileIndex = fileIndex;
            BlockIndex = blockIndex;
            // Sums the same bytes the frame carries between header and checksum, only in another
            // order; the zero byte adds nothing, so the checksum covers the whole frame body.
            Crc = CalculateLrc(
                new []{FileIndex,BitConverter.GetBytes(blockIndex)[0], BitConverter.GetBytes(blockIndex)[1]}.Concat(BitConverter.GetBytes(testDataId)).ToArray());

            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(stream))
                {
                    binaryWriter.Write((byte) 0xFF);
                    binaryWriter.Write(testDataId);
                    binaryWriter.Write(fileIndex);
                    binaryWriter.Write((byte) 0x00);
                    binaryWriter.Write(BlockIndex);
                    binaryWriter.Write(Crc);
                    binaryWriter.Flush();

                    ProtocolBytes = stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Negated byte sum truncated to 8 bits, so body plus checksum sums to zero mod 256; for
        /// bytes 0,2,0,1 the sum is 3 and the result is 253.
        /// </summary>
        public static byte CalculateLrc(byte[] bytes)
        {
            int lrcValue = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                lrcValue -= bytes[i];
            }
            return (byte) lrcValue;
        }

        public int TestDataId { get; private set; }

        public byte FileIndex { get; private set; }

        public short BlockIndex { get; private set; }

        public byte Crc { get; private set; }

        public byte[] ProtocolBytes
        {
            get; private set;
        }
    }
}
