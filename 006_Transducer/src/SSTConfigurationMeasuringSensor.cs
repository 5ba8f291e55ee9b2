/*
 * Holds one measuring sensor's configuration as a node: an ID, a sensor type and a phase
 * assignment for each of twelve current channels. Each stored field carries a BDAttribute name for
 * the BDNode base to use. The public properties expose the enum fields as plain ints and cast back
 * without checks. GetCurrentCount turns the sensor type into the number of current channels it
 * has.
 */
using System;
using BasicData;
using BasicControls;
using System.Windows;
using System.Windows.Forms;
using BI = BasicInterfaces;
using ModbusCommunication;
using ErrorCollector;

namespace Transducer
{
	[BDObjectAttribute("ConfigurationMeasuringSensor", BDObjectType.Node)]
	public class SSTConfigurationMeasuringSensor : BDNode
	{
		#region Constant definitions
		public const string COLUMN_ID = "ID";
		public const string COLUMN_TYPE = "Type";
        public const string COLUMN_CURRENT = "Current";
		
		#endregion


		#region Enum definitions

		/// <summary>
		/// IPSensor_12 has the value 2, so 1 is not a named member; Type = 1 stores an unnamed
		/// value.
		/// </summary>
		public enum T_SensorType
		{
			[TextIDAttribute(TextID.IPSensor_3)]
			IPSensor_3 = 0,
			[TextIDAttribute(TextID.IPSensor_12)]
			IPSensor_12 = 2,
		}

		/// <summary>
		/// Undefined is 0, so every Current field on a new node starts as Undefined.
		/// </summary>
		public enum T_Phase
		{
			[TextIDAttribute(TextID.Undefined)]
			Undefined,
			[TextIDAttribute(TextID.L1)]
			L1,
			[TextIDAttribute(TextID.L2)]
			L2,
			[TextIDAttribute(TextID.L3)]
			L3
		}


		#endregion

		#region Attribute definitions

		[BDAttribute(COLUMN_ID)]
		int m_ID;

		[BDAttribute(COLUMN_TYPE)]
		T_SensorType m_Type;

	    /// <summary>
	    /// There are twelve phase slots whatever the type; an IPSensor_3 node still has Current04
	    /// to Current12.
	    /// </summary>
	    [BDAttribute("Current01")]
	    T_Phase m_Current01;		

	    [BDAttribute("Current02")]
		T_Phase m_Current02;

		[BDAttribute("Current03")]
		T_Phase m_Current03;

		[BDAttribute("Current04")]
		T_Phase m_Current04;

		[BDAttribute("Current05")]
		T_Phase m_Current05;

		[BDAttribute("Current06")]
		T_Phase m_Current06;

		[BDAttribute("Current07")]
		T_Phase m_Current07;

		[BDAttribute("Current08")]
		T_Phase m_Current08;

		[BDAttribute("Current09")]
		T_Phase m_Current09;

		[BDAttribute("Current10")]
		T_Phase m_Current10;

		[BDAttribute("Current11")]
		T_Phase m_Current11;

		[BDAttribute("Current12")]
		T_Phase m_Current12;

		
		#endregion


		#region Accessing attributes

		public int ID
		{
			get
			{
				return m_ID;
			}
			set
			{
				m_ID = value;
			}
		}

		/// <summary>
		/// The setter casts any int without a range check; the getter returns the raw enum value,
		/// e.g. 2 for IPSensor_12.
		/// </summary>
		public int Type
		{
			get
			{
				return (int)m_Type;
			}
			set
			{
				m_Type = (T_SensorType)value;
			}
		}

		/// <summary>
		/// The getter returns 0 for Undefined, 1 for L1, 2 for L2 and 3 for L3; the setter stores
		/// any int unchecked.
		/// </summary>
		public int Current01
		{
			get
			{
				return (int)m_Current01;
			}
			set
			{
				m_Current01 = (T_Phase)value;
			}
		}

		public int Current02
		{
			get
			{
				return (int)m_Current02;
			}
			set
			{
				m_Current02 = (T_Phase)value;
			}
		}

		public int Current03
		{
			get
			{
				return (int)m_Current03;
			}
			set
			{
				m_Current03 = (T_Phase)value;
			}
		}

		public int Current04
		{
			get
			{
				return (int)m_Current04;
			}
			set
			{
				m_Current04 = (T_Phase)value;
			}
		}

		public int Current05
		{
			get
			{
				return (int)m_Current05;
			}
			set
			{
				m_Current05 = (T_Phase)value;
			}
		}

		public int Current06
		{
			get
			{
				return (int)m_Current06;
			}
			set
			{
				m_Current06 = (T_Phase)value;
			}
		}

		public int Current07
		{
			get
			{
				return (int) m_Current07;
			}
			set
			{
				m_Current07 = (T_Phase)value;
			}
		}

		public int Current08
		{
			get
			{
				return (int)m_Current08;
			}
			set
			{
				m_Current08 = (T_Phase)value;
			}
		}

		public int Current09
		{
			get
			{
				return (int)m_Current09;
			}
			set
			{
				m_Current09 = (T_Phase)value;
			}
		}

		public int Current10
		{
			get
			{
				return (int)m_Current10;
			}
			set
			{
				m_Current10 = (T_Phase)value;
			}
		}

		public int Current11
		{
			get
			{
				return (int)m_Current11;
			}
			set
			{
				m_Current11 = (T_Phase)value;
			}
		}
		
		public int Current12
		{
			get
			{
				return (int)m_Current12;
			}
			set
			{
				m_Current12 = (T_Phase)value;
			}
		}


		#endregion


		#region Construction and initializing

		public SSTConfigurationMeasuringSensor()
		{
		}

		public SSTConfigurationMeasuringSensor(BDXMLManager XMLManager)
			: base(XMLManager)
		{
		}
		#endregion


		#region Private functions
		#endregion


		#region Public functions

		/// <summary>
		/// Returns 3 for IPSensor_3 and 12 for IPSensor_12; any other stored value, such as 1,
		/// gives 0.
		/// </summary>
		public int GetCurrentCount()
		{
			switch (m_Type)
			{
				case T_SensorType.IPSensor_3:
					return 3;
				case T_SensorType.IPSensor_12:
					return 12;
				default:
					return 0;
			}
		}

		#endregion
	}
}
