/*
 * Holds one configured device as a BDNode: a name, a device type and up to three
 * sensor/metering-point pairs, each backed by a field tagged with the column name it is stored
 * under. Prepare writes the name as UTF-8 with a zero terminator into a shared text buffer at a
 * given offset. It also records that offset and the device index, which GetDeviceIndex and
 * GetTextOffset later return.
 */
using System;
using System.Text;

using BasicControls;
using BasicData;

namespace Transducer
{
    [BDObject("ConfigurationDevice", BDObjectType.Node)]
    public class SSTConfigurationDevice : BDNode
    {
        #region Constants
        public const string COLUMN_ID = "ID";
        public const string COLUMN_NAME = "Name";
        public const string COLUMN_TYPE = "Type";
        public const string COLUMN_SENSOR = "Sensor_";
        /// <summary>
        /// The metering-point attributes below do not use this prefix; they are stored under
        /// "Current_1" to "Current_3".
        /// </summary>
        public const string COLUMN_CURRENT = "MeteringPoint_";
        #endregion

        #region Properties

        [BDAttribute(COLUMN_ID)]
        private int m_ID;

        public enum T_DeviceType
        {
            [TextID((Int32)TID.DeviceType_Phase3)]              Phase_3,
            [TextID((Int32)TID.DeviceType_Phase1)]              Phase_1
        }

        public int ID
        {
            set { m_ID = value; }
            get { return m_ID; }
        }

        [BDAttribute(COLUMN_NAME)]
        private string m_Name = "";

        public string Name
        {
            set { m_Name = value; }

            get { return m_Name; }
        }

        [BDAttribute(COLUMN_TYPE)]
        private T_DeviceType m_Type;

        /// <summary>
        /// Exposed as an int. The setter casts without a range check, so Phase_3 reads back as 0
        /// and Phase_1 as 1, and any other int is kept as it is.
        /// </summary>
        public int Type
        {
            set { m_Type = (T_DeviceType)value; }
            get { return (Int32)m_Type; }
        }

        [BDAttribute(COLUMN_SENSOR + "1")]
        private int m_Sensor_1;

        public int Sensor_1
        {
            set { m_Sensor_1 = value; }
            get { return m_Sensor_1; }
        }

        [BDAttribute("Current_1")]
        private int m_Current_1;

        public int MeteringPoint_1
        {
            set { m_Current_1 = value; }
            get { return m_Current_1; }
        }

        [BDAttribute(COLUMN_SENSOR + "2")]
        private int m_Sensor_2;

        public int Sensor_2
        {
            set { m_Sensor_2 = value; }
            get { return m_Sensor_2; }
        }

        [BDAttribute("Current_2")]
        private int m_Current_2;

        public int MeteringPoint_2
        {
            set { m_Current_2 = value; }
            get { return m_Current_2; }
        }

        [BDAttribute(COLUMN_SENSOR + "3")]
        private int m_Sensor_3;

        public int Sensor_3
        {
            set { m_Sensor_3 = value; }
            get { return m_Sensor_3; }
        }

        [BDAttribute("Current_3")]
        private int m_Current_3;

        public int MeteringPoint_3
        {
            set { m_Current_3 = value; }
            get { return m_Current_3; }
        }

        /// <summary>
        /// Unlike the fields above, these carry no BDAttribute; only Prepare and SetTextoffset set
        /// them.
        /// </summary>
        private int m_Index;
        private int m_TextOffset;

        #endregion

        #region Construction

        public SSTConfigurationDevice()
        {
        }

        public SSTConfigurationDevice(BDXMLManager XMLManager) : base(XMLManager)
        {
        }
        #endregion

        #region Interface

        /// <summary>
        /// Returns the number of bytes the name takes, including its terminator, whether or not a
        /// buffer is given. For example, "Pump" at offset 10 fills bytes 10 to 13, writes 0 at byte
        /// 14 and returns 5.
        /// </summary>
        public int Prepare(int Index,int TextOffset,Byte[] AllTextes)
        {
            Encoding enc = Encoding.UTF8;
            Byte[] text = enc.GetBytes(m_Name);

            m_Index = Index;
            m_TextOffset = TextOffset;

            // With a null buffer, only the index and offset are recorded, so the call measures the
            // name without writing anything.
            if(AllTextes != null)
            {
                for(Int32 i = 0;i < text.Length;i++)
                {
                    // Bytes that would land past the end of the buffer are dropped, but the return
                    // value still counts them.
                    if(i + TextOffset < AllTextes.Length) AllTextes[i + TextOffset] = text[i];
                }

                if(text.Length + TextOffset < AllTextes.Length) AllTextes[text.Length + TextOffset] = 0;
            }

            return(text.Length + 1);
        }

        public int GetDeviceIndex()
        {
            return(m_Index);
        }

        public int GetTextOffset()
        {
            return(m_TextOffset);
        }

        public void SetTextoffset(int value)
        {
            m_TextOffset = value;
        }
        #endregion
    }  
}
