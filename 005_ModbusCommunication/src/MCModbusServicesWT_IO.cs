/*
 * Plain Modbus requests for a separate I/O device. A base class puts unit address 1 and a function
 * code into the buffer and reports a length set by each constructor. Subclasses read registers
 * (function 3), write one coil (function 5) and read coils (function 1), each writing its two
 * request fields big-endian at offsets 8 and 10. The identification response is read as pairs of
 * 32-bit halves combined into 64-bit values.
 */
using System;
using ErrorCollector;

namespace ModbusCommunication
{
	public class WT_IO_ModbusService : MCModbusServiceMessage
	{
      /// <summary>
      /// Returned by GetModbusMessageLength in place of any base length calculation; every
      /// constructor shown sets it to 6.
      /// </summary>
      protected int m_Length;
      
      public int Length
      {
        get { return m_Length; }
        set { m_Length = value; }
      }
		public Int64 SerialNo
		{
			get {
           Int64 SerialNo = GetBigEndienData(m_MessageData, 9, 4);
           // The high 32 bits are multiplied by 2^32 and the low 32 bits added, e.g. halves 1 and
           // 2 give 4294967298.
           SerialNo = SerialNo * 4294967296 + GetBigEndienData(m_MessageData, 13, 4);
           return SerialNo;
      }
		}

        public Int64 MACAdr
        {
            get
            {
                Int64 MACAdr = GetBigEndienData(m_MessageData, 17, 4);
                // The same combination applied to bytes 17 to 24.
                MACAdr = MACAdr * 4294967296 + GetBigEndienData(m_MessageData, 21, 4);
                return MACAdr;
            }
        }

        public override int GetModbusMessageLength()
        {
          return m_Length;
        }

    public WT_IO_ModbusService(byte Command, IECCollector ErrorCollector) : base(ErrorCollector)
		{
      m_Length = 6;

      // Every request in this file is addressed to unit 1.
      m_MessageData[MODBUS_ADDRESS_INDEX] = 0x01;
      m_MessageData[MODBUS_FUNCTIONINDEX] = Command;
		}
	}


	public class WT_IO_ModbusServiceMessageGetIdentification : WT_IO_ModbusService
    {
        // Construktor
        public WT_IO_ModbusServiceMessageGetIdentification(int Adr, int Length, IECCollector ErrorCollector) : base(3, ErrorCollector)  
        {
          // The start register address, then the register count, each written as two big-endian
          // bytes.
          SetBigEndienData(m_MessageData, 8, Adr, 2);

          SetBigEndienData(m_MessageData, 10, Length, 2);
          m_Length = 6;
        }
    }  

	public class WT_IO_ModbusSetIO : WT_IO_ModbusService
    {
        // Construktor
        public WT_IO_ModbusSetIO(int Index, bool State, IECCollector ErrorCollector) : base(5, ErrorCollector)
        {
          SetBigEndienData(m_MessageData, 8, Index, 2);

          // 0xFF00 switches the coil on and 0 switches it off, the two values Modbus function 5
          // uses.
          SetBigEndienData(m_MessageData, 10, State ? 0xFF00 : 0, 2);
          m_Length = 6;
        }
    }  

	public class WT_IO_ModbusSGetIO : WT_IO_ModbusService
    {
        // Construktor
        public WT_IO_ModbusSGetIO(IECCollector ErrorCollector)
            : base(1, ErrorCollector)
        {
            // Reads 12 coils starting at address 0x1020.
            SetBigEndienData(m_MessageData, 8, 0x1020, 2);
            SetBigEndienData(m_MessageData, 10, 12, 2);
            m_Length = 6;
        }

        public int IOState
        {
            // Two bytes at index 9 hold the coil states, enough for 12 coils at one bit each.
            get { return GetLittleEndienData(m_MessageData, 9, 2); }
        }
    }  
}
