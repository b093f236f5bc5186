/*
 * Parses one 1038-byte image block reply and verifies its LRC. Fields are read little-endian in
 * frame order: header, record id, file index, a skipped byte, block index, valid byte count, a
 * 1024-byte payload area, remaining block count and checksum. Only the valid payload bytes are
 * kept.
 */
using System.IO;
using System.Linq;

namespace AlcoholTestUploader.Core.Models
{
    /// <summary>
    /// 数据块
    /// </summary>
    public class ImageProtocolResponse
    {
        public ImageProtocolResponse(byte[] sourceProtocolBytes)
        {
            using (MemoryStream stream = new MemoryStream(sourceProtocolBytes))
            {
                using (BinaryReader binaryReader = new BinaryReader(stream))
                {
                    binaryReader.ReadByte();
                    TestDataId = binaryReader.ReadInt32();
                    FileIndex = binaryReader.ReadByte();
                    binaryReader.ReadByte();
                    BlockIndex = binaryReader.ReadInt16();
                    AvliableImageBlockCount = binaryReader.ReadInt16();
                    ImageBlockBytes = binaryReader.ReadBytes(AvliableImageBlockCount);
                    // Skips the unused tail of the payload area so the remaining count lines up; a
                    // valid count above 1024 makes this length negative, and ReadBytes then
                    // throws.
                    binaryReader.ReadBytes(ImagePiecePayloadByteCount - AvliableImageBlockCount);
                    ImageBlockCountRemains = binaryReader.ReadInt16();
                    Crc = binaryReader.ReadByte();

                    // Recomputes the checksum over indices 1 through 1036, everything between the
                    // header and the checksum byte, and throws InvalidCrcResponseException on a
                    // mismatch.
                    byte crc = CalculateLrc(sourceProtocolBytes.Skip(1).Take(ImagePieceByteCount - 2).ToArray());

                    if (Crc != crc)
                        throw new InvalidCrcResponseException();
                }
            }
        }

        /// <summary>
        /// Frame size: 1+4+1+1+2+2+1024+2+1 bytes.
        /// </summary>
        public const int ImagePieceByteCount = 1038;

        public const int ImagePiecePayloadByteCount = 1024;

        public static byte CalculateLrc(byte[] bytes)
        {
            int lrcValue = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                lrcValue -= bytes[i];
            }
            return (byte)lrcValue;
        }

        public short AvliableImageBlockCount
        {
            get; set;
        }

        public int TestDataId
        {
            get; private set;
        }

        public byte FileIndex
        {
            get; private set;
        }

        public short BlockIndex
        {
            get; private set;
        }

        public byte Crc
        {
            get; private set;
        }

        public short ImageBlockCountRemains
        {
            get; private set;
        }

        public byte[] ImageBlockBytes
        {
            get; private set;
        }
    }
}
