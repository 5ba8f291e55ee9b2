/*
 * Maps named meter identification fields onto fixed byte offsets of the inherited m_MessageData
 * buffer, and defines small request and response subclasses whose constructors set CommandID and
 * SubCommandID and, for requests with a payload, fill the matching fields. Most properties go
 * through the inherited GetLittleEndienData and SetLittleEndienData with a length of 1, 2 or 4
 * bytes. MeterMAC indexes the buffer directly, and DateCode splits a date into three single bytes.
 * The offsets overlap heavily, because bytes 10..17 are reused by different fields, so which
 * property gives a meaningful value depends on the sub-command of the message at hand. A caller
 * builds a request subclass and reads an answer through the properties that belong to that
 * answer's sub-command.
 */
using System;
using System.Windows.Forms;
using ErrorCollector;

namespace ModbusCommunication
{
    /// <summary>
    /// abstract class for all meter identification service messages
    /// </summary>
    public abstract class MCModbusServiceMessageMeterIdentification : MCModbusServiceMessage
    {
        /// <summary>
        /// Baudrate der seriellen Schnittstelle
        /// </summary>
        public enum T_Baudrate
        {
            /// <summary>
            /// Undefined takes the value 0, so a zero byte in the baud slot reads back as
            /// Undefined. The rates follow as 1 to 5, from fastest to slowest, and SerialBaud
            /// stores that small number in one byte, not the rate itself.
            /// </summary>
            Undefined,
            Baudrate_115200,
            Baudrate_57600,
            Baudrate_38400,
            Baudrate_19200,
            Baudrate_9600
        }
        /// <summary>
        /// Parity der seriellen Schnittstelle
        /// </summary>
        public enum T_Parity
        { 
            /// <summary>
            /// Undefined is 0 and the parities follow as 1 to 3. Parity stores this number in the
            /// single byte at offset 11.
            /// </summary>
            Undefined,
            Parity_none,
            Parity_odd,
            Parity_even
        }
        /// <summary>
        /// StopBits der seriellen Schnittstelle
        /// </summary>
        public enum T_Stopbits
        { 
            /// <summary>
            /// Undefined is 0, Stopbits_none 1, Stopbits_one 2 and Stopbits_two 3. The byte that
            /// Stopbits writes at offset 12 is therefore this enum position and not a stop bit
            /// count: Stopbits_two goes out as 3.
            /// </summary>
            Undefined,
            Stopbits_none,
            Stopbits_one,
            Stopbits_two
        }
        /// <summary>
        /// Kommandoart für NTP-Anfragen
        /// </summary>
        public enum T_NTP_Service_Function
        {
            /// <summary>
            /// These explicit codes go into the four bytes at offset 10 through NTPServiceCommand.
            /// NTP_Server_1 is written as 2, not 1.
            /// </summary>
            NTP_OperationMode = 0x0001,
            NTP_Server_1 = 0x0002,
            NTP_Server_2 = 0x0003
        }
        /// <summary>
        /// Operation mode values: 0 is synchronisation off, and the next member takes 1.
        /// </summary>
        public enum T_NTP_OperationMode
        {
           NTP_SynchronisationOff = 0, 
           /// <summary>
           /// Implicitly 1, the value after NTP_SynchronisationOff.
           /// </summary>
           NTP_SynchronisationOn,
           /// <summary>
           /// Neither off nor on: the value before the central unit has answered.
           /// </summary>
           PlugAndPlay = 2
        }

        #region Sonstige Konstanten
        /// <summary>
        /// Byte offsets into m_MessageData. Fields with equal offsets share storage. Offset 14
        /// starts the serial number, IP, subnet mask, gateway, date code and config version, and
        /// SerialNumber's four bytes 14..17 cover every one of them.
        /// </summary>
        private const int MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX            = 14;
        /// <summary>
        /// The one-byte Modbus ID at 13 sits just before the serial number, so the two do not
        /// collide. SoftwareVersionThirdValue reads two bytes from here, 13..14.
        /// </summary>
        private const int MODBUS_METERID_INDEX                               = 13;
        /// <summary>
        /// The MAC starts at 12 and runs six bytes to 17, so it spans the board type, the Modbus ID
        /// and the whole serial number area.
        /// </summary>
        private const int MODBUS_METERMAC_INDEX                              = 12;
       
        /// <summary>
        /// IP, subnet mask and gateway all begin at 14 and are four bytes long, so they are three
        /// names for the same slot 14..17.
        /// </summary>
        private const int MODBUS_METERIP_INDEX                               = 14;
        private const int MODBUS_METERSUBNETMASK_INDEX                       = 14;
        private const int MODBUS_METERGATEWAY_INDEX                          = 14;

        /// <summary>
        /// The date code uses bytes 14, 15 and 16 for day, month and year, inside the serial number
        /// span.
        /// </summary>
        private const int MODBUS_METERDATECODE_INDEX                         = 14;
        private const int MODBUS_CENTRAL_UNIT_CONFIG_VERSION_INDEX           = 14;
        /// <summary>
        /// BoardType covers bytes 12..13. That is the same span as the first bytes of the MAC.
        /// </summary>
        private const int MODBUS_CENTRAL_UNIT_BOARD_TYPE_INDEX               = 12;
        /// <summary>
        /// Offset 10 is shared by several fields: the two-byte board version, the one-byte response
        /// delay, baud rate and hardware provider, and the four-byte NTP command, which covers
        /// 10..13.
        /// </summary>
        private const int MODBUS_CENTRAL_UNIT_BOARD_VERSION_INDEX            = 10;
        private const int MODBUS_CENTRAL_UNIT_SERIAL_RESPONSE_DELAY_INDEX    = 10;
        private const int MODBUS_CENTRAL_UNIT_SERIAL_BAUD_INDEX              = 10;
        /// <summary>
        /// Parity at 11 and stop bits at 12 follow the baud byte at 10, so the three serial
        /// settings occupy adjacent single bytes. The first two software version parts reuse these
        /// same two bytes.
        /// </summary>
        private const int MODBUS_CENTRAL_UNIT_SERIAL_PARITY_INDEX            = 11;
        private const int MODBUS_CENTRAL_UNIT_SERIAL_STOPBITS_INDEX          = 12;
        private const int MODBUS_CENTRAL_UNIT_HARDWARE_PROVIDER_INDEX        = 10;
        #endregion

        #region Funktionscodes
        /// <summary>
        /// Zählernummer
        /// </summary>
        public int SerialNumber
        {
            get
            {
                // Reads the four bytes 14..17 as an int through the inherited helper.
                // MCModbusServiceMessageMeterSetSerialNumber therefore casts its uint argument
                // before storing it here.
                return (GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX, 4));
            }
            set
            {
                // Writes all four bytes 14..17, which replaces any IP, subnet mask, gateway, date
                // code or config version already held there.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX, value, 4);
            }
        }

        /// <summary>
        /// Konfigurations-Version
        /// </summary>
        public int ConfigVersion
        {
            get
            {
                // Reads two bytes, 14..15, the same span as ConfigurationVersion, so both
                // properties read and write identical data.
                return (GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_CONFIG_VERSION_INDEX, 2));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_CONFIG_VERSION_INDEX, value, 2);
            }
        }

        /// <summary>
        /// Boardtype
        /// </summary>
        public int BoardType
        {
            get
            {
                // Reads bytes 12..13, which are also the first two MAC bytes. Reading BoardType on
                // a MAC answer yields part of the MAC.
                return (GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_BOARD_TYPE_INDEX, 2));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_BOARD_TYPE_INDEX, value, 2);
            }
        }

        /// <summary>
        /// Boardversion
        /// </summary>
        public int BoardVersion
        {
            get
            {
                // Reads bytes 10..11. Its first byte is also the response delay, baud and hardware
                // provider byte.
                return (GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_BOARD_VERSION_INDEX, 2));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_BOARD_VERSION_INDEX, value, 2);
            }
        }

        public int SerialResponseDelay
        {
            get
            {
                // Reads only byte 10, so the delay is carried in a single byte.
                return (GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_RESPONSE_DELAY_INDEX, 1));
            }
            set
            {
                // Writes one byte at offset 10 and leaves 11..17 as they are.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_RESPONSE_DELAY_INDEX, value, 1);
            }
        }

        // Baudrate
        public T_Baudrate SerialBaud
        {
            get
            {
                // The raw byte is cast to T_Baudrate without a range check, so a byte of 7 gives a
                // T_Baudrate value with no name rather than an exception.
                return ((T_Baudrate)GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_BAUD_INDEX, 1));
            }
            set
            {
                // Stores the enum's number, so Baudrate_9600 goes out as 5 and Baudrate_115200 as
                // 1.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_BAUD_INDEX, (int)value, 1);
            }
        }

        // Parity
        public T_Parity Parity
        {
            get
            {
                // Uses the same unchecked cast as SerialBaud, so a parity byte of 4 or more gives
                // a T_Parity value with no name.
                return ((T_Parity)GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_PARITY_INDEX, 1));
            }
            set
            {
                // Writes the enum number into byte 11, so Parity_even becomes 3.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_PARITY_INDEX, (int)value, 1);
            }
        }

        // Stopbit
        public T_Stopbits Stopbits
        {
            get
            {
                // Byte 12 is also the first byte of BoardType and of the MAC, so this reading only
                // fits a serial configuration answer.
                return ((T_Stopbits)GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_STOPBITS_INDEX, 1));
            }
            set
            {
                // Writes only byte 12, leaving the parity byte before it and the Modbus ID byte
                // after it unchanged.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_STOPBITS_INDEX, (int)value, 1);
            }
        }

        // Hardwareprovider
        public int HardwareProvider
        {
            get
            {
                // Reads byte 10 again, so a hardware provider answer carries its value in the same
                // slot as the baud rate and the response delay.
                return (GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_HARDWARE_PROVIDER_INDEX, 1));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_HARDWARE_PROVIDER_INDEX, value, 1);
            }
        }

        /// <summary>
        /// Modbus-ID
        /// </summary>
        public int ModbusID
        {
            get
            {
                // Byte 13 is also the second byte of BoardType and of the MAC, and the first byte
                // of SoftwareVersionThirdValue.
                return (GetLittleEndienData(m_MessageData, MODBUS_METERID_INDEX, 1));
            }
            set
            {
                // Writing the ID leaves bytes 14..17 untouched, so
                // MCModbusServiceMessageMeterSetModbusID can set the serial number and the ID in
                // either order.
                SetLittleEndienData(m_MessageData, MODBUS_METERID_INDEX, value, 1);
            }
        }

        /// <summary>
        /// Datecode des Zählers
        /// </summary>
        public object DateCode
        {
            get
            {
                int Tag;
                int Monat;
                int Jahr;
                object Datum;
                
                // Day, month and two-digit year sit in bytes 14, 15 and 16. Byte 17 is not part of
                // the date.
                Tag   = GetLittleEndienData(m_MessageData, MODBUS_METERDATECODE_INDEX + 0, 1);
                Monat = GetLittleEndienData(m_MessageData, MODBUS_METERDATECODE_INDEX + 1, 1);
                // The year byte counts from 2000, so a stored 24 reads as 2024.
                Jahr  = GetLittleEndienData(m_MessageData, MODBUS_METERDATECODE_INDEX + 2, 1) + 2000;

                // Null is the result whenever the three bytes do not form a real date.
                Datum = null;
                try
                {
                    // DateTime throws ArgumentOutOfRangeException for impossible dates, such as
                    // day 0, month 13 or 31 February. The empty catch turns that into a null
                    // return, so a caller must test for null before casting the result to
                    // DateTime.
                    Datum = new DateTime(Jahr, Monat, Tag);
                }
                catch
                {
                }
                return (Datum);
            }
            set
            {
                // A value that is null, or that is not exactly a DateTime, is ignored and the
                // buffer stays unchanged.
                if (value != null && value.GetType() == typeof(DateTime))
                {
                    SetLittleEndienData(m_MessageData, MODBUS_METERDATECODE_INDEX + 0, ((DateTime)value).Day, 1);
                    SetLittleEndienData(m_MessageData, MODBUS_METERDATECODE_INDEX + 1, ((DateTime)value).Month, 1);
                    // Only the last two year digits are kept: 2024 becomes 24, and the getter adds
                    // 2000 back. The round trip holds for the years 2000..2099, while 1999 is
                    // stored as 99 and reads back as 2099.
                    SetLittleEndienData(m_MessageData, MODBUS_METERDATECODE_INDEX + 2, ((DateTime)value).Year % 100, 1);
                }
            }
        }
        /// <summary>
        /// MAC-Adresse des Moduls
        /// </summary>
        public ulong MeterMAC
        {
            get
            {
                ulong l_MAC;
                ulong l_MACComponent;
                
                l_MAC = 0;
                // Walks bytes 12..17 in order and shifts the total left by eight bits before each
                // add, so byte 12 ends up most significant. Bytes 00 1A 2B 3C 4D 5E give
                // 0x001A2B3C4D5E, and the top 16 bits of the ulong stay zero.
                for (int Position = 0 ; Position < 6; Position ++)
                {
                    l_MAC <<= 8;
                    // Indexes the buffer directly instead of using the helper, so the byte order
                    // of the MAC is set by this loop alone.
                    l_MACComponent = m_MessageData[MODBUS_METERMAC_INDEX + Position];
                    l_MAC +=  l_MACComponent;
                }
                return (l_MAC);
            }
            set
            {
                ulong l_MAC;
                byte  l_MACByte;
                                                              
                l_MAC = value;
                // Works as the mirror of the getter. The lowest byte of the value goes to index
                // 17, the next to 16, and so on down to 12, so 0x001A2B3C4D5E is written back as
                // 00 1A 2B 3C 4D 5E. Bits above the low 48 are shifted out and dropped.
                for (int Position = 0; Position < 6; Position++)
                {
                    l_MACByte = (byte)(l_MAC & 0xFF);
                    l_MAC >>= 8;
                    m_MessageData[5 + MODBUS_METERMAC_INDEX - Position] = l_MACByte;
                }
            }
        }

        /// <summary>
        /// IP-Adresse des Moduls
        /// </summary>
        public uint MeterIP
        {
            get
            {
                // Casts the helper's int for bytes 14..17 to uint. The same four bytes back
                // SerialNumber, MeterSubnetMask, MeterGateway, MeterVersion and
                // NTPServiceCommandData.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_METERIP_INDEX, 4));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_METERIP_INDEX, (int)value, 4);
            }
        }
        /// <summary>
        /// Funktionscode für NTP-Anfragen
        /// </summary>
        public T_NTP_Service_Function NTPServiceCommand
        {
            get
            {
                // Reads four bytes from offset 10, that is 10..13, so the command spans the baud,
                // parity, stop bit and Modbus ID bytes. The NTP codes 1..3 leave three of those
                // four bytes at zero.
                return ((T_NTP_Service_Function)GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_RESPONSE_DELAY_INDEX, 4));
            }
            set
            {
                // Writes all of 10..13, overwriting any serial setting or Modbus ID held in those
                // bytes.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_RESPONSE_DELAY_INDEX, (int)value, 4);
            }
        }
        /// <summary>
        /// Funktionsdaten für NTP-Anfragen
        /// </summary>
        public uint NTPServiceCommandData
        {
            get
            {
                // The argument of the command sits directly after its four bytes, in 14..17, so
                // the command and its data do not overlap.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_METERIP_INDEX, 4));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_METERIP_INDEX, (int)value, 4);
            }
        }

        /// <summary>
        /// Subnetmask des Moduls
        /// </summary>
        public uint MeterSubnetMask
        {
            get
            {
                // Reads the same bytes 14..17 as MeterIP, so only the sub-command tells an IP
                // answer from a subnet mask answer.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_METERSUBNETMASK_INDEX, 4));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_METERSUBNETMASK_INDEX, (int)value, 4);
            }
        }
        /// <summary>
        /// Gateway des Moduls
        /// </summary>
        public uint MeterGateway
        {
            get
            {
                // Also reads bytes 14..17, so the gateway, the subnet mask and the IP are views of
                // one slot.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_METERGATEWAY_INDEX, 4));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_METERGATEWAY_INDEX, (int)value, 4);
            }
        }
        /// <summary>
        /// Versionscode des Metercodes
        /// </summary>
        public uint MeterVersion
        {
            get
            {
                // Reads the same four bytes as MeterIP, 14..17, as one 32-bit version code.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_METERIP_INDEX, 4));
            }
            set
            {
                // The mask 0xFFFFFFFF keeps all 32 bits, so the value stored is the cast int
                // itself.
                SetLittleEndienData(m_MessageData, MODBUS_METERIP_INDEX, ((int)value & unchecked((int)0xFFFFFFFF)), 4);
            }
        }
        /// <summary>
        /// 1. Teil des Versionscode mit Applikationscode
        /// </summary>
        public uint SoftwareVersionFirstValue
        {
            get
            {
                // The first version part is byte 11, the parity slot.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_PARITY_INDEX, 1));
            }
            set
            {
                // Keeps only the low byte before storing, so 0x1234 is written as 0x34.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_PARITY_INDEX, ((int)value & 0xFF), 1);
            }
        }
        /// <summary>
        /// 2. Teil des Versionscode 
        /// </summary>
        public uint SoftwareVersionSecondValue
        {
            get
            {
                // The second version part is byte 12, the stop bit slot and first BoardType byte.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_STOPBITS_INDEX, 1));
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_STOPBITS_INDEX, ((int)value & 0xFF), 1);
            }
        }
        /// <summary>
        /// 3. Teil des Versionscode
        /// </summary>
        public uint SoftwareVersionThirdValue
        {
            get
            {
                // The third version part is two bytes, 13..14, spanning the Modbus ID byte and the
                // first serial number byte. Together the three parts cover bytes 11..14.
                return ((uint)GetLittleEndienData(m_MessageData, MODBUS_METERID_INDEX, 2));
            }
            set
            {
                // Keeps 16 bits before storing, so 0x12345 is written as 0x2345.
                SetLittleEndienData(m_MessageData, MODBUS_METERID_INDEX, ((int)value & 0xFFFF), 2);
            }
        }
        /// <summary>
        /// Applicationstyp für die Rückgabe in der Anforderung der Version
        /// </summary>
        public T_ApplicationType ApplicationType
        {
            get
            {
                // Reads byte 15, the second byte of the config version span 14..15. The cast to
                // T_ApplicationType does no range check.
                return ((T_ApplicationType)GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_CONFIG_VERSION_INDEX + 1, 1));
            }
            set
            {
                // Writes the low byte of the value over the second byte of the ConfigVersion span.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_CONFIG_VERSION_INDEX+1, ((int)value & 0xFF), 1);
            }
        }
        /// <summary>
        /// Zu schreibende Config-Version
        /// </summary>
        public int ConfigurationVersion
        {
            get
            {
                // Bytes 14..15, as ConfigVersion, beside BoardType at 12..13.
                return (GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_CONFIG_VERSION_INDEX, 2));
            }
            set
            {
                // Performs the same write as the ConfigVersion setter, to bytes 14..15.
                SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_CONFIG_VERSION_INDEX, value, 2);
            }
        }

        #endregion

     

        #region Konstruktor
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterIdentification(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // nothing to do
        }
        #endregion

    }

    /// <summary>
    /// Anforderung des Datums des Zählers
    /// </summary>
    public class MCModbusServiceMessageMeterGetDate : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetDate(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // Pairs FunctionRequest with GetMeterDate, and the request carries no other field. The
            // date comes back in an answer read through DateCode.
            this.CommandID    = T_ModbusCommandID.FunctionRequest; ;
            this.SubCommandID = T_ModbusSubCommandID.GetMeterDate;
        }
    }
    /// <summary>
    /// Rückgabe des Datums des Zählers- endoced in DateCode
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerDate : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerDate(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // A received date answer is read through DateCode, which returns null when bytes
            // 14..16 do not form a valid date.
            this.CommandID    = T_ModbusCommandID.FunctionResponse; ;
            this.SubCommandID = T_ModbusSubCommandID.MeterDateAnswer;
        }
    }
    /// <summary>
    /// Anforderung des Artikels
    /// </summary>
    public class MCModbusServiceMessageMeterGetArticle : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetArticle(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // The article request carries no fields beyond the two IDs.
            this.CommandID    = T_ModbusCommandID.FunctionRequest; ;
            this.SubCommandID = T_ModbusSubCommandID.GetMeterArticle;
        }
    }
    /// <summary>
    /// Rückgabe des Artikels 
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerArticle : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerArticle(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // Marks the message as the article answer, whose payload GetArticle returns.
            this.CommandID    = T_ModbusCommandID.FunctionResponse; ;
            this.SubCommandID = T_ModbusSubCommandID.MeterArticleAnswer;
        }
        /// <summary>
        /// getter des Artikels 
        /// </summary>
        public string GetArticle()
        {
            // Forwards to the inherited GetArticle_ and returns its string unchanged.
            return (GetArticle_());
        }
    }

    /// <summary>
    /// Anforderung der Applicationsversion
    /// </summary>
    public class MCModbusServiceMessageMeterGetSoftwareVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetSoftwareVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionRequest; ;
            // GetMeterVersion asks for the application version. The reply comes as
            // MeterVersionAnswer and is read through the answer class below.
            this.SubCommandID = T_ModbusSubCommandID.GetMeterVersion;
        }
    }
    /// <summary>
    /// Rückgabe der Applicationsversion 
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerSoftwareVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerSoftwareVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionResponse; ;
            this.SubCommandID = T_ModbusSubCommandID.MeterVersionAnswer;
        }
        /// <summary>
        /// Getter der Applicationsversion 
        /// </summary>
        public string GetVersion()
        {
            // Forwards to the inherited GetVersion_. The firmware version answer uses the same
            // helper, so the two answers differ only in their SubCommandID.
            return (GetVersion_());
        }
    }
    /// <summary>
    /// Anforderung der VersionsInfo
    /// </summary>
    public class MCModbusServiceMessageMeterGetFirmwareVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetFirmwareVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionRequest; ;
            // The firmware version has its own sub-command, GetMeterFirmwareVersion, separate from
            // the application version request.
            this.SubCommandID = T_ModbusSubCommandID.GetMeterFirmwareVersion;
        }
    }
    /// <summary>
    /// Rückgabe der Versions-Info
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerFirmwareVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerFirmwareVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionResponse; ;
            this.SubCommandID = T_ModbusSubCommandID.MeterFirmwareVersionAnswer;
        }
        /// <summary>
        /// Getter der Versions-Info
        /// </summary>
        public string GetVersion()
        {
            // Decodes the answer the same way as GetVersion of the software version answer.
            return (GetVersion_());
        }
    }

    /// <summary>
    /// Anforderung der Konfigurationsversion
    /// </summary>
    public class MCModbusServiceMessageMeterGetConfigVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetConfigVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = T_ModbusCommandID.FunctionRequest; ;
            // Goes out with GetMeterBoardInfo, the same sub-command as the board type, board
            // version and board info requests, so all four build identical headers. What differs
            // is only the property the caller reads from the MeterBoardInfo answer.
            this.SubCommandID = T_ModbusSubCommandID.GetMeterBoardInfo;
        }
    }
    /// <summary>
    /// Rückgabe der Konfigurationsversion - endet in ConfigVersion
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerConfigVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerConfigVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionResponse; ;
            // Answers with MeterBoardInfo, and ConfigVersion reads bytes 14..15 of it.
            this.SubCommandID = T_ModbusSubCommandID.MeterBoardInfo;
        }
    }
    
    /// <summary>
    /// Anforderung des Board-Typs
    /// </summary>
    public class MCModbusServiceMessageMeterGetBoardType : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetBoardType(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionRequest; ;
            // Uses the same GetMeterBoardInfo request as the config version request.
            this.SubCommandID = T_ModbusSubCommandID.GetMeterBoardInfo;
        }
    }
    /// <summary>
    /// Rückgabe des Board-Typs - endoced in BoardType
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerBoardType : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerBoardType(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionResponse; ;
            // Answers with MeterBoardInfo, and BoardType reads bytes 12..13 of it.
            this.SubCommandID = T_ModbusSubCommandID.MeterBoardInfo;
        }
    }
    
    /// <summary>
    /// Anforderung der Boardversion
    /// </summary>
    public class MCModbusServiceMessageMeterGetBoardVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetBoardVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionRequest; ;
            // Also goes out as a GetMeterBoardInfo request.
            this.SubCommandID = T_ModbusSubCommandID.GetMeterBoardInfo;
        }
    }
    /// <summary>
    /// Rückgabe der Boardversion- endoced in BoardVersion
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerBoardVersion : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerBoardVersion(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionResponse; ;
            // BoardVersion reads bytes 10..11. With BoardType at 12..13 and ConfigVersion at
            // 14..15, one MeterBoardInfo answer holds all three values in 10..15.
            this.SubCommandID = T_ModbusSubCommandID.MeterBoardInfo;
        }
    }
    
    /// <summary>
    /// Set Seriennummer
    /// </summary>
    public class MCModbusServiceMessageMeterSetSerialNumber : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetSerialNumber(uint Number, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = T_ModbusSubCommandID.SetMeterSerialNumber;
            // SerialNumber takes an int, hence the cast of the uint argument. The value fills
            // bytes 14..17.
            this.SerialNumber = (int)Number;

        }
    }

    /// <summary>
    /// Request Zählernummer
    /// </summary> 
    public class MCModbusServiceMessageMeterGetSerialNumber : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetSerialNumber(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = T_ModbusCommandID.FunctionRequest;
            // Sets no serial number, unlike the Modbus ID, IP, subnet mask and gateway requests,
            // which put one into bytes 14..17.
            this.SubCommandID = T_ModbusSubCommandID.GetMeterSerialNumber;
        }
    }

    /// <summary>
    /// Rückgabe Zählernummer - encoded in SerialNumber
    /// </summary> 
    public class MCModbusServiceMessageMeterAnswerSerialNumber : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerSerialNumber(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionResponse;
            // The returned number is read back through SerialNumber from bytes 14..17.
            this.SubCommandID = T_ModbusSubCommandID.MeterSerialNumber;
        }
    }

    /// <summary>
    /// Zählernummer und ID setzen
    /// Set Meter Identification
    /// </summary> 
    public class MCModbusServiceMessageMeterSetModbusID : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetModbusID(int SerialNr, int ModbusID, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.SetMeterID;
            this.SerialNumber   = SerialNr;
            // ModbusID sits at byte 13 and SerialNumber at 14..17, so both values coexist in one
            // message.
            this.ModbusID       = ModbusID;
        }
    }

    /// <summary>
    /// Request Zählernummer und ID
    /// Get Meter Identification
    /// </summary> 
    public class MCModbusServiceMessageMeterGetModbusID : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetModbusID(int SerialNr, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.GetMeterID;
            // Fills only the serial number, and this request does not set ModbusID.
            this.SerialNumber   = SerialNr;
        }
    }

    /// <summary>
    /// Rückgabe Zählernummer und ID
    /// </summary> 
    public class MCModbusServiceMessageMeterAnswerModbusID : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerModbusID(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID    = T_ModbusCommandID.FunctionResponse;
            // Both the serial number (14..17) and the Modbus ID (13) can be read from this answer,
            // because their bytes do not overlap.
            this.SubCommandID = T_ModbusSubCommandID.MeterIDAnswer;
        }
    }

    /// <summary>
    /// Request MAC-Adresse
    /// </summary> 
    public class MCModbusServiceMessageMeterGetMAC : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetMAC(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = T_ModbusCommandID.FunctionRequest;
            // The MAC request has no payload fields.
            this.SubCommandID = T_ModbusSubCommandID.GetMAC;
        }
    }
    /// <summary>
    /// Rückgabe MAC-Adresse
    /// </summary>    
    public class MCModbusServiceMessageMeterAnswerMAC : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerMAC(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = T_ModbusCommandID.FunctionResponse;
            // MeterMAC reads the six MAC bytes 12..17 of this answer.
            this.SubCommandID = T_ModbusSubCommandID.MACAnswer;
        }
    }

    /// <summary>
    /// Set IP-Adresse
    /// </summary>
    public class MCModbusServiceMessageMeterSetIP : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>        
        public MCModbusServiceMessageMeterSetIP(int Number, uint IPAddress, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // Takes the serial number as int, unlike the uint of
            // MCModbusServiceMessageMeterSetSerialNumber.
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.SetIP;
            this.SerialNumber   = Number;
            this.MeterIP        = IPAddress;
        }
    }

    /// <summary>
    /// Request IP-Adresse
    /// </summary> 
    public class MCModbusServiceMessageMeterGetIP : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetIP(int Number, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.GetIP;
            // The serial number goes into bytes 14..17, the same bytes MeterIP occupies in the
            // answer.
            this.SerialNumber   = Number;
        }
    }

    /// <summary>
    /// Rückgabe IP-Adresse
    /// </summary>    
    public class MCModbusServiceMessageMeterAnswerIP : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerIP(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = T_ModbusCommandID.FunctionResponse;
            // MeterIP reads the address from bytes 14..17 of this answer.
            this.SubCommandID = T_ModbusSubCommandID.IPAnswer;
        }
    }

    /// <summary>
    /// Set Subnetmask
    /// </summary>
    public class MCModbusServiceMessageMeterSetSubnetMask : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetSubnetMask (int Number, uint SubnetMask, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // Has the same shape as MCModbusServiceMessageMeterSetIP, with SetMeterSubnetMask as
            // the sub-command.
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.SetMeterSubnetMask;
            this.SerialNumber   = Number;
            this.MeterSubnetMask = SubnetMask;
        }
    }

    /// <summary>
    /// Request Subnetmask
    /// </summary> 
    public class MCModbusServiceMessageMeterGetSubnetMask : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetSubnetMask (int Number, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.GetMeterSubnetMask;
            // Puts the serial number in 14..17, as the IP request does.
            this.SerialNumber   = Number;
        }
    }

    /// <summary>
    /// Rückgabe Subnetmask
    /// </summary>    
    public class MCModbusServiceMessageMeterAnswerSubnetMask : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerSubnetMask (IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionResponse;
            // MeterSubnetMask reads bytes 14..17 of this answer.
            this.SubCommandID   = T_ModbusSubCommandID.MeterSubnetMaskAnswer;
        }
    }

    /// <summary>
    /// Set Gateway
    /// </summary>
    public class MCModbusServiceMessageMeterSetGateway : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetGateway (int Number, uint Gateway, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // Has the same shape as the IP and subnet mask setters, with SetMeterGateway as the
            // sub-command.
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.SetMeterGateway;
            this.SerialNumber   = Number;
            this.MeterGateway   = Gateway;
        }
    }

    /// <summary>
    /// Request Gateway
    /// </summary> 
    public class MCModbusServiceMessageMeterGetGateway : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetGateway (int Number, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.GetMeterGateway;
            // Puts the serial number in 14..17, as the IP and subnet mask requests do.
            this.SerialNumber   = Number;
        }
    }

    /// <summary>
    /// Rückgabe Gateway
    /// </summary> 
    public class MCModbusServiceMessageMeterAnswerGateway : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerGateway (IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionResponse;
            // MeterGateway reads bytes 14..17 of this answer.
            this.SubCommandID   = T_ModbusSubCommandID.MeterGatewayAnswer;
        }
    }

    /// <summary>
    /// Anforderung der NTP-Server-Daten
    /// </summary>
    public class MCModbusServiceMessageMeterGetNTPServerData : MCModbusServiceMessageMeterIdentification
    {
        /// <summary> 
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetNTPServerData(T_NTP_Service_Function Service_Function, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.GetNTPServerData;
            // The function code fills bytes 10..13, and no data is written to 14..17 by this
            // request.
            this.NTPServiceCommand = Service_Function;
        }
    }
    /// <summary>
    /// Setzen der NTP-Server-Daten
    /// </summary>
    public class MCModbusServiceMessageMeterSetNTPServerData : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetNTPServerData(T_NTP_Service_Function Service_Function, UInt32 CommandData, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = T_ModbusSubCommandID.SetNTPServerData;
            this.NTPServiceCommand = Service_Function;
            // The data follows the command in 14..17, so the two assignments do not interfere.
            this.NTPServiceCommandData = CommandData;
        }
    }
    /// <summary>
    /// Antwort von der NTP-Serveranfrage
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerNTPServerData : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerNTPServerData(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = T_ModbusCommandID.FunctionResponse;
            // Its bytes can be read through NTPServiceCommand at 10..13 and NTPServiceCommandData
            // at 14..17.
            this.SubCommandID = T_ModbusSubCommandID.NTPServerData;
        }
    }

    /// <summary>
    /// Set Board-Information
    /// (Config-Version, Board-Type, Board-Version)
    /// </summary>
    public class MCModbusServiceMessageMeterSetBoardInfo : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetBoardInfo(int ConfigurationVersion, int BoardType, int BoardVersion, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID       = T_ModbusSubCommandID.SetMeterBoardInfo;
            // ConfigurationVersion writes bytes 14..15 and BoardType bytes 12..13.
            this.ConfigurationVersion   = ConfigurationVersion;
            this.BoardType          = BoardType;
            // BoardVersion fills bytes 10..11. With BoardType at 12..13 and ConfigurationVersion
            // at 14..15 the three spans do not overlap, so the order of the assignments has no
            // effect.
            this.BoardVersion       = BoardVersion;
        }
    }

    /// <summary>
    /// Request Board-Information
    /// </summary> 
    public class MCModbusServiceMessageMeterGetBoardInfo : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetBoardInfo(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionRequest;
            // Uses the same request header as the config version, board type and board version
            // requests.
            this.SubCommandID       = T_ModbusSubCommandID.GetMeterBoardInfo;
        }
    }

    /// <summary>
    /// Rückgabe Board-Information
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerBoardInfo : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerBoardInfo(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionResponse;
            // MeterBoardInfo is the sub-command shared by every board answer class above.
            this.SubCommandID       = T_ModbusSubCommandID.MeterBoardInfo;
        }
    }

    #region setzen/holen serielle Konfiguration (Baudrate,Parity, Stop Bit etc.)
    /// <summary>
    /// Set Serial Response delay
    /// </summary>    
    public class MCModbusServiceMessageMeterSetSerialResponseDelay : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetSerialResponseDelay(int SerialResponseDelay, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID       = T_ModbusSubCommandID.SetSerialResponseDelay;
            // Writes only byte 10, so the delay travels alone in the payload.
            this.SerialResponseDelay = SerialResponseDelay;
        }
    }
    /// <summary>
    /// Get Serial Response delay
    /// </summary>    
    public class MCModbusServiceMessageMeterGetSerialResponseDelay : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetSerialResponseDelay (IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionRequest;
            // The delay request carries no payload fields.
            this.SubCommandID       = T_ModbusSubCommandID.GetSerialResponseDelay;
        }
    }
    /// <summary>
    /// answer with Serial Response delay
    /// </summary>      
    public class MCModbusServiceMessageMeterAnswerSerialResponseDelay : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerSerialResponseDelay(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionResponse;
            // SerialResponseDelay reads byte 10 of this answer.
            this.SubCommandID       = T_ModbusSubCommandID.SerialResponseDelay;
        }
    }

    /// <summary>
    /// Konfiguration der Seriellenschnittstelle beschreiben
    /// (Baudrate, Parity, Stopbits)
    /// </summary>         
    public class MCModbusServiceMessageMeterSetSerialConfig : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterSetSerialConfig(T_Baudrate SerialBaud, T_Parity Parity, T_Stopbits Stopbits, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID      = T_ModbusCommandID.FunctionRequest;
            this.SubCommandID   = T_ModbusSubCommandID.SetSerialConfig;
            this.SerialBaud     = SerialBaud;
            this.Parity         = Parity;
            // Baud, parity and stop bits land in bytes 10, 11 and 12, one byte each, so none
            // overwrites another. Baudrate_9600, Parity_even and Stopbits_one are written as 5, 3
            // and 2.
            this.Stopbits       = Stopbits;
        }
    }
    /// <summary>
    /// Get Serial configuration
    /// </summary>   
    public class MCModbusServiceMessageMeterGetSerialConfig : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetSerialConfig(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionRequest;
            // The serial configuration request carries no payload fields.
            this.SubCommandID       = T_ModbusSubCommandID.GetSerialConfig;
        }
    }
    /// <summary>
    /// anwort mit Serieller Konfiguration
    /// (Baudrate, Parity, Stopbits)
    /// </summary>   
    public class MCModbusServiceMessageMeterAnswerSerialConfig : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterAnswerSerialConfig(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionResponse;
            // SerialBaud, Parity and Stopbits read bytes 10..12 of this answer. An unknown byte
            // gives an enum value with no name, not an exception.
            this.SubCommandID       = T_ModbusSubCommandID.SerialConfig;
        }
    }
    /// <summary>
    /// Get HardwareProvider
    /// </summary>   
    public class MCModbusServiceMessageMeterGetHardwareProvider : MCModbusServiceMessageMeterIdentification
    {
        /// <summary>
        /// Konstruktor der Modbus-Nachricht
        /// </summary>
        public MCModbusServiceMessageMeterGetHardwareProvider(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID          = T_ModbusCommandID.FunctionRequest;
            // HardwareProvider reads its value from byte 10, the same slot as the baud rate and
            // the response delay.
            this.SubCommandID       = T_ModbusSubCommandID.GetCentralUnitHardwareProvider;
        }
    }
    #endregion setzen/holen serielle Konfiguration (Baudrate, Parity, Stop Bit)
}
