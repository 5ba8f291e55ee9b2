namespace BasicData
{
    public static class BDCRC32
    {
        private static readonly uint[] table;

        /// <summary>
        /// The CRC-32 polynomial 0x04C11DB7 bit-reversed, as the right shifts below need it.
        /// </summary>
        private const uint CRC32MASK = 0xEDB88320;

        static BDCRC32()
        {
            table = new uint[256];
            for (ushort i = 0; i < table.Length; i++)
            {
                uint remainder = 0;
                uint value = i;
                for (byte j = 0; j < 8; j++)
                {
                    if (((remainder ^ value) & 0x1) != 0)
                    {
                        remainder = (remainder >> 1) ^ CRC32MASK;
                    }
                    else
                    {
                        remainder >>= 1;
                    }
                    value >>= 1;
                }
                table[i] = remainder;
            }
        }

        public static uint ComputeChecksum(byte[] bytes)
        {
            // Starts at 0xFFFFFFFF and is inverted at the end, as the common zlib-style CRC-32.
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Uses the low byte of the running CRC combined with the next input byte as the
                // table index.
                byte index = (byte)(crc ^ bytes[i]);
                crc = (crc >> 8) ^ table[index];
            }
            return ~crc;
        }
    }
}
