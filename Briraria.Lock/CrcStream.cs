using System;
using System.IO;

namespace Briraria.Lock
{
    /// <summary>
    /// Reads a stream and computes the CRC-32 (IEEE 802.3, the zip/PNG one) of what it read.
    /// Disposing it disposes the stream.
    /// </summary>
    public class CrcStream : IDisposable
    {
        private static readonly uint[] _table = CreateTable();
        private readonly Stream _stream;

        public CrcStream(Stream stream)
        {
            _stream = stream;
        }

        public long Length
        {
            get { return _stream.Length; }
        }

        /// <summary>
        /// Reads up to count bytes from the stream's position into buffer at offset and returns
        /// the CRC-32 of the bytes read, for example 3421780262 (0xCBF43926) for "123456789".
        /// </summary>
        public uint GetCRC32(byte[] buffer, int offset, int count)
        {
            int read = 0, n;
            while (read < count && (n = _stream.Read(buffer, offset + read, count - read)) > 0)
                read += n;

            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + read; i++)
                crc = _table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }
    }
}
