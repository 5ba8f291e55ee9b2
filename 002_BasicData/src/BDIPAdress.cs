using System;

using System.Net;

namespace BasicData
{
    /// <summary>
    /// Helperclass for ipadress-conversion
    /// </summary>
    public static class BDIPAdress
    {
        /// <summary>
        /// Converts a string to an unsigned integervalue
        /// </summary>
        /// <param name="IPAdressString">string-presentation of an ip-adress (Ex: 192.168.1.1)</param>
        /// <returns>unsigned integer</returns>
        public static UInt32 StringToUnsigned(string IPAdressString)
        {
            byte[] IPAdress = IPAddress.Parse(IPAdressString).GetAddressBytes();

            UInt32 Retval = IPAdress[0];
            Retval = (Retval << 8) + IPAdress[1];
            Retval = (Retval << 8) + IPAdress[2];
            Retval = (Retval << 8) + IPAdress[3];

            return Retval;
        }
        /// <summary>
        /// Converts an unsigned integer to a string
        /// </summary>
        /// <param name="IPadress">unsigned integer representing an ip-adress</param>
        /// <returns>string-presentation of an ip-adress (Ex: 192.168.1.1)</returns>
        public static string UnsignedToString(UInt32 IPAdress)
        {
            byte[] ByteIPAdress = new byte[4];

            // Unpacks from the lowest byte, so the array ends up in network order again; this
            // inverts StringToUnsigned.
            ByteIPAdress[3] = Convert.ToByte(IPAdress & 0xFF);
            IPAdress >>= 8;
            ByteIPAdress[2] = Convert.ToByte(IPAdress & 0xFF);
            IPAdress >>= 8;
            ByteIPAdress[1] = Convert.ToByte(IPAdress & 0xFF);
            IPAdress >>= 8;
            ByteIPAdress[0] = Convert.ToByte(IPAdress & 0xFF);

            return (new IPAddress(ByteIPAdress)).ToString();
        }
    }
}
