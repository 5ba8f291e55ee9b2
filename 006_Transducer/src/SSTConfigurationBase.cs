/*
 * Holds the root configuration node that BasicData serializes: a version, a register type, an
 * integration length, and three child lists of registers, devices and sensors. Each constructor
 * creates the lists, and this class only clears and refills them, so bindings made to the list
 * objects stay valid. Load reads a whole file into a separate instance through BDXMLManager, then
 * copies its values and moves its list elements into this instance. Save writes this instance
 * directly. Both remember the chosen folder in the preferences, and GetDeviceIndex maps a device
 * ID to its position in Devices.
 */
using System;
using ErrorCollector;
using System.Windows.Forms;
using System.ComponentModel;
	// for certain functions

using BasicControls;
using BasicData;

using System.Xml.Serialization;
	// for the serialization attributes used in BasicData
namespace Transducer
{
	/// <summary>
	/// Declares this class as the root "Configuration" element, which is why Load can cast the
	/// result of XMLManager.Load to this type.
	/// </summary>
	[BDObject("Configuration",BDObjectType.Root)]
	public class SSTConfigurationBase : BDNode
	{
		/// <summary>
		/// Chooses how the data writer turns the two words read per register into a value: Integer
		/// divides by the register divider, and Float reinterprets the bits as a single.
		/// </summary>
		public enum T_RegisterType
		{
			[TextIDAttribute(194)]
			Integer,
			[TextIDAttribute(195)]
			Float,
		}
		public enum T_IntegrationLength
		{
			[TextIDAttribute(133)]
			OneMinute,
			[TextIDAttribute(134)]
			TwoMinutes,
			[TextIDAttribute(135)]
			ThreeMinutes,
			[TextIDAttribute(136)]
			FourMinutes,
			[TextIDAttribute(137)]
			FiveMinutes,
			[TextIDAttribute(138)]
			SixMinutes,
			[TextIDAttribute(139)]
			TenMinutes,
			[TextIDAttribute(140)]
			TwelveMinutes,
			[TextIDAttribute(141)]
			FifteenMinutes,
			[TextIDAttribute(142)]
			TwentyMinutes,
			[TextIDAttribute(143)]
			ThirtyMinutes,
			[TextIDAttribute(144)]
			SixtyMinutes,
		}

		/// <summary>
		/// Passed to BDXMLManager on Load and Save to collect errors; only the first constructor
		/// assigns it.
		/// </summary>
		IECCollector m_ErrorCollector;

		[BDAttribute("ConfigurationVersion")]
		private int m_ConfigurationVersion = 2;
		public int ConfigurationVersion { get { return m_ConfigurationVersion; } set { m_ConfigurationVersion = value; } }
		[BDAttribute("RegisterType")]
		private T_RegisterType m_RegisterType;
		public T_RegisterType RegisterType { get { return m_RegisterType; } set { m_RegisterType = value; } }
		[BDAttribute("IntegrationLength")]
		private T_IntegrationLength m_IntegrationLength;
		public T_IntegrationLength IntegrationLength { get { return m_IntegrationLength; } set { m_IntegrationLength = value; } }

		
		// child nodes
		[BDChildCollection("Registers",typeof(SSTConfigurationRegister))]
		private BindingList<SSTConfigurationRegister> m_Registers;
		public BindingList<SSTConfigurationRegister> Registers { get { return m_Registers; } }
		[BDChildCollection("Devices",typeof(SSTConfigurationDevice))]
		private BindingList<SSTConfigurationDevice> m_Devices;
		public BindingList<SSTConfigurationDevice> Devices { get { return m_Devices; } }
		[BDChildCollection("Sensors",typeof(SSTConfigurationMeasuringSensor))]
		private BindingList<SSTConfigurationMeasuringSensor> m_Sensors;
		public BindingList<SSTConfigurationMeasuringSensor> Sensors { get { return m_Sensors; } }

		private ISSTSystemConfiguration m_SystemConfiguration;


		public SSTConfigurationBase(IECCollector ErrorCollector)
		{
			m_ErrorCollector = ErrorCollector;

			// initialize the list here so that prperties changed
			// handlers can be set up later on
			m_Registers = new BindingList<SSTConfigurationRegister>();
			m_Devices = new BindingList<SSTConfigurationDevice>();
			m_Sensors = new BindingList<SSTConfigurationMeasuringSensor>();
		}
		public SSTConfigurationBase(BDXMLManager XMLManager)
			: base(XMLManager)
		{
			// initialize the list here so that properties changed
			// handlers cab be set up later on
			m_Registers = new BindingList<SSTConfigurationRegister>();
			m_Devices = new BindingList<SSTConfigurationDevice>();
			m_Sensors = new BindingList<SSTConfigurationMeasuringSensor>();
		}

		/// <summary>
		/// Empties the three lists only; version, register type and integration length keep their
		/// current values.
		/// </summary>
		public void New()
		{
			m_Registers.Clear();
			m_Devices.Clear();
			m_Sensors.Clear();
		}
		public void Load()
		{
			// first query the file name
			OpenFileDialog OFDialog = new OpenFileDialog();
			OFDialog.FileName = "";
			// Two filter entries with localized names; the *.ipsconf entry comes first, so it is
			// preselected.
			OFDialog.Filter = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.CONFIGURATIONFILE)
				+ " (*.ipsconf)|*.ipsconf|"
				+ SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ALLFILES)
				+ " (*.*)|*.*";
			OFDialog.InitialDirectory = SSTSystem.TheSystem.Preferences.FilePath_Registerconfiguration;
			// Cancelling leaves the preferences and all data unchanged.
			if (OFDialog.ShowDialog() == DialogResult.OK)
			{
				string FileName = OFDialog.FileName;
				// Keeps only the folder part of the chosen path as the next initial directory.
				SSTSystem.TheSystem.Preferences.FilePath_Registerconfiguration = System.IO.Path.GetDirectoryName(OFDialog.FileName);

				bool LoadSuccess = false;
				BDXMLManager XMLManager = new BDXMLManager();
				// Loads into a separate instance, so when LoadSuccess stays false nothing in this
				// instance is touched.
				SSTConfigurationBase ConfigurationBase = (SSTConfigurationBase)XMLManager.Load(m_ErrorCollector, FileName, ref LoadSuccess);
				if (LoadSuccess)
				{
					m_ConfigurationVersion = ConfigurationBase.ConfigurationVersion;
					m_RegisterType = ConfigurationBase.RegisterType;
					m_IntegrationLength = ConfigurationBase.IntegrationLength;

					// Clearing first makes the file's entries replace the old ones instead of
					// being appended after them.
					m_Registers.Clear();
					MoveBindingListElements(ConfigurationBase.Registers, m_Registers);
					m_Devices.Clear();
					MoveBindingListElements(ConfigurationBase.Devices, m_Devices);
					m_Sensors.Clear();
					MoveBindingListElements(ConfigurationBase.Sensors, m_Sensors);
				}
			}
		}
		public void Save()
		{
			// first query the file name
			SaveFileDialog SFDialog = new SaveFileDialog();
			SFDialog.Filter = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.CONFIGURATIONFILE) + " (*.ipsconf)|*.ipsconf|"
				+ SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ALLFILES) +  " (*.*)|*.*";
			SFDialog.FileName = "";
			// Together with DefaultExt, this appends ".ipsconf" when the user types a name without
			// an extension.
			SFDialog.AddExtension = true;
			SFDialog.DefaultExt = "ipsconf";
			SFDialog.InitialDirectory = SSTSystem.TheSystem.Preferences.FilePath_Registerconfiguration;
			if (SFDialog.ShowDialog() == DialogResult.OK)
			{
				string FileName = SFDialog.FileName;
				SSTSystem.TheSystem.Preferences.FilePath_Registerconfiguration = System.IO.Path.GetDirectoryName(SFDialog.FileName);

				BDXMLManager XMLManager = new BDXMLManager();
				XMLManager.Save(m_ErrorCollector, FileName, this);
			}
		}

		/// <summary>
		/// Linear search that returns the first match, or -1 when no device has the ID or the list
		/// is empty; e.g. device IDs [3, 7] and DeviceID 7 give 1.
		/// </summary>
		public int GetDeviceIndex(int DeviceID)
		{
			for (int i = 0; i < m_Devices.Count; i++)
				if (m_Devices[i].ID == DeviceID) return i;
			return -1;
		}

		/// <summary>
		/// Always takes element 0, so order is kept and Source ends empty; e.g. Source [a, b] adds
		/// a then b to Destination, and each Add raises ListChanged on Destination.
		/// </summary>
		private void MoveBindingListElements<T>(BindingList<T> Source, BindingList<T> Destination)
		{
			while (Source.Count > 0)
			{
				// move the first element
				Destination.Add(Source[0]);
				Source.RemoveAt(0);
			}
		}
	}
}
