using System;
using System.Windows.Forms;

using ErrorCollector;

using BasicControls;

namespace Transducer
{
	/// <summary>
	/// The register configuration page: the registers, devices and sensors of one
	/// SSTConfigurationBase in grids, with New, Load and Save, counter reset and measured-value
	/// logging to CSV or Excel.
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

		/// <summary>
		/// The files measured values are written to.
		/// </summary>
		public enum T_DataFileType
		{
			[TextID((int)SSTUserTextManager.ID.DATAFILE_CSV)]
			CSV,
			[TextID((int)SSTUserTextManager.ID.DATAFILE_EXCEL)]
			Excel
		}

		// The sensor proxy
		private SSTSensorProxy				m_SensorProxy=null;
		// the configuration shown on this page
		private SSTConfigurationBase		m_ConfigurationBase=null;
		// the grids of the three lists
		private BCGridView					m_RegisterGrid=null;
		private BCGridView					m_DeviceGrid=null;
		private BCGridView					m_SensorGrid=null;
		// the file type of the measured values
		private BCEnumEditor				m_DataFileTypeEditor=null;
		// the logger of the open write data dialog
		private SSTWriteDataExcel			m_ExcelLogger=null;
		private SSTWriteDataSimple			m_SimpleLogger=null;

		public SSTConfigurationPage(IECCollector ErrorCollector,SSTSensorProxy SensorProxy) : base(ErrorCollector)
		{
			this.SetUserTextID(Transducer.SSTUserTextManager.UserText,(int)Transducer.SSTUserTextManager.ID.REGISTERCONFIGURATION);
			m_SensorProxy=SensorProxy;
			m_ConfigurationBase=new SSTConfigurationBase(ErrorCollector);
			InitControls();
			SSTUserTextManager.UserText.LanguageChanged+=new BCUserTextManager.LanguageChangedHandler(UserText_LanguageChanged);
		}

		/// <summary>
		/// Inits the controls: the command row on top, the three grids below it
		/// </summary>
		private void InitControls()
		{
			this.AutoScroll=true;

			Panel Commands=new Panel();
			Commands.Dock=DockStyle.Top;
			Commands.Height=BCConstants.GetLocation(0,2).Y;
			AddButton(Commands,SSTUserTextManager.ID.NEWFILE,0,0,new EventHandler(this.NewFile_Click));
			AddButton(Commands,SSTUserTextManager.ID.LOADFFILE,4,0,new EventHandler(this.LoadFile_Click));
			AddButton(Commands,SSTUserTextManager.ID.SAVEFFILE,8,0,new EventHandler(this.SaveFile_Click));
			AddButton(Commands,SSTUserTextManager.ID.RESET_COUNTER,14,0,new EventHandler(this.ResetCounter_Click));
			m_DataFileTypeEditor=new BCEnumEditor(SSTUserTextManager.UserText,(int)SSTUserTextManager.ID.WRITEFILETYPE,typeof(T_DataFileType),T_DataFileType.CSV);
			m_DataFileTypeEditor.Location=BCConstants.GetLocation(0,1);
			Commands.Controls.Add(m_DataFileTypeEditor);
			AddButton(Commands,SSTUserTextManager.ID.WRITE_DATA,14,1,new EventHandler(this.WriteData_Click));

			m_SensorGrid=AddGrid(SSTUserTextManager.ID.CONFIGURATIONSENSOR,m_ConfigurationBase.Sensors,new EventHandler(this.AddSensor_Click));
			m_SensorGrid.AddColumnEnumDescriptor(SSTConfigurationMeasuringSensor.COLUMN_TYPE,typeof(SSTConfigurationMeasuringSensor.T_SensorType),false);
			for(int i=1;i<=12;i++)
			{
				m_SensorGrid.AddColumnEnumDescriptor(SSTConfigurationMeasuringSensor.COLUMN_CURRENT+i.ToString("00"),typeof(SSTConfigurationMeasuringSensor.T_Phase),false);
			}
			m_DeviceGrid=AddGrid(SSTUserTextManager.ID.CONFIGURATIONDEVICE,m_ConfigurationBase.Devices,new EventHandler(this.AddDevice_Click));
			m_DeviceGrid.AddColumnEnumDescriptor(SSTConfigurationDevice.COLUMN_TYPE,typeof(SSTConfigurationDevice.T_DeviceType),false);
			m_RegisterGrid=AddGrid(SSTUserTextManager.ID.CONFIGURATIONREGISTER,m_ConfigurationBase.Registers,new EventHandler(this.AddRegister_Click));
			m_RegisterGrid.AddColumnEnumDescriptor(SSTConfigurationRegister.COLUMN_QUANTITY,typeof(SSTConfigurationRegister.T_Quantity),false);
			m_RegisterGrid.AddColumnEnumDescriptor(SSTConfigurationRegister.COLUMN_VALUE_OR_TYPE,typeof(SSTConfigurationRegister.T_Value),false);
			// Added last, so the command row docks first on top.
			this.Controls.Add(Commands);
			SetColumnTexts();
		}

		private void AddButton(Control Parent,SSTUserTextManager.ID TextID,int Column,int Row,EventHandler Click)
		{
			BCButton Button=new BCButton();
			Button.SetUserTextID(SSTUserTextManager.UserText,(int)TextID);
			Button.Location=BCConstants.GetLocation(Column,Row);
			Button.Width=120;
			Button.Click+=Click;
			Parent.Controls.Add(Button);
		}

		private void NewFile_Click(object sender,EventArgs e)
		{
			m_ConfigurationBase.New();
		}

		private void LoadFile_Click(object sender,EventArgs e)
		{
			m_ConfigurationBase.Load();
		}

		private void SaveFile_Click(object sender,EventArgs e)
		{
			m_ConfigurationBase.Save();
		}

		/// <summary>
		/// A heading with an Add button and a grid bound to List, docked below the ones added
		/// before. Rows are added with the button, not through the grid's new row.
		/// </summary>
		private BCGridView AddGrid(SSTUserTextManager.ID Heading,System.Collections.IList List,EventHandler AddElement)
		{
			BCGridView Grid=new BCGridView();
			Grid.Dock=DockStyle.Top;
			Grid.Height=200;
			Grid.AllowUserToAddRows=false;
			Grid.DataSource=List;
			// The columns come with the binding, once the grid is shown.
			Grid.DataBindingComplete+=new DataGridViewBindingCompleteEventHandler(this.Grid_DataBindingComplete);
			this.Controls.Add(Grid);
			Panel Header=new Panel();
			Header.Dock=DockStyle.Top;
			Header.Height=BCConstants.STANDARD_ROW_DISTANCE;
			BCLabel Label=new BCLabel();
			Label.SetUserTextID(SSTUserTextManager.UserText,(int)Heading);
			Label.Location=BCConstants.GetLocation(0,0);
			Header.Controls.Add(Label);
			AddButton(Header,SSTUserTextManager.ID.CONFIGURATIONADDELEMENT,5,0,AddElement);
			this.Controls.Add(Header);
			return Grid;
		}

		private void AddSensor_Click(object sender,EventArgs e)
		{
			m_ConfigurationBase.Sensors.Add(new SSTConfigurationMeasuringSensor());
		}

		private void AddDevice_Click(object sender,EventArgs e)
		{
			m_ConfigurationBase.Devices.Add(new SSTConfigurationDevice());
		}

		private void AddRegister_Click(object sender,EventArgs e)
		{
			m_ConfigurationBase.Registers.Add(new SSTConfigurationRegister());
		}

		private void Grid_DataBindingComplete(object sender,DataGridViewBindingCompleteEventArgs e)
		{
			SetColumnTexts();
		}

		private void UserText_LanguageChanged(BCUserTextManager UserTextManager)
		{
			SetColumnTexts();
		}

		/// <summary>
		/// Column headings in the current language
		/// </summary>
		private void SetColumnTexts()
		{
			SetColumnText(m_RegisterGrid,SSTConfigurationRegister.COLUMN_ADDRESS,SSTUserTextManager.ID.CONF_COLUMN_ADDRESS,"");
			SetColumnText(m_RegisterGrid,SSTConfigurationRegister.COLUMN_DEVICE,SSTUserTextManager.ID.CONF_COLUMN_DEVICE,"");
			SetColumnText(m_RegisterGrid,SSTConfigurationRegister.COLUMN_QUANTITY,SSTUserTextManager.ID.CONF_COLUMN_QUANTITY,"");
			SetColumnText(m_RegisterGrid,SSTConfigurationRegister.COLUMN_VALUE_OR_TYPE,SSTUserTextManager.ID.CONF_COLUMN_VALUE,"");
			SetColumnText(m_RegisterGrid,SSTConfigurationRegister.COLUMN_DIVIDER,SSTUserTextManager.ID.CONF_COLUMN_DIVIDER,"");
			SetColumnText(m_RegisterGrid,SSTConfigurationRegister.COLUMN_UNIT,SSTUserTextManager.ID.CONF_COLUMN_UNIT,"");
			SetColumnText(m_RegisterGrid,SSTConfigurationRegister.COLUMN_VALUE,SSTUserTextManager.ID.CONF_COLUMN_MEASUREMENT,"");
			SetColumnText(m_DeviceGrid,SSTConfigurationDevice.COLUMN_ID,SSTUserTextManager.ID.CONF_COLUMN_ID,"");
			SetColumnText(m_DeviceGrid,SSTConfigurationDevice.COLUMN_NAME,SSTUserTextManager.ID.CONF_COLUMN_NAME,"");
			SetColumnText(m_DeviceGrid,SSTConfigurationDevice.COLUMN_TYPE,SSTUserTextManager.ID.CONF_COLUMN_TYPE,"");
			SetColumnText(m_SensorGrid,SSTConfigurationMeasuringSensor.COLUMN_ID,SSTUserTextManager.ID.CONF_COLUMN_ID,"");
			SetColumnText(m_SensorGrid,SSTConfigurationMeasuringSensor.COLUMN_TYPE,SSTUserTextManager.ID.CONF_COLUMN_TYPE,"");
			for(int i=1;i<=3;i++)
			{
				SetColumnText(m_DeviceGrid,SSTConfigurationDevice.COLUMN_SENSOR+i,SSTUserTextManager.ID.CONF_COLUMN_SENSOR," "+i);
				SetColumnText(m_DeviceGrid,SSTConfigurationDevice.COLUMN_CURRENT+i,SSTUserTextManager.ID.CONF_COLUMN_METERINGPOINT," "+i);
			}
			for(int i=1;i<=12;i++)
			{
				SetColumnText(m_SensorGrid,SSTConfigurationMeasuringSensor.COLUMN_CURRENT+i.ToString("00"),SSTUserTextManager.ID.CONF_COLUMN_METERINGPOINT," "+i);
			}
		}

		private void SetColumnText(BCGridView Grid,string ColumnName,SSTUserTextManager.ID TextID,string Suffix)
		{
			if(Grid!=null && Grid.Columns.Contains(ColumnName))
			{
				Grid.Columns[ColumnName].HeaderText=SSTUserTextManager.UserText.GetText(TextID)+Suffix;
			}
		}

		private void ResetCounter_Click(object sender,EventArgs e)
		{
			SSTCounterReset CounterReset=new SSTCounterReset(m_ErrorCollector,m_SensorProxy,m_ConfigurationBase);
			BCDialog Dialog=new BCDialog(CounterReset,SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.RESET_COUNTER),BCDialog.OK);
			Dialog.ShowDialog();
		}

		/// <summary>
		/// Opens the logger of the chosen file type; its Cleanup runs when the dialog closes
		/// </summary>
		private void WriteData_Click(object sender,EventArgs e)
		{
			Control Logger;
			if((T_DataFileType)m_DataFileTypeEditor.Value==T_DataFileType.Excel)
			{
				m_ExcelLogger=new SSTWriteDataExcel(m_ErrorCollector,m_SensorProxy,m_ConfigurationBase);
				Logger=m_ExcelLogger;
			}
			else
			{
				m_SimpleLogger=new SSTWriteDataSimple(m_ErrorCollector,m_SensorProxy,m_ConfigurationBase);
				Logger=m_SimpleLogger;
			}
			BCDialog Dialog=new BCDialog(Logger,SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.WRITE_DATA),BCDialog.OK);
			Dialog.ShowDialog();
			StopLogger();
		}

		private void StopLogger()
		{
			if(m_ExcelLogger!=null)
			{
				m_ExcelLogger.Cleanup();
				m_ExcelLogger=null;
			}
			if(m_SimpleLogger!=null)
			{
				m_SimpleLogger.Cleanup();
				m_SimpleLogger=null;
			}
		}

		/// <summary>
		/// Stops a running logger; the sensor proxy is the first page's to clean up
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
			StopLogger();
		}
	}
}
