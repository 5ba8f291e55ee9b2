/*
 * Converts between byte arrays and numbers or text: signed big- and little-endian reads of 1, 2 or
 * 4 bytes, an unsigned little-endian read, 4-byte little-endian writes, and byte-to-string
 * conversion. The numeric methods check that the span fits in the array and otherwise return -1 or
 * 0 or write nothing; GetString stops at the end of the array.
 */
using System;
using System.Text;

namespace Transducer
{
    class SSTHelpers
    {
        /// <summary>
        /// Reads a signed big-endian value; the top bit of the first byte decides whether the upper
        /// bytes are filled with 0xFF. Example: bytes FF FE with length 2 give 0xFFFFFFFE, which is
        /// -2. A length other than 1, 2 or 4, or a span past the end, returns -1.
        /// </summary>
        public static int GetBigEndienValue(Byte[] Data, int Index, int length)
        {
            if (Index + length <= Data.Length)
            {
                byte MSB = 0; //filling byte
                if ((Data[Index] & 0x80) == 0x80)
                    MSB = 0xFF;

                if (length == 1)
                {
                    return Data[Index] + (MSB << 8) + (MSB << 16) + (MSB << 24);
                }
                else if (length == 2)
                {
                    return Data[Index + 1] + (Data[Index] << 8) + (MSB << 16) + (MSB << 24); 
                } 
                else if (length == 4)
                {
                    // All four bytes are present, so no fill is needed and the sign comes straight
                    // from the top byte.
                    return (Data[Index + 3] + (Data[Index + 2] << 8) + (Data[Index + 1] << 16) + (Data[Index] << 24));
                }
            }
            return -1;
        }


        /// <summary>
        /// Little-endian counterpart, with the sign taken from the last byte of the span. Example:
        /// 34 12 gives 0x1234 = 4660, while 00 80 gives 0xFFFF8000 = -32768.
        /// </summary>
        public static int GetLittleEndienValue(Byte[] Data, int Index, int length)
        {
            if (Index + length <= Data.Length)
            {
                byte MSB = 0; //filling byte
                if ((Data[Index + length - 1] & 0x80) == 0x80)
                    MSB = 0xFF;

                if (length == 1)
                {
                    return Data[Index] + (MSB << 8) + (MSB << 16) + (MSB << 24);
                }
                else if (length == 2)
                {
                    return (Data[Index]) + (Data[Index + 1] << 8) + (MSB << 16) + (MSB << 24);
                }
                else if (length == 4)
                {
                    return (Data[Index]) + (Data[Index + 1] << 8) + (Data[Index + 2] << 16) + (Data[Index + 3] << 24);
                }
            }
            return -1;
        }

        /// <summary>
        /// Writes the four bytes of Value lowest first, so 0x12345678 becomes 78 56 34 12. Nothing
        /// is written if four bytes do not fit at Index.
        /// </summary>
        public static void SetLittleEndienValue(Byte[] Data, int Value, int Index)
        {
            if (Index + 4 <= Data.Length)
            {
                Data[Index] = (byte)(Value & 0xFF);
                Data[Index + 1] = (byte)((Value >> 8) & 0xFF);
                Data[Index + 2] = (byte)((Value >> 16) & 0xFF);
                Data[Index + 3] = (byte)((Value >> 24) & 0xFF);
            }
        }

        /// <summary>
        /// Same byte layout for an unsigned value.
        /// </summary>
        public static void SetLittleEndienValue(Byte[] Data, uint Value, int Index)
        {
            if (Index + 4 <= Data.Length)
            {
                Data[Index] = (byte)(Value & 0xFF);
                Data[Index + 1] = (byte)((Value >> 8) & 0xFF);
                Data[Index + 2] = (byte)((Value >> 16) & 0xFF);
                Data[Index + 3] = (byte)((Value >> 24) & 0xFF);
            }
        }


        /// <summary>
        /// Zero-extended read with no sign fill; returns 0 for an unsupported length or a span past
        /// the end.
        /// </summary>
        public static uint GetUnsignedLittleEndienValue(Byte[] Data, int Index, int length)
        {
            if (Index + length <= Data.Length)
            {
                if (length == 1)
                {
                    return (uint)Data[Index];
                }
                else if (length == 2)
                {
                    return (uint)(Data[Index]) + (uint)(Data[Index + 1] << 8);
                }
                else if (length == 4)
                {
                    return (uint)(Data[Index]) + (uint)(Data[Index + 1] << 8) +(uint) (Data[Index + 2] << 16) + (uint)(Data[Index + 3] << 24);
                }
            }
            return 0;
        }


        public static string GetString(Byte[] Data, int StartIndex, int Length)
        {
            return GetString(Data, StartIndex, Length, false);
        }

        /// <summary>
        /// Builds the string one byte at a time. Bytes above 15 go through ASCIIEncoding, which
        /// turns values above 127 into '?'; bytes 0 to 15 become '*', except that a 0 ends the
        /// string when Terminated is set. Example: 41 05 42 00 43 gives "A*B" when terminated and
        /// "A*B*C" otherwise.
        /// </summary>
        public static string GetString(Byte[] Data, int StartIndex, int Length, bool Terminated)
        {
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            StringBuilder builder = new StringBuilder();

            for (int i = StartIndex; i < StartIndex + Length; i++)
            {
                if (i >= Data.Length)
                    break;

                if (Data[i] > 15)
                {
                    builder.Append(enc.GetString(Data, i, 1));
                }
                else
                {
                    if (Terminated && Data[i] == 0)
                        return builder.ToString();

                    builder.Append("*");
                }
            }
            return builder.ToString();
        }

    }
}
