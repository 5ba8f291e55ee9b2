/*
 * Base for service requests and responses with function codes 0x47/0x48: index 8 holds the
 * sub-command, index 9 the payload length, and the payload starts at index 10.
 * GetModbusMessageLength adds the four bytes from the address to the length byte onto the payload
 * length. Subclasses must therefore set ServiceMessageLength to match their payload, or the
 * completeness check waits for the wrong amount. The article and version helpers encode or decode
 * fields at fixed payload offsets.
 */
using System;
using System.Text;
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessage : MCModbusMessage
    {
        // Standard
        public const int MODBUS_SUBFUNCTIONINDEX = 8;
        const int MODBUS_LENGTHINDEX = 9;


        public enum T_ApplicationType
        {
            Application = 0,
            Loader
        }

        /// <summary>
        /// The guard logs an error when the function code is a register read or its error reply,
        /// but index 8 is accessed anyway.
        /// </summary>
        public T_ModbusSubCommandID SubCommandID
        {
            get
            {
                if (CommandID == T_ModbusCommandID.ReadRegister || CommandID == T_ModbusCommandID.ReadRegisterError)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                return (T_ModbusSubCommandID)m_MessageData[MODBUS_SUBFUNCTIONINDEX];
            }
            set
            {
                if (CommandID == T_ModbusCommandID.ReadRegister || CommandID == T_ModbusCommandID.ReadRegisterError)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                m_MessageData[MODBUS_SUBFUNCTIONINDEX] = (byte)value;
            }
        }
        /// <summary>
        /// A single byte, so lengths above 255 keep only their low 8 bits when written.
        /// </summary>
        public int ServiceMessageLength
        {
            get { return m_MessageData[MODBUS_LENGTHINDEX]; }
            set { m_MessageData[MODBUS_LENGTHINDEX] = (byte)value; }
        }

        public MCModbusServiceMessage(IECCollector ErrorCollector) : base(ErrorCollector)
        {
            // Default payload of eight bytes (indices 10–17), kept unless a subclass constructor
            // sets another length.
            ServiceMessageLength = 8;
        }

        /// <summary>
        /// Example: a length of 8 gives 12, so over TCP the frame is complete at 18 loaded bytes.
        /// </summary>
        override public int GetModbusMessageLength()
        {
            return (ServiceMessageLength + 4);
        }

        // helper
        const int MODBUS_ARTICLEINDEX = 10;
        const int MODBUS_ARTICLEINDEXSUB1 = 14;
        const int MODBUS_ARTICLEINDEXSUB2 = 15;
        const int MODBUS_ARTICLEINDEXSUB3 = 16;


        /// <summary>
        /// Builds the article from three characters read from index 16 down to 14, then the 4-byte
        /// little-endian number at indices 10–13, padded to six digits. Example: 'X', 'Y', 'Z' at
        /// 16, 15, 14 and the number 42 give "XYZ000042".
        /// </summary>
        protected string GetArticle_()
        {
            Encoding Enc = Encoding.ASCII;
            char[] Char = new char[1];
            StringBuilder SB = new StringBuilder();

            Enc.GetChars(m_MessageData, MODBUS_ARTICLEINDEXSUB3, 1, Char, 0);
            SB.Append(Char[0]);
            Enc.GetChars(m_MessageData, MODBUS_ARTICLEINDEXSUB2, 1, Char, 0);
            SB.Append(Char[0]);
            Enc.GetChars(m_MessageData, MODBUS_ARTICLEINDEXSUB1, 1, Char, 0);
            SB.Append(Char[0]);
            int Value = GetLittleEndienData(m_MessageData, MODBUS_ARTICLEINDEX, 4);
            SB.Append(Value.ToString("D6"));

            return SB.ToString();
        }

        /// <summary>
        /// Inverse of GetArticle_: the first three characters go to indices 16, 15 and 14, and the
        /// rest must parse as an int for indices 10–13. Strings shorter than four characters are
        /// rejected before anything is written. A non-numeric or overflowing rest is logged after
        /// the three prefix bytes have already been stored.
        /// </summary>
        protected void SetArticle_(string ArticleString)
        {
            if (ArticleString.Length < 4)
            {
                m_ErrorCollector.AddError(new ECTextEntry(String.Format("Article string \"{0}\" has wrong format. Expected: \"AAAN\"", ArticleString)));
                return;
            }

            char[] ArticlePrefix = ArticleString.ToCharArray(0, 3);
            for (int i = 0; i < 3; i++)
            {
                m_MessageData[MODBUS_ARTICLEINDEXSUB3 -i ] = (byte)ArticlePrefix[i];
            }

            string ArticleSub1 = ArticleString.Substring(3);
 
            int Artikelnummer = 0;
            try
            {
                Artikelnummer = Convert.ToInt32(ArticleSub1);
            }
            catch
            {
                m_ErrorCollector.AddError(new ECTextEntry(String.Format("Article string \"{0}\" has wrong format. Expected: \"AAAN\"", ArticleString)));
                return;
            }
            SetLittleEndienData(m_MessageData, MODBUS_ARTICLEINDEX, Artikelnummer, 4);

        }

        /// <summary>
        /// Example: (1, 2, 3) gives "V1.02.003"; the format digits are minimum widths, so larger
        /// numbers simply print longer.
        /// </summary>
        public static string CreateVersionString(uint MainRelease, uint Release, uint Bugfix)
        {
            return String.Format("V{0}.{1}.{2}", MainRelease.ToString("d1"), Release.ToString("d2"), Bugfix.ToString("d3"));
        }

        /// <summary>
        /// Reads the main release from index 11, the release from index 12, and the bug-fix number
        /// as two little-endian bytes at 13–14; index 10 is not used.
        /// </summary>
        protected string GetVersion_()
        {
            uint MainRelease = (uint)GetLittleEndienData(m_MessageData, MODBUS_ARTICLEINDEX + 1, 1);
            uint Release= (uint)GetLittleEndienData(m_MessageData, MODBUS_ARTICLEINDEX + 2, 1);
            uint Bugfix = (uint)GetLittleEndienData(m_MessageData, MODBUS_ARTICLEINDEX + 3, 2);

            return CreateVersionString(MainRelease, Release, Bugfix);
        }

    }
}
