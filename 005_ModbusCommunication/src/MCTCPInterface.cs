/*
 * Sends Modbus requests to a unit and reads back the answer over one of three links fixed at
 * construction. The links are Modbus TCP with an MBAP header, RTU frames over a local serial port,
 * or RTU frames over TCP to a COM server. Connect opens the link for the current target and keeps
 * it while the target is unchanged and still alive. CallSensor then discards pending input, stamps
 * the unit id plus either a CRC or the header into the request buffer, writes it, and reads the
 * reply into the answer object's buffer. An exception inside Connect or CallSensor also closes the
 * link, so the caller must Connect again.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using ErrorCollector;

namespace ModbusCommunication
{
    /// <summary>
    /// Modbus transport to the central unit: Modbus TCP (MBAP header), or Modbus RTU frames with
    /// CRC over a local serial port or over a TCP link to a network COM server. One exchange runs
    /// at a time; failures give false and a log entry, never an exception.
    /// </summary>
    public class MCTCPInterface
    {
        public enum SSTInterfaceType
        {
            TCP,
            Serial,
            SerialComServer
        }

        /// <summary>
        /// Port taken when HostName names none.
        /// </summary>
        public const int MODBUS_TCP_PORT = 502;
        /// <summary>
        /// Milliseconds Connect waits for a TCP connection; opening a local serial port has no such
        /// wait.
        /// </summary>
        const int CONNECT_TIMEOUT = 3000;

        private IECCollector m_ErrorCollector;
        private SSTInterfaceType m_InterfaceType;
        /// <summary>
        /// Baud rate, stop bits and parity are used only for a local serial port, both when it is
        /// opened and when it is updated while open; the TCP-based links do not use them.
        /// </summary>
        private int m_Baudrate;
        private StopBits m_StopBits;
        private Parity m_Parity;

        private TcpClient m_Client;
        private SerialPort m_SerialPort;
        /// <summary>
        /// Host and port, or COM port, of the open link; null while closed.
        /// </summary>
        private string m_ConnectedTo;
        /// <summary>
        /// The last MBAP transaction number sent, kept within 16 bits; ReadTCPFrame accepts only
        /// answers that carry it.
        /// </summary>
        private int m_TransactionID;
        /// <summary>
        /// Guards the link handles, the target and the transaction number.
        /// SetCommunicationParameter, Connect, Disconnect and CallSensor take it, and the private
        /// helpers run only inside those calls.
        /// </summary>
        private object m_Lock = new object();
        /// <summary>
        /// Written into every request. Serial answers must carry the same value, but TCP answers
        /// are not checked against it.
        /// </summary>
        private int m_ModbusID;
        private string m_COMPort;
        private string m_HostName;

        public int ModbusID
        {
            get { return m_ModbusID; }
            set { m_ModbusID = value; }
        }

        public string COMPort
        {
            get { return m_COMPort; }
            set { m_COMPort = value; }
        }

        /// <summary>
        /// "host" or "host:port".
        /// </summary>
        public string HostName
        {
            get { return m_HostName; }
            set { m_HostName = value; }
        }

        /// <summary>
        /// Sets no target; HostName or COMPort must be set before Connect, which otherwise logs a
        /// warning and returns false.
        /// </summary>
        public MCTCPInterface(IECCollector ErrorCollector, SSTInterfaceType InterfaceType)
        {
            m_ErrorCollector = ErrorCollector;
            m_InterfaceType = InterfaceType;
        }

        public MCTCPInterface(IECCollector ErrorCollector, string COMPort, int Baudrate, StopBits StopBits, Parity Parity)
        {
            m_ErrorCollector = ErrorCollector;
            m_InterfaceType = SSTInterfaceType.Serial;
            this.COMPort = COMPort;
            // No port is open yet, so this call only stores the values for the next Connect.
            SetCommunicationParameter(Baudrate, StopBits, Parity);
        }

        /// <summary>
        /// A serial line behind a network COM server, reached at HostName.
        /// </summary>
        public MCTCPInterface(IECCollector ErrorCollector, int Baudrate, StopBits StopBits, Parity Parity)
        {
            m_ErrorCollector = ErrorCollector;
            m_InterfaceType = SSTInterfaceType.SerialComServer;
            SetCommunicationParameter(Baudrate, StopBits, Parity);
        }

        private bool IsSerialFrame
        {
            // Local serial and COM-server links both use RTU framing with a CRC; only plain TCP
            // uses the MBAP header.
            get { return m_InterfaceType != SSTInterfaceType.TCP; }
        }

        private string Target
        {
            // Only the local serial link is addressed by COMPort; TCP and the COM server both use
            // HostName.
            get { return m_InterfaceType == SSTInterfaceType.Serial ? COMPort : HostName; }
        }

        /// <summary>
        /// Applies to the open serial port at once; a COM server keeps its own settings.
        /// </summary>
        public void SetCommunicationParameter(int Baudrate, StopBits StopBits, Parity Parity)
        {
            lock (m_Lock)
            {
                m_Baudrate = Baudrate;
                m_StopBits = StopBits;
                m_Parity = Parity;
                try
                {
                    // Only an open local port is changed at once; otherwise the stored values are
                    // used when Connect next opens it.
                    if (m_SerialPort != null && m_SerialPort.IsOpen)
                    {
                        m_SerialPort.BaudRate = Baudrate;
                        m_SerialPort.StopBits = StopBits;
                        m_SerialPort.Parity = Parity;
                    }
                }
                catch (Exception Ex)
                {
                    m_ErrorCollector.AddWarning("Serial parameters not applied: " + Ex.Message);
                }
            }
        }

        /// <summary>
        /// Does nothing when the link to the same place is open and alive.
        /// </summary>
        public bool Connect()
        {
            lock (m_Lock)
            {
                string Target = this.Target;
                // The check is against the target the link was opened for, so changing HostName or
                // COMPort makes the next Connect reopen. IsAlive runs only while m_ConnectedTo is
                // set, so a client or port exists at that point.
                if (m_ConnectedTo != null && m_ConnectedTo == Target && IsAlive())
                {
                    return true;
                }
                // Closing first drops a dead or mismatched link, so a failed reconnect leaves no
                // leftover handle.
                Close();
                if (string.IsNullOrEmpty(Target))
                {
                    m_ErrorCollector.AddWarning("Modbus connect: no host or COM port given");
                    return false;
                }
                try
                {
                    if (m_InterfaceType == SSTInterfaceType.Serial)
                    {
                        // Data bits are fixed at 8, while baud rate, parity and stop bits come
                        // from the stored parameters.
                        m_SerialPort = new SerialPort(Target, m_Baudrate, m_Parity, 8, m_StopBits);
                        m_SerialPort.Open();
                    }
                    else
                    {
                        string Host;
                        int Port;
                        // A host text that is not a valid port number makes Convert throw, which
                        // the catch below logs as a failed connect.
                        SplitHostName(Target, out Host, out Port);
                        m_Client = new TcpClient();
                        // BeginConnect with a wait handle limits the connect time to
                        // CONNECT_TIMEOUT, which a plain TcpClient.Connect call cannot do.
                        IAsyncResult Result = m_Client.BeginConnect(Host, Port, null, null);
                        // A timeout or refusal throws here, so the catch logs it and closes the
                        // half-made client.
                        if (!Result.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT) || !m_Client.Connected)
                        {
                            throw new IOException("no answer from " + Target);
                        }
                        m_Client.EndConnect(Result);
                        // NoDelay sends each small request at once instead of holding it back for
                        // Nagle coalescing.
                        m_Client.NoDelay = true;
                    }
                    m_ConnectedTo = Target;
                    return true;
                }
                catch (Exception Ex)
                {
                    m_ErrorCollector.AddWarning(string.Format("Modbus connect to {0} failed: {1}", Target, Ex.Message));
                    Close();
                    return false;
                }
            }
        }

        public void Disconnect()
        {
            lock (m_Lock)
            {
                Close();
            }
        }

        /// <summary>
        /// Sends Send and, unless Receive is null, reads the answer into Receive within
        /// AnswerTimeout milliseconds. The answer must carry the expected function and
        /// sub-command; an exception reply, a bad CRC or a lost link give false.
        /// </summary>
        public bool CallSensor(MCModbusMessage Send, MCModbusMessage Receive, int SendTimeout, int AnswerTimeout)
        {
            lock (m_Lock)
            {
                // CallSensor never connects on its own; Connect must have succeeded before.
                if (m_ConnectedTo == null)
                {
                    m_ErrorCollector.AddWarning("Modbus call without connection");
                    return false;
                }
                try
                {
                    DropStaleInput();
                    Write(Send, SendTimeout);
                    if (Receive == null)
                    {
                        // Without an answer object, the call counts as successful once the bytes
                        // have been written.
                        return true;
                    }
                    // A false from ReadAnswer (wrong function, CRC or unit id) keeps the link
                    // open; only exceptions such as a timeout or a closed connection reach the
                    // catch and close it.
                    return ReadAnswer(Send, Receive, AnswerTimeout);
                }
                catch (Exception Ex)
                {
                    m_ErrorCollector.AddWarning("Modbus call failed: " + Ex.Message);
                    // After an exception the position in the byte stream is unknown, so the link
                    // is dropped and the caller must Connect again.
                    Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// CRC-16/MODBUS: initial value 0xFFFF, reflected polynomial 0xA001; sent low byte first.
        /// </summary>
        public static int CRC16(byte[] Data, int Offset, int Count)
        {
            int Crc = 0xFFFF;
            // Each byte is XORed into the low bits, then shifted right eight times, XORing in
            // 0xA001 whenever the bit shifted out was 1. Offset and Count select the
            // unit-id-onward part of the buffer.
            for (int i = Offset; i < Offset + Count; i++)
            {
                Crc ^= Data[i];
                for (int Bit = 0; Bit < 8; Bit++)
                {
                    Crc = (Crc & 1) != 0 ? (Crc >> 1) ^ 0xA001 : Crc >> 1;
                }
            }
            return Crc;
        }

        /// <summary>
        /// "host:port" gives both; a plain host gets the Modbus TCP port.
        /// </summary>
        private static void SplitHostName(string HostName, out string Host, out int Port)
        {
            // Only a single colon splits the text: "plc:1502" gives host plc and port 1502, while
            // "plc" or a text with several colons, such as an IPv6 address, is taken whole with
            // port 502.
            int Colon = HostName.LastIndexOf(':');
            if (Colon > 0 && HostName.IndexOf(':') == Colon)
            {
                Host = HostName.Substring(0, Colon);
                Port = Convert.ToInt32(HostName.Substring(Colon + 1));
            }
            else
            {
                Host = HostName;
                Port = MODBUS_TCP_PORT;
            }
        }

        private bool IsAlive()
        {
            if (m_SerialPort != null)
            {
                return m_SerialPort.IsOpen;
            }
            // A socket that is readable with nothing to read has been closed by the peer.
            Socket Socket = m_Client.Client;
            // m_Client is used only when no serial port exists; after a successful Connect exactly
            // one of the two is set.
            return Socket.Connected && !(Socket.Poll(0, SelectMode.SelectRead) && Socket.Available == 0);
        }

        private void Close()
        {
            try
            {
                // Errors while closing are ignored, and the fields are cleared regardless, so the
                // object then reads as disconnected.
                if (m_Client != null) m_Client.Close();
                if (m_SerialPort != null) m_SerialPort.Close();
            }
            catch (Exception)
            {
            }
            m_Client = null;
            m_SerialPort = null;
            m_ConnectedTo = null;
        }

        /// <summary>
        /// A late answer to an earlier request must not be taken for the next answer.
        /// </summary>
        private void DropStaleInput()
        {
            if (m_SerialPort != null)
            {
                m_SerialPort.DiscardInBuffer();
                return;
            }
            byte[] Waste = new byte[256];
            // Reads in chunks of at most 256 bytes until Available is zero; bytes that arrive
            // after that point are left for the answer read.
            while (m_Client.Available > 0)
            {
                m_Client.GetStream().Read(Waste, 0, Math.Min(Waste.Length, m_Client.Available));
            }
        }

        private void Write(MCModbusMessage Send, int SendTimeout)
        {
            byte[] Data = Send.MessageData;
            // One buffer holds both frame layouts, and only the slice starting at the chosen
            // framing's start index is sent.
            int Length = Send.GetModbusMessageLength();
            // The unit id is overwritten on every send, so message objects need not carry the unit
            // address.
            Data[MCModbusMessage.MODBUS_ID_INDEX] = (byte)ModbusID;
            if (IsSerialFrame)
            {
                int Crc = CRC16(Data, MCModbusMessage.SERIAL_START_INDEX, Length);
                // The CRC goes low byte first, so 0x1234 is sent as 0x34 followed by 0x12.
                Data[MCModbusMessage.SERIAL_START_INDEX + Length] = (byte)(Crc & 0xFF);
                Data[MCModbusMessage.SERIAL_START_INDEX + Length + 1] = (byte)(Crc >> 8);
                WriteBytes(Data, MCModbusMessage.SERIAL_START_INDEX, Length + MCModbusMessage.SERIAL_FOOTERLENGTH, SendTimeout);
            }
            else
            {
                // Each request gets the next number, running 1, 2 … 65535 and then 0, so answers
                // to earlier requests can be told apart.
                m_TransactionID = (m_TransactionID + 1) & 0xFFFF;
                MCModbusMessage.SetBigEndienData(Data, MCModbusMessage.TCP_TRANSACTIONINDEX, m_TransactionID, 2);
                MCModbusMessage.SetBigEndienData(Data, MCModbusMessage.TCP_PROTOCOLLINDEX, 0, 2);
                MCModbusMessage.SetBigEndienData(Data, MCModbusMessage.TCP_MESSAGELENGTHINDEX, Length, 2);
                WriteBytes(Data, MCModbusMessage.TCP_START_INDEX, MCModbusMessage.TCP_HEADERLENGTH + Length, SendTimeout);
            }
        }

        private void WriteBytes(byte[] Data, int Offset, int Count, int Timeout)
        {
            if (m_SerialPort != null)
            {
                // Timeouts are set on every write because each CallSensor passes its own.
                m_SerialPort.WriteTimeout = Timeout;
                m_SerialPort.Write(Data, Offset, Count);
            }
            else
            {
                m_Client.SendTimeout = Timeout;
                m_Client.GetStream().Write(Data, Offset, Count);
            }
        }

        /// <summary>
        /// Reads at most Count bytes before the deadline; 0 means the link was closed.
        /// </summary>
        private int ReadBytes(byte[] Data, int Offset, int Count, DateTime Deadline)
        {
            // The remaining time is recomputed before each read, so the deadline covers the whole
            // answer. For example, AnswerTimeout 1000 with 700 ms already spent leaves 300 ms.
            int Timeout = (int)(Deadline - DateTime.Now).TotalMilliseconds;
            if (Timeout <= 0)
            {
                throw new TimeoutException("no answer in time");
            }
            if (m_SerialPort != null)
            {
                m_SerialPort.ReadTimeout = Timeout;
                // Read returns as soon as some bytes are there, possibly fewer than Count, which
                // is why ReadFully loops.
                return m_SerialPort.Read(Data, Offset, Count);
            }
            m_Client.ReceiveTimeout = Timeout;
            return m_Client.GetStream().Read(Data, Offset, Count);
        }

        private void ReadFully(byte[] Data, int Offset, int Count, DateTime Deadline)
        {
            while (Count > 0)
            {
                int Read = ReadBytes(Data, Offset, Count, Deadline);
                if (Read <= 0)
                {
                    // Throwing here makes CallSensor log the failure, close the link and return
                    // false.
                    throw new IOException("connection closed");
                }
                Offset += Read;
                Count -= Read;
            }
        }

        private bool ReadAnswer(MCModbusMessage Send, MCModbusMessage Receive, int AnswerTimeout)
        {
            byte[] Data = Receive.MessageData;
            byte SentFunction = Send.MessageData[MCModbusMessage.MODBUS_FUNCTIONINDEX];
            // A FunctionRequest is answered with FunctionResponse; any other function code is
            // expected back unchanged.
            int ExpectedFunction = SentFunction == (byte)MCModbusMessage.T_ModbusCommandID.FunctionRequest ?
                (int)MCModbusMessage.T_ModbusCommandID.FunctionResponse : SentFunction;
            // The answer object carries its sub-command from its constructor; read it before the
            // answer overwrites it.
            int ExpectedSubCommand = Receive is MCModbusServiceMessage ? Data[MCModbusServiceMessage.MODBUS_SUBFUNCTIONINDEX] : -1;
            DateTime Deadline = DateTime.Now.AddMilliseconds(AnswerTimeout);

            int End = IsSerialFrame ? ReadSerialFrame(Receive, Deadline) : ReadTCPFrame(Receive, Deadline);
            // A negative end means a framing check failed and was already logged.
            if (End < 0)
            {
                return false;
            }
            int Function = Data[MCModbusMessage.MODBUS_FUNCTIONINDEX];
            // Bit 0x80 marks an exception reply, and the byte after the function holds the
            // exception code.
            if ((Function & 0x80) != 0)
            {
                m_ErrorCollector.AddWarning(string.Format("Modbus exception reply: function 0x{0:X2}, code {1}", Function, Data[MCModbusMessage.MODBUS_FUNCTIONINDEX + 1]));
                return false;
            }
            if (Function != ExpectedFunction)
            {
                m_ErrorCollector.AddWarning(string.Format("Modbus answer with function 0x{0:X2} instead of 0x{1:X2}", Function, ExpectedFunction));
                return false;
            }
            // Non-service messages give -1 here, which skips the sub-command check.
            if (ExpectedSubCommand >= 0 && Data[MCModbusServiceMessage.MODBUS_SUBFUNCTIONINDEX] != ExpectedSubCommand)
            {
                m_ErrorCollector.AddWarning(string.Format("Modbus answer with sub-command 0x{0:X2} instead of 0x{1:X2}", Data[MCModbusServiceMessage.MODBUS_SUBFUNCTIONINDEX], ExpectedSubCommand));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads MBAP header and body; answers to other transactions are skipped. Returns the end
        /// index of the frame in MessageData.
        /// </summary>
        private int ReadTCPFrame(MCModbusMessage Receive, DateTime Deadline)
        {
            byte[] Data = Receive.MessageData;
            while (true)
            {
                ReadFully(Data, 0, MCModbusMessage.TCP_HEADERLENGTH, Deadline);
                int Length = MCModbusMessage.GetBigEndienData(Data, MCModbusMessage.TCP_MESSAGELENGTHINDEX, 2);
                // The length field counts the bytes that follow the header; less than 2 cannot
                // hold a unit id and function, and more than the buffer would overrun it.
                if (Length < 2 || MCModbusMessage.TCP_HEADERLENGTH + Length > Data.Length)
                {
                    throw new IOException("answer with impossible length " + Length);
                }
                ReadFully(Data, MCModbusMessage.TCP_HEADERLENGTH, Length, Deadline);
                // The whole frame is read before its transaction is compared, so the stream stays
                // aligned. A mismatched frame is dropped, and the next one is read within the same
                // deadline.
                if (MCModbusMessage.GetBigEndienData(Data, MCModbusMessage.TCP_TRANSACTIONINDEX, 2) != m_TransactionID)
                {
                    continue;
                }
                int End = MCModbusMessage.TCP_HEADERLENGTH + Length;
                // Exception replies are shorter than normal answers, so the completeness check
                // applies only to normal ones.
                if ((Data[MCModbusMessage.MODBUS_FUNCTIONINDEX] & 0x80) == 0 && !Receive.IsMessageComplete(End, false))
                {
                    m_ErrorCollector.AddWarning("Modbus answer too short");
                    return -1;
                }
                return End;
            }
        }

        /// <summary>
        /// Reads an RTU frame from SERIAL_START_INDEX until the answer message is complete, or an
        /// exception reply has arrived, and checks unit id and CRC. Returns the end index of the
        /// frame in MessageData.
        /// </summary>
        private int ReadSerialFrame(MCModbusMessage Receive, DateTime Deadline)
        {
            byte[] Data = Receive.MessageData;
            int Start = MCModbusMessage.SERIAL_START_INDEX;
            // Unit id, function and one more byte tell an exception reply from an answer.
            ReadFully(Data, Start, 3, Deadline);
            // Loaded is the index just past the last byte received.
            int Loaded = Start + 3;
            int End;
            if ((Data[MCModbusMessage.MODBUS_FUNCTIONINDEX] & 0x80) != 0)
            {
                // An exception reply is only the unit id, the function, one code byte and the CRC
                // footer.
                End = Start + 3 + MCModbusMessage.SERIAL_FOOTERLENGTH;
            }
            else
            {
                // RTU has no length field, so bytes are read one at a time until the answer
                // object, given true for serial layout, reports itself complete.
                while (!Receive.IsMessageComplete(Loaded, true))
                {
                    if (Loaded >= Data.Length)
                    {
                        throw new IOException("answer longer than the buffer");
                    }
                    ReadFully(Data, Loaded, 1, Deadline);
                    Loaded++;
                }
                // Once the answer is complete, the frame end is its own length plus the CRC; any
                // bytes still missing are read below.
                End = Start + Receive.GetModbusMessageLength() + MCModbusMessage.SERIAL_FOOTERLENGTH;
            }
            if (Loaded < End)
            {
                ReadFully(Data, Loaded, End - Loaded, Deadline);
            }
            // The CRC covers everything from the unit id up to the footer and is compared low byte
            // first, as Write sends it.
            int Crc = CRC16(Data, Start, End - Start - MCModbusMessage.SERIAL_FOOTERLENGTH);
            if (Data[End - 2] != (Crc & 0xFF) || Data[End - 1] != (Crc >> 8))
            {
                m_ErrorCollector.AddWarning("Modbus answer with wrong CRC");
                return -1;
            }
            // The unit id is checked after the CRC, so a corrupted byte is reported as a CRC error
            // and not as a wrong unit.
            if (Data[MCModbusMessage.MODBUS_ID_INDEX] != (byte)ModbusID)
            {
                m_ErrorCollector.AddWarning(string.Format("Modbus answer from unit {0} instead of {1}", Data[MCModbusMessage.MODBUS_ID_INDEX], ModbusID));
                return -1;
            }
            return End;
        }
    }
}
