// Stand-in for the central unit of the measuring system with its current sensors: a device these
// machines lack. It listens on 127.0.0.1 only: Modbus TCP, Modbus RTU frames over TCP (the path of
// a network COM server, and of a serial device through socat), and the UDP discovery service.
// It answers each request from the state it holds, keeps what the tool writes, computes register
// values from its sensors and takes firmware uploads. It is written from the byte layouts of the
// protocol, not with the tool's message classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CentralUnitStandIn
{
    public class Sensor
    {
        public int SerialNumber;
        public int SensorID;
        public int ChannelCount = 3;
        public int[] Phase;
        public double[] Current;
        public double[] CosPhi;
        public int Mode = 1;
        public int ApplicationType;
        public int[] AppVersion = { 2, 1, 3 };
        public int[] LoaderVersion = { 2, 0, 1 };
        public int[] FirmwareVersion = { 2, 0, 1 };
        public int BoardType = 5, BoardVersion = 1, ConfigVersion = 1, HardwareProvider;
        public int ArticleNumber = 242;
        public string ArticlePrefix = "9GZ";
        public int Day = 10, Month = 3, Year = 24;
        public bool FlashLocked;
        public Upload Upload = new Upload();

        public Sensor(int SerialNumber, int SensorID, int ChannelCount)
        {
            this.SerialNumber = SerialNumber;
            this.SensorID = SensorID;
            this.ChannelCount = ChannelCount;
            if (ChannelCount == 12) ArticleNumber = 247;
            Phase = new int[ChannelCount + 1];
            Current = new double[ChannelCount + 1];
            CosPhi = new double[ChannelCount + 1];
            for (int c = 1; c <= ChannelCount; c++)
            {
                Phase[c] = (c - 1) % 3 + 1;
                Current[c] = 1.0 + c + SensorID * 0.5;
                CosPhi[c] = 0.9;
            }
        }
    }

    /// <summary>
    /// A firmware upload in progress.
    /// </summary>
    public class Upload
    {
        public uint CheckSum, Key;
        public bool HasCheckSum, HasKey, Started, Done;
        public int Start, End, NextSequence;
        public int[] NewVersion;
        public List<byte> Received = new List<byte>();
    }

    /// <summary>
    /// The central unit: its state, and the answer to each request.
    /// </summary>
    public class CentralUnit
    {
        public int SerialNumber = 10000001;
        public int ModbusID = 1;
        public uint IP = 0x7F000001, Mask = 0xFF000000, Gateway = 0;
        public byte[] MAC = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };
        public uint NTPMode, NTPServer1, NTPServer2;
        public int SerialResponseDelay;
        public int BaudIndex = 1, ParityIndex = 3, StopIndex = 2;
        public int Day = 15, Month = 6, Year = 23;
        public int ArticleNumber = 241;
        public string ArticlePrefix = "9GZ";
        public int HardwareProvider;
        public int[] AppVersion = { 2, 1, 5 };
        public int[] LoaderVersion = { 2, 0, 1 };
        public int[] FirmwareVersion = { 2, 0, 1 };
        public int ApplicationType;
        public int BoardType = 7, BoardVersion = 2, ConfigVersion = 1;
        public int OperationMode;
        public List<int[]> BlinkRequests = new List<int[]>();
        public int IdentificationPollsLeft;
        public Upload Upload = new Upload();
        public double[] EnergyWh = new double[16];
        public List<Sensor> Sensors = new List<Sensor>();
        /// <summary>
        /// Function and sub-command of each request taken, as function &lt;&lt; 8 | sub-command.
        /// </summary>
        public List<int> Requests = new List<int>();
        DateTime m_LastEnergyUpdate = DateTime.Now;
        DateTime m_Started = DateTime.Now;
        public readonly object Lock = new object();

        public CentralUnit()
        {
            Sensors.Add(new Sensor(20000001, 1, 3));
            Sensors.Add(new Sensor(20000002, 2, 3));
            Sensors.Add(new Sensor(20000003, 3, 3));
        }

        static int LE(byte[] d, int o, int n) { int v = 0; for (int i = n - 1; i >= 0; i--) v = (v << 8) | d[o + i]; return v; }
        static void PutLE(byte[] d, int o, long v, int n) { for (int i = 0; i < n; i++) { d[o + i] = (byte)(v & 0xFF); v >>= 8; } }
        static void PutVersion(byte[] a, int[] v) { a[11] = (byte)v[0]; a[12] = (byte)v[1]; PutLE(a, 13, v[2], 2); }
        static void PutArticle(byte[] a, int Number, string Prefix)
        {
            PutLE(a, 10, Number, 4);
            a[16] = (byte)Prefix[0]; a[15] = (byte)Prefix[1]; a[14] = (byte)Prefix[2];
        }

        Sensor SensorBySerial(int Serial) { return Sensors.FirstOrDefault(s => s.SerialNumber == Serial); }
        Sensor SensorByID(int ID) { return Sensors.FirstOrDefault(s => s.SensorID == ID); }

        /// <summary>
        /// Takes a request from its unit id on (no MBAP header, no CRC) and gives the answer in the
        /// same form, or null where the device does not answer.
        /// </summary>
        public byte[] Handle(byte[] Request)
        {
            lock (Lock)
            {
                // Work in the frame layout of the protocol: unit id at 6, function at 7.
                var m = new byte[300];
                Array.Copy(Request, 0, m, 6, Math.Min(Request.Length, 294));
                var a = new byte[300];
                a[6] = m[6];
                int Function = m[7];
                Requests.Add(Function << 8 | (Function == 0x47 ? m[8] : 0));
                if (Function == 0x03)
                {
                    return ReadRegisters(m);
                }
                if (Function != 0x47)
                {
                    return new byte[] { m[6], (byte)(Function | 0x80), 0x01 };
                }
                a[7] = 0x48;
                a[9] = 8;
                int Sub = m[8];
                Sensor s;
                switch (Sub)
                {
                    case 0x15:
                        BlinkRequests.Add(new[] { LE(m, 13, 4), (int)m[17] });
                        a[8] = 0x16; Array.Copy(m, 13, a, 13, 5); break;
                    case 0x34:
                        a[8] = 0x35; PutVersion(a, ApplicationType == 1 ? LoaderVersion : AppVersion); a[15] = (byte)ApplicationType; break;
                    case 0x5D:
                        a[8] = 0x5E; PutVersion(a, FirmwareVersion); break;
                    case 0x41:
                        BoardVersion = LE(m, 10, 2); BoardType = LE(m, 12, 2); ConfigVersion = LE(m, 14, 2); goto case 0x42;
                    case 0x42:
                        a[8] = 0x43; PutLE(a, 10, BoardVersion, 2); PutLE(a, 12, BoardType, 2); PutLE(a, 14, ConfigVersion, 2); break;
                    case 0x29:
                        a[8] = 0x2A; PutLE(a, 14, SerialNumber, 4); break;
                    case 0x2B:
                        if (LE(m, 14, 4) == SerialNumber) ModbusID = m[13];
                        goto case 0x2C;
                    case 0x2C:
                        a[8] = 0x2D; a[13] = (byte)ModbusID; Array.Copy(m, 14, a, 14, 4); break;
                    case 0x37:
                        a[8] = 0x38; Array.Copy(MAC, 0, a, 12, 6); break;
                    case 0x25: IP = (uint)LE(m, 14, 4); goto case 0x26;
                    case 0x26: a[8] = 0x27; PutLE(a, 14, IP, 4); break;
                    case 0x6B: Mask = (uint)LE(m, 14, 4); goto case 0x6C;
                    case 0x6C: a[8] = 0x6D; PutLE(a, 14, Mask, 4); break;
                    case 0x6E: Gateway = (uint)LE(m, 14, 4); goto case 0x6F;
                    case 0x6F: a[8] = 0x70; PutLE(a, 14, Gateway, 4); break;
                    case 0x80:
                    case 0x81:
                        {
                            int Which = LE(m, 10, 4);
                            if (Sub == 0x80)
                            {
                                uint Value = (uint)LE(m, 14, 4);
                                if (Which == 1) NTPMode = Value; else if (Which == 2) NTPServer1 = Value; else if (Which == 3) NTPServer2 = Value;
                            }
                            a[8] = 0x82; PutLE(a, 10, Which, 4);
                            PutLE(a, 14, Which == 1 ? NTPMode : Which == 2 ? NTPServer1 : NTPServer2, 4);
                            break;
                        }
                    case 0x61: SerialResponseDelay = m[10]; goto case 0x62;
                    case 0x62: a[8] = 0x63; a[10] = (byte)SerialResponseDelay; break;
                    case 0x7D: BaudIndex = m[10]; ParityIndex = m[11]; StopIndex = m[12]; goto case 0x7E;
                    case 0x7E: a[8] = 0x7F; a[10] = (byte)BaudIndex; a[11] = (byte)ParityIndex; a[12] = (byte)StopIndex; break;
                    case 0x2F: a[8] = 0x30; a[14] = (byte)Day; a[15] = (byte)Month; a[16] = (byte)Year; break;
                    case 0x32: a[8] = 0x33; PutArticle(a, ArticleNumber, ArticlePrefix); break;
                    case 0x74: a[8] = 0x75; a[10] = (byte)HardwareProvider; break;
                    case 0x49: OperationMode = m[10]; goto case 0x4A;
                    case 0x4A: a[8] = 0x4B; a[10] = (byte)OperationMode; break;
                    case 0x51:
                        a[8] = 0x52; ApplicationType = 0; OperationMode = 0; Upload = new Upload(); IdentificationPollsLeft = 0; break;
                    case 0x66:
                        UpdateEnergy();
                        if (m[10] == 1) { for (int i = 0; i < EnergyWh.Length; i++) EnergyWh[i] = 0; }
                        else if (m[11] < EnergyWh.Length) EnergyWh[m[11]] = 0;
                        a[8] = 0x67; a[10] = m[10]; a[11] = m[11]; break;
                    case 0x44:
                        ApplicationType = 1 - ApplicationType;
                        Upload = new Upload();
                        return null;
                    case 0x79:
                        StoreValidity(Upload, m); a[8] = 0x7A; Array.Copy(m, 10, a, 10, 5); break;
                    case 0x45:
                        a[8] = 0x46;
                        if (ApplicationType != 1 || !Upload.HasCheckSum || !Upload.HasKey) { a[10] = 1; break; }
                        Upload.Start = LE(m, 10, 4); Upload.End = LE(m, 14, 4); Upload.Started = true; Upload.NextSequence = 0; Upload.Received.Clear();
                        a[10] = 0; break;
                    case 0x47:
                        {
                            a[8] = 0x48;
                            int Count = m[9] - 1;
                            int Done = TakeBlock(Upload, m, 10, 11, Count);
                            a[10] = (byte)Done;
                            if (Upload.Done) { ApplicationType = 0; OperationMode = 0; AppVersion = new[] { AppVersion[0], AppVersion[1], AppVersion[2] + 1 }; }
                            break;
                        }
                    case 0x17:
                        IdentificationPollsLeft = 2; a[8] = 0x18; a[9] = 0; break;
                    case 0x19:
                        a[8] = 0x1A; a[9] = (byte)(4 * Sensors.Count + 1);
                        for (int i = 0; i < Sensors.Count; i++) PutLE(a, 10 + 4 * i, Sensors[i].SerialNumber, 4);
                        a[10 + 4 * Sensors.Count] = (byte)(IdentificationPollsLeft-- > 0 ? 1 : 0);
                        if (IdentificationPollsLeft < 0) IdentificationPollsLeft = 0;
                        break;
                    case 0x01:
                    case 0x02:
                        s = SensorBySerial(LE(m, 13, 4));
                        if (s == null) return null;
                        if (Sub == 0x01) s.SensorID = m[17];
                        a[8] = 0x03; a[12] = (byte)s.ChannelCount; PutLE(a, 13, s.SerialNumber, 4); a[17] = (byte)s.SensorID; break;
                    default:
                        s = SensorByID(Sub == 0x4F ? m[11] : m[17]);
                        if (s == null) return new byte[] { m[6], 0xC7, 0x02 };
                        if (!SensorRequest(s, Sub, m, a)) return Sub == 0x3B || Sub == 0x4C ? null : new byte[] { m[6], 0xC7, 0x01 };
                        break;
                }
                var Answer = new byte[4 + a[9]];
                Array.Copy(a, 6, Answer, 0, Answer.Length);
                return Answer;
            }
        }

        /// <summary>
        /// Requests that address one sensor by its ID. False: no answer of this kind.
        /// </summary>
        bool SensorRequest(Sensor s, int Sub, byte[] m, byte[] a)
        {
            a[17] = (byte)s.SensorID;
            switch (Sub)
            {
                case 0x53: a[8] = 0x54; a[10] = (byte)(s.ApplicationType == 1 ? 2 : s.Mode); return true;
                case 0x13: a[8] = 0x14; PutVersion(a, s.ApplicationType == 1 ? s.LoaderVersion : s.AppVersion); a[15] = (byte)s.ApplicationType; return true;
                case 0x5F: a[8] = 0x60; PutVersion(a, s.FirmwareVersion); return true;
                case 0x3F: a[8] = 0x40; PutLE(a, 10, s.BoardVersion, 2); PutLE(a, 12, s.BoardType, 2); PutLE(a, 14, s.ConfigVersion, 2); return true;
                case 0x77: a[8] = 0x78; PutLE(a, 10, s.HardwareProvider, 2); return true;
                case 0x04: s.SerialNumber = LE(m, 13, 4); a[8] = 0x2A; return true;
                case 0x11: a[8] = 0x12; PutArticle(a, s.ArticleNumber, s.ArticlePrefix); a[17] = (byte)s.SensorID; return true;
                case 0x0F: a[8] = 0x10; a[13] = (byte)s.Day; a[14] = (byte)s.Month; a[15] = (byte)s.Year; return true;
                case 0x0B:
                    if (m[16] >= 1 && m[16] <= s.ChannelCount) s.Phase[m[16]] = m[15];
                    goto case 0x0C;
                case 0x0C:
                    a[8] = 0x0D; a[16] = m[16];
                    a[15] = (byte)(m[16] >= 1 && m[16] <= s.ChannelCount ? s.Phase[m[16]] : 0); return true;
                case 0x57: a[8] = 0x58; a[10] = (byte)(s.FlashLocked ? 1 : 0); s.FlashLocked = true; return true;
                case 0x3B: s.Upload = new Upload(); return false;
                case 0x4C: s.ApplicationType = 1 - s.ApplicationType; s.Upload = new Upload(); return false;
                case 0x7B: StoreValidity(s.Upload, m); a[8] = 0x7C; Array.Copy(m, 10, a, 10, 5); return true;
                case 0x4D:
                    a[8] = 0x4E;
                    if (s.ApplicationType != 1 || !s.Upload.HasCheckSum || !s.Upload.HasKey) { a[10] = 1; return true; }
                    s.Upload.NewVersion = new[] { (int)m[10], m[11], LE(m, 12, 2) };
                    s.Upload.Started = true; s.Upload.NextSequence = 0; s.Upload.Received.Clear();
                    a[10] = 0; return true;
                case 0x4F:
                    a[8] = 0x50; a[17] = 0;
                    a[10] = (byte)TakeBlock(s.Upload, m, 10, 12, 48);
                    if (s.Upload.Done) { s.AppVersion = s.Upload.NewVersion; s.ApplicationType = 0; s.Mode = 1; }
                    return true;
            }
            return false;
        }

        static void StoreValidity(Upload Upload, byte[] m)
        {
            uint Value = (uint)LE(m, 11, 4);
            if (m[10] == 1) { Upload.CheckSum = Value; Upload.HasCheckSum = true; }
            if (m[10] == 2) { Upload.Key = Value; Upload.HasKey = true; }
        }

        /// <summary>
        /// Takes one numbered block; the answer byte is (flag &lt;&lt; 6) | sequence: flag 0 taken,
        /// 1 error, 3 finished. A central unit image ends at End - Start bytes; a sensor image
        /// ends where the CRC-32 of the bytes so far equals the check sum.
        /// </summary>
        static int TakeBlock(Upload Upload, byte[] m, int SequenceIndex, int DataIndex, int Count)
        {
            int Sequence = m[SequenceIndex];
            if (!Upload.Started || Upload.Done) return (1 << 6) | Sequence;
            if (Sequence == ((Upload.NextSequence - 1) & 0x3F)) return Sequence;
            if (Sequence != Upload.NextSequence) return (1 << 6) | Sequence;
            Upload.NextSequence = (Upload.NextSequence + 1) & 0x3F;
            for (int i = 0; i < Count; i++)
            {
                Upload.Received.Add(m[DataIndex + i]);
                bool Complete = Upload.End > Upload.Start ? Upload.Received.Count >= Upload.End - Upload.Start
                    : Upload.Received.Count > 0 && CRC32(Upload.Received) == Upload.CheckSum;
                if (Complete)
                {
                    Upload.Done = true;
                    return (3 << 6) | Sequence;
                }
            }
            return Sequence;
        }

        /// <summary>
        /// CRC-32 as in zip: reflected polynomial 0xEDB88320, initial and final value 0xFFFFFFFF.
        /// </summary>
        public static uint CRC32(IList<byte> Data)
        {
            uint Crc = 0xFFFFFFFF;
            foreach (byte b in Data)
            {
                Crc ^= b;
                for (int k = 0; k < 8; k++) Crc = (Crc & 1) != 0 ? (Crc >> 1) ^ 0xEDB88320 : Crc >> 1;
            }
            return ~Crc;
        }

        double Seconds { get { return (DateTime.Now - m_Started).TotalSeconds; } }

        public double Voltage(int Phase) { return 230.0 + Phase + 0.5 * Math.Sin(Seconds / 10 + Phase); }
        public double Frequency { get { return 50.0 + 0.02 * Math.Sin(Seconds / 7); } }

        double ChannelValue(Sensor s, int Channel, int Function)
        {
            double U = Voltage(s.Phase[Channel] == 0 ? 1 : s.Phase[Channel]);
            double I = s.Current[Channel] * (1 + 0.01 * Math.Sin(Seconds + Channel));
            double Cos = s.CosPhi[Channel];
            switch (Function)
            {
                case 0: return I;
                case 1: return U * I * Cos;
                case 2: return U * I;
                case 3: return U * I * Math.Sqrt(1 - Cos * Cos);
                default: return Cos;
            }
        }

        /// <summary>
        /// Device d of the configured register block is the sensor with ID d + 1, all its
        /// channels summed.
        /// </summary>
        double DeviceValue(int Device, int Quantity)
        {
            Sensor s = SensorByID(Device + 1);
            switch (Quantity)
            {
                case 5: case 6: case 7: return Voltage(Quantity - 4);
                case 8: return Frequency;
                case 9: UpdateEnergy(); return EnergyWh[Device] / 1000.0;
            }
            if (s == null) return 0;
            if (Quantity == 4) return s.CosPhi[1];
            double Sum = 0;
            for (int c = 1; c <= s.ChannelCount; c++) Sum += ChannelValue(s, c, Quantity);
            return Sum;
        }

        void UpdateEnergy()
        {
            double Hours = (DateTime.Now - m_LastEnergyUpdate).TotalHours;
            m_LastEnergyUpdate = DateTime.Now;
            for (int d = 0; d < EnergyWh.Length; d++) EnergyWh[d] += DeviceValue(d, 1) * Hours;
        }

        /// <summary>
        /// 32-bit values, high word first, as raw = physical / multiplier.
        /// </summary>
        public int RegisterPair(int Address)
        {
            if (Address >= 0xC000)
            {
                int k = (Address - 0xC000) / 2;
                int Quantity = k % 16;
                // Divider 10^n by quantity, as the tool's register table scales them.
                double Scale = Quantity >= 1 && Quantity <= 3 ? 10 : Quantity == 8 ? 100 : 1000;
                return (int)Math.Round(DeviceValue(k / 16, Quantity) * Scale);
            }
            int Func = Address >> 13, ID = ((Address >> 7) & 0x3F) + 1, Channel = ((Address >> 3) & 0xF) + 1;
            if (Func == 5)
            {
                if (Channel >= 1 && Channel <= 3) return (int)Math.Round(Voltage(Channel) * 1000);
                if (Channel == 5) return (int)Math.Round(Frequency * 100);
                return 0;
            }
            Sensor s = SensorByID(ID);
            if (s == null || Channel > s.ChannelCount || Func > 4) return 0;
            double Value = ChannelValue(s, Channel, Func);
            return (int)Math.Round(Func == 0 ? Value * 1000 : Func == 4 ? Value * 1000 : Value * 10);
        }

        byte[] ReadRegisters(byte[] m)
        {
            int Start = (m[8] << 8) | m[9], Count = (m[10] << 8) | m[11];
            if (Count < 1 || Count > 125) return new byte[] { m[6], 0x83, 0x03 };
            var Answer = new byte[3 + 2 * Count];
            Answer[0] = m[6]; Answer[1] = 0x03; Answer[2] = (byte)(2 * Count);
            for (int r = 0; r < Count; r++)
            {
                int Address = Start + r;
                int Pair = RegisterPair(Address & ~1);
                int Word = (Address & 1) == 0 ? (Pair >> 16) & 0xFFFF : Pair & 0xFFFF;
                Answer[3 + 2 * r] = (byte)(Word >> 8); Answer[4 + 2 * r] = (byte)Word;
            }
            return Answer;
        }

        /// <summary>
        /// The discovery service: a scan gets the unit's data, an upload with its serial number
        /// sets IP address, mask and gateway.
        /// </summary>
        public byte[] HandleDiscovery(byte[] d)
        {
            lock (Lock)
            {
                if (d.Length < 10 || d[8] != 0) return null;
                if (d[9] == 1)
                {
                    var a = new byte[36];
                    Array.Copy(d, a, 8);
                    a[8] = 1; a[9] = 1;
                    PutLE(a, 0x0C, HardwareProvider, 4);
                    PutLE(a, 0x10, SerialNumber, 4);
                    PutLE(a, 0x14, Mask, 4);
                    PutLE(a, 0x18, Gateway, 4);
                    a[0x1C] = MAC[4]; a[0x1D] = MAC[5];
                    Array.Copy(MAC, 0, a, 0x20, 4);
                    return a;
                }
                if (d[9] == 2 && d.Length >= 28)
                {
                    int Serial = (d[12] << 24) | (d[13] << 16) | (d[14] << 8) | d[15];
                    if (Serial != SerialNumber) return null;
                    Func<int, uint> Natural = o => (uint)((d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]);
                    IP = Natural(0x10); Mask = Natural(0x14); Gateway = Natural(0x18);
                    var a = new byte[11];
                    Array.Copy(d, a, 8);
                    a[8] = 1; a[9] = 2; a[10] = 0;
                    return a;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// The three services on 127.0.0.1.
    /// </summary>
    public class Server : IDisposable
    {
        public CentralUnit Unit = new CentralUnit();
        TcpListener m_Tcp, m_Rtu;
        UdpClient m_Udp;
        volatile bool m_Stop;

        public int TcpPort { get { return ((IPEndPoint)m_Tcp.LocalEndpoint).Port; } }
        public int RtuPort { get { return ((IPEndPoint)m_Rtu.LocalEndpoint).Port; } }
        public int UdpPort { get { return ((IPEndPoint)m_Udp.Client.LocalEndPoint).Port; } }

        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public Server(int TcpPort, int RtuPort, int UdpPort)
        {
            m_Tcp = new TcpListener(IPAddress.Loopback, TcpPort);
            m_Tcp.Start();
            m_Rtu = new TcpListener(IPAddress.Loopback, RtuPort);
            m_Rtu.Start();
            m_Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, UdpPort));
            Background(() => Accept(m_Tcp, ServeTcp));
            Background(() => Accept(m_Rtu, ServeRtu));
            Background(ServeUdp);
        }

        static void Background(ThreadStart Work)
        {
            new Thread(Work) { IsBackground = true }.Start();
        }

        void Accept(TcpListener Listener, Action<NetworkStream> Serve)
        {
            while (!m_Stop)
            {
                try
                {
                    TcpClient Client = Listener.AcceptTcpClient();
                    Client.NoDelay = true;
                    Background(() =>
                    {
                        using (Client)
                        {
                            try { Serve(Client.GetStream()); } catch (Exception) { }
                        }
                    });
                }
                catch (Exception) { }
            }
        }

        static bool ReadFully(NetworkStream Stream, byte[] Data, int Offset, int Count)
        {
            while (Count > 0)
            {
                int n = Stream.Read(Data, Offset, Count);
                if (n <= 0) return false;
                Offset += n; Count -= n;
            }
            return true;
        }

        void ServeTcp(NetworkStream Stream)
        {
            var Header = new byte[6];
            while (!m_Stop && ReadFully(Stream, Header, 0, 6))
            {
                int Length = (Header[4] << 8) | Header[5];
                var Pdu = new byte[Length];
                if (!ReadFully(Stream, Pdu, 0, Length)) return;
                byte[] Answer = Unit.Handle(Pdu);
                if (Answer == null) continue;
                var Frame = new byte[6 + Answer.Length];
                // Bytes 2 and 3 of the answer, the protocol identifier, stay 0 instead of being
                // copied from the request as a Modbus TCP server does, and a request is handled
                // whatever identifier it carries.
                Frame[0] = Header[0]; Frame[1] = Header[1];
                Frame[4] = (byte)(Answer.Length >> 8); Frame[5] = (byte)Answer.Length;
                Array.Copy(Answer, 0, Frame, 6, Answer.Length);
                Stream.Write(Frame, 0, Frame.Length);
            }
        }

        /// <summary>
        /// RTU frames: unit id, function, then by function the rest and the CRC. Frames with a
        /// bad CRC or for another unit id get no answer.
        /// </summary>
        void ServeRtu(NetworkStream Stream)
        {
            var f = new byte[300];
            while (!m_Stop && ReadFully(Stream, f, 0, 4))
            {
                // Modbus RTU ends a frame at a silence of 3.5 character times; this stub takes the
                // length from the function instead: 6 bytes before the CRC for every function but
                // 0x47, and for 0x47 four bytes plus the count in byte 3. A request of another
                // length therefore throws the stream out of step.
                int Length = f[1] == 0x47 ? 4 + f[3] : 6;
                if (!ReadFully(Stream, f, 4, Length - 4 + 2)) return;
                int Crc = CRC16(f, Length);
                if (f[Length] != (Crc & 0xFF) || f[Length + 1] != (Crc >> 8)) continue;
                // Address 0, which Modbus RTU keeps for broadcasts that each slave carries out
                // without answering, is dropped here unless ModbusID is 0, and then it is answered
                // like any other request.
                if (f[0] != Unit.ModbusID) continue;
                if (Unit.SerialResponseDelay > 0) Thread.Sleep(Unit.SerialResponseDelay);
                byte[] Answer = Unit.Handle(f.Take(Length).ToArray());
                if (Answer == null) continue;
                var Frame = new byte[Answer.Length + 2];
                Array.Copy(Answer, Frame, Answer.Length);
                Crc = CRC16(Frame, Answer.Length);
                Frame[Answer.Length] = (byte)(Crc & 0xFF); Frame[Answer.Length + 1] = (byte)(Crc >> 8);
                Stream.Write(Frame, 0, Frame.Length);
            }
        }

        public static int CRC16(byte[] Data, int Count)
        {
            int Crc = 0xFFFF;
            for (int i = 0; i < Count; i++)
            {
                Crc ^= Data[i];
                for (int k = 0; k < 8; k++) Crc = (Crc & 1) != 0 ? (Crc >> 1) ^ 0xA001 : Crc >> 1;
            }
            return Crc;
        }

        void ServeUdp()
        {
            while (!m_Stop)
            {
                try
                {
                    var From = new IPEndPoint(IPAddress.Any, 0);
                    byte[] Request = m_Udp.Receive(ref From);
                    byte[] Answer = Unit.HandleDiscovery(Request);
                    if (Answer != null && IPAddress.IsLoopback(From.Address)) m_Udp.Send(Answer, Answer.Length, From);
                }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            m_Stop = true;
            m_Tcp.Stop();
            m_Rtu.Stop();
            m_Udp.Close();
        }
    }

    public static class Program
    {
        /// <summary>
        /// CentralUnit.exe --tcp 1502 --rtu 1503 --udp 38514 [--modbus-id 1]
        /// </summary>
        public static int Main(string[] Arguments)
        {
            int Tcp = 1502, Rtu = 1503, Udp = 38514, ModbusID = 1;
            for (int i = 0; i + 1 < Arguments.Length; i += 2)
            {
                int Value = int.Parse(Arguments[i + 1]);
                switch (Arguments[i])
                {
                    case "--tcp": Tcp = Value; break;
                    case "--rtu": Rtu = Value; break;
                    case "--udp": Udp = Value; break;
                    case "--modbus-id": ModbusID = Value; break;
                    default: Console.Error.WriteLine("unknown option " + Arguments[i]); return 2;
                }
            }
            using (var Server = new Server(Tcp, Rtu, Udp))
            {
                Server.Unit.ModbusID = ModbusID;
                Console.WriteLine("Central unit stand-in: Modbus TCP 127.0.0.1:{0}, RTU over TCP 127.0.0.1:{1}, UDP discovery 127.0.0.1:{2}, Modbus ID {3}",
                    Server.TcpPort, Server.RtuPort, Server.UdpPort, ModbusID);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
