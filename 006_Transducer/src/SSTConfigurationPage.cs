using System;
using System.Windows.Forms;

using ErrorCollector;

using BasicControls;

namespace Transducer
{
	/// <summary>
	/// The register configuration page: the devices, registers and sensors of one
	/// SSTConfigurationBase, with counter reset and measured-value logging.
	/// </summary>
	public class SSTConfigurationPage : SSTObjectPage
	{
		/// <summary>
		/// One member per export folder the preferences keep.
		/// </summary>
		public enum T_ExportFileType
		{
			Generic,
			Econ,
			Groov,
			SmartCollect,
			SAP
		}

		// The sensor proxy
		private SSTSensorProxy				m_SensorProxy=null;
		// the configuration shown on this page
		private SSTConfigurationBase		m_ConfigurationBase=null;

		public SSTConfigurationPage(IECCollector ErrorCollector,SSTSensorProxy SensorProxy) : base(ErrorCollector)
		{
			this.SetUserTextID(Transducer.SSTUserTextManager.UserText,(int)Transducer.SSTUserTextManager.ID.REGISTERCONFIGURATION);
			m_SensorProxy=SensorProxy;
			m_ConfigurationBase=new SSTConfigurationBase(ErrorCollector);
		}
	}
}
