/*
 * Builds a left-docked panel of connection settings (language, connection type, Modbus ID, IP
 * address) and command buttons. Each editor change is written to SSTSystem.TheSystem.Preferences
 * and copied into a private field, which the read-only properties expose through
 * ISSTSystemConfiguration. Connecting and disconnecting are left to subscribers of
 * ConnectToCentralUnit and DisconnectFromCentralUnit. Afterwards the panel reads
 * m_SensorProxy.ConnectionAvailable to decide which buttons to enable. EnableGUIElements locks the
 * connection settings while a connection exists. The scan, central-unit configuration,
 * service-tool and update buttons each open a modal BCDialog and dispose it once it closes.
 */
using System;
using BasicControls;
using System.Windows.Forms;
using ErrorCollector;
using System.Drawing;

namespace Transducer
{
	public class SSTSensorCommandControl : Panel, ISSTSystemConfiguration
	{

		#region delegates


		/// <summary>
		/// The connect click handler changes button state only when a subscriber returns true.
		/// </summary>
		public delegate bool ConnectHandler(ISSTSystemConfiguration Configuration);

        /// <summary>
        /// Receives the connection type just chosen in the connection selector.
        /// </summary>
        public delegate void ConnectionChangedHandler(T_SensorConnection SensorConnection);

        public delegate void ScanHandler(ISSTSystemConfiguration Configuration);


		#endregion

		#region Private constants
		private const int COMMANDPANELWIDTH = 330;
		#endregion

		#region Public Events
		/// <summary>
		/// Raised with this panel as the configuration source; with no subscriber, the connect
		/// button does nothing.
		/// </summary>
		public event ConnectHandler ConnectToCentralUnit;
		public event ConnectHandler DisconnectFromCentralUnit;
		public event ScanHandler ResetScanConfiguration;
        /// <summary>
        /// Raised after EnableGUIElements has run, so subscribers see the updated enabled state.
        /// </summary>
        public event ConnectionChangedHandler ConnectionChanged;
		#endregion

		#region Private Members
		private ErrorCollector.IECCollector m_ErrorCollector;

        private BCSelectionEditor m_LanguageSelector;
		private BCEnumEditor m_ConnectionSelector;
        private BCSelectionEditor m_ModbusIDSelector;
        private BCStringEditor m_COMPortEditor;
        private BCStringEditor m_IPAdressEditor;
        private BCEnumEditor m_ServiceToolBaudEditor;
		private BCButton m_ConnectButton;
	    private BCLabel m_AutomaticCheckboxLabel;
        private CheckBox m_AutomaticRefreshConfigCheckbox;
		private BCButton m_RefreshButton;
		private BCButton m_ResetConfigButton;
		private BCButton m_CentralUnitConfigButton;
		private BCButton m_ServiceToolConfigButton;
		private BCButton m_CentralUnitUpdateButton;
        private BCButton m_ScanForCentralUnitsButton;


		/// <summary>
		/// Its ConnectionAvailable decides whether the connect button connects or disconnects, and
		/// which controls are enabled.
		/// </summary>
		private SSTSensorProxy m_SensorProxy;
		/// <summary>
		/// The service-tool fields are loaded from preferences in InitControls and changed only
		/// when the service-tool dialog closes with OK.
		/// </summary>
		private int m_ServiceToolBaudIndex;
		private int m_ServiceToolParityIndex;
		private int m_ServiceToolStopbitsIndex;
		private string m_ServiceToolHostAddress;
		/// <summary>
		/// Parsed from the selected item text, while preferences store the selected index; the
		/// items are "0" to "31", so the two agree.
		/// </summary>
		private int m_ModbusID;
		private T_SensorConnection m_SensorConnection;
		
		#endregion

		#region Public Members
		public int ServiceToolBaudIndex
		{
			get
			{
				return m_ServiceToolBaudIndex;
			}
		}

		public int ServiceToolParityIndex
		{
			get
			{
				return m_ServiceToolParityIndex;
			}
		}

		public int ServiceToolStopbitsIndex
		{
			get
			{
				return m_ServiceToolStopbitsIndex;
			}
		}

		public string ServiceToolHostAddress
		{
			get
			{
				return m_ServiceToolHostAddress;
			}
		}

		public int ModbusID
		{
			get
			{
				return m_ModbusID;
			}
		}

		 private string m_IPAdress = "";
		public string IPAdresse
		{
			get
			{
				return m_IPAdress;
			}
		}

		 private string m_COMPort = "";
        public string COMPort
		{
			get
			{
				return m_COMPort;
			}
		}

		public T_SensorConnection SensorConnection
		{
			get
			{
				return m_SensorConnection;
			}
		}
		#endregion

		#region Construction and Initializing
		/// <summary>
		/// Both fields are assigned before InitControls, because it calls EnableGUIElements, which
		/// reads m_SensorProxy.
		/// </summary>
		public SSTSensorCommandControl(ErrorCollector.IECCollector ErrorCollector, SSTSensorProxy SensorProxy)
		{
			m_ErrorCollector = ErrorCollector;
			m_SensorProxy = SensorProxy;

			InitControls();
        }		

		/// <summary>
		/// Places the controls row by row; ly is the row index passed to BCConstants.GetLocation.
		/// </summary>
		private void InitControls()
		{
			// Properties
			this.BorderStyle = BorderStyle.Fixed3D;
			this.Width = COMMANDPANELWIDTH;
			this.Dock = DockStyle.Left;
			// define autoscroll for xga-resolution ....
			this.AutoScroll = true;
			int ly = 0;

            // LanguageSelector
            m_LanguageSelector = new BCSelectionEditor(SSTUserTextManager.UserText, TextID.UserTextLanguage, SSTUserTextManager.UserText.GetLanguages(), SSTUserTextManager.UserText.GetSelectedLanguageIndex());
            m_LanguageSelector.Location = BCConstants.GetLocation(0, ly);
            // The stored preference replaces the index from GetSelectedLanguageIndex. This happens
            // before the handler is attached, so this assignment does not reach
            // m_LanguageSelector_ValueChanged.
            m_LanguageSelector.ValueControl.SelectedIndex = SSTSystem.TheSystem.Preferences.Language;
            m_LanguageSelector.ValueChanged += new ValueChangedHandler(m_LanguageSelector_ValueChanged);
            Controls.Add(m_LanguageSelector);
            ly++;

			// SensorConnectionSelector
			m_ConnectionSelector = new BCEnumEditor(SSTUserTextManager.UserText, TextID.ConnectionType, typeof(T_SensorConnection), T_SensorConnection.TCP );
			m_ConnectionSelector.Location = BCConstants.GetLocation(0, ly);
			// Like the language selector, the index is set before the ValueChanged handler is
			// attached.
			m_ConnectionSelector.ValueControl.SelectedIndex = SSTSystem.TheSystem.Preferences.ConnectionType; //Default: TCP
			m_ConnectionSelector.ValueChanged +=new ValueChangedHandler(m_ConnectionSelector_ValueChanged);
			Controls.Add(m_ConnectionSelector);
            ly++;

			// ModbusIDSelector							
			string[] ModbusIDItems = new string[32];
			for (int i = 0; i < ModbusIDItems.Length; i++)
			{
				ModbusIDItems[i] = i.ToString();
			}
			m_ModbusIDSelector = new BCSelectionEditor(SSTUserTextManager.UserText, TextID.ModbusID, ModbusIDItems,	0);
			m_ModbusIDSelector.Location = BCConstants.GetLocation(0, ly);
			m_ModbusIDSelector.ValueControl.SelectedIndex = SSTSystem.TheSystem.Preferences.ModbusID;
			m_ModbusIDSelector.ValueChanged += new ValueChangedHandler(m_ModbusIDSelector_ValueChanged);
			Controls.Add(m_ModbusIDSelector);
            ly++;
						
            // IPAdress
			
			m_IPAdressEditor = new BCStringEditor(SSTUserTextManager.UserText, TextID.IPAdress, SSTSystem.TheSystem.Preferences.IPAddress);
			m_IPAdressEditor.Location = BCConstants.GetLocation(0, ly);
			m_IPAdressEditor.ValueChanged += new ValueChangedHandler(m_IPAdresse_ValueChanged);
			Controls.Add(m_IPAdressEditor);
            ly++;

            // Configure ServiceToolConfiguration
            m_ServiceToolConfigButton = new BCButton();
            m_ServiceToolConfigButton.SetUserTextID(SSTUserTextManager.UserText, TextID.ST_CONFIG);
            m_ServiceToolConfigButton.Location = BCConstants.GetLocation(5, ly);
            m_ServiceToolConfigButton.Width = 120;
            m_ServiceToolConfigButton.Click += new EventHandler(m_ServiceToolConfigButton_Click);
            m_ServiceToolConfigButton.Enabled = true;
            this.Controls.Add(m_ServiceToolConfigButton);
            // Advancing by 2 leaves an empty row below the service-tool button.
            ly += 2;

            // Configure Connect-Button
            m_ConnectButton = new BCButton();
            m_ConnectButton.SetUserTextID(SSTUserTextManager.UserText, TextID.CONNECT);
            m_ConnectButton.Location = BCConstants.GetLocation(5, ly);
            m_ConnectButton.Width = 120;
            m_ConnectButton.Click += new EventHandler(m_ConnectConfigButton_Click);
            this.Controls.Add(m_ConnectButton);
            ly++;
            
            // Configure AutomaticReloadConfiguration
            m_AutomaticCheckboxLabel = new BCLabel();
            m_AutomaticCheckboxLabel.SetUserTextID(SSTUserTextManager.UserText, TextID.AutomaticScan);
            // Placed by hand using the row spacing of the grid, with 5 extra pixels to line the
            // label up with the checkbox.
            m_AutomaticCheckboxLabel.Location = new System.Drawing.Point(100, BCConstants.STANDARD_ROW_FIRST_POSITION + BCConstants.STANDARD_ROW_DISTANCE * ly + 5);
            m_AutomaticCheckboxLabel.Width = 30;
            this.Controls.Add(m_AutomaticCheckboxLabel);
            m_AutomaticRefreshConfigCheckbox = new CheckBox();
            m_AutomaticRefreshConfigCheckbox.Location = BCConstants.GetLocation(4, ly);
            m_AutomaticRefreshConfigCheckbox.Width = 15;
            m_AutomaticRefreshConfigCheckbox.Checked = false;
            // The checkbox starts unchecked, and the preference is forced to false on every
            // construction, whatever was stored.
            SSTSystem.TheSystem.Preferences.AutomaticRefresh = false;
            m_AutomaticRefreshConfigCheckbox.CheckedChanged += new EventHandler(m_AutomaticRefreshChecked_Changed);
            this.Controls.Add(m_AutomaticRefreshConfigCheckbox);
            m_RefreshButton = new BCButton();
            m_RefreshButton.SetUserTextID(SSTUserTextManager.UserText, TextID.Refresh);
            m_RefreshButton.Location = BCConstants.GetLocation(5, ly);
            m_RefreshButton.Width = 120;
            // Refresh, reset, central-unit config and update start disabled; a successful connect
            // enables them.
            m_RefreshButton.Enabled = false;
            m_RefreshButton.Click += new EventHandler(m_RefreshButton_Click);
            this.Controls.Add(m_RefreshButton);
            ly++;
            
			// Configure ResetConfigButton
			m_ResetConfigButton = new BCButton();
			m_ResetConfigButton.SetUserTextID(SSTUserTextManager.UserText, TextID.ResetScanConfigurationTitle);
			m_ResetConfigButton.Location = BCConstants.GetLocation(5, ly);
			m_ResetConfigButton.Width = 120;
			m_ResetConfigButton.Click += new EventHandler(m_ResetConfigButton_Click);
			m_ResetConfigButton.Enabled = false;
			this.Controls.Add(m_ResetConfigButton);
			ly++;

			// Configure CentralUnitConfigButton
			m_CentralUnitConfigButton = new BCButton();
			m_CentralUnitConfigButton.SetUserTextID(SSTUserTextManager.UserText, TextID.CentralUnitConfig);
			m_CentralUnitConfigButton.Location = BCConstants.GetLocation(5, ly);
			m_CentralUnitConfigButton.Width = 120;
			m_CentralUnitConfigButton.Click += new EventHandler(m_CentralUnitConfigButton_Click);
			m_CentralUnitConfigButton.Enabled = false;
			this.Controls.Add(m_CentralUnitConfigButton);
			ly++;
			
			// Configure CentralUnitUpdateButton
            m_CentralUnitUpdateButton = new BCButton();
            m_CentralUnitUpdateButton.SetUserTextID(SSTUserTextManager.UserText, TextID.UPDATE);
            m_CentralUnitUpdateButton.Location = BCConstants.GetLocation(5, ly);
            m_CentralUnitUpdateButton.Width = 120;
            m_CentralUnitUpdateButton.Click += new EventHandler(m_CentralUnitUpdateButton_Click);
            m_CentralUnitUpdateButton.Enabled = false;
            this.Controls.Add(m_CentralUnitUpdateButton);
            ly += 2;

            // Configure Search-For-CentralUnit-Button
            m_ScanForCentralUnitsButton = new BCButton();
            m_ScanForCentralUnitsButton.SetUserTextID(SSTUserTextManager.UserText, TextID.FIND_BASE_UNITS);
            m_ScanForCentralUnitsButton.Location = BCConstants.GetLocation(5, ly);
            m_ScanForCentralUnitsButton.Width = 120;
            m_ScanForCentralUnitsButton.Click += new EventHandler(m_ScanForCentralUnitsButton_Click);
            m_ScanForCentralUnitsButton.Enabled = true;
            this.Controls.Add(m_ScanForCentralUnitsButton);
            
            // Set enable/disable-status
			EnableGUIElements();
			// Passing null works because the handler ignores its Editor argument; this applies the
			// selected language.
			m_LanguageSelector_ValueChanged(null);      // Init Language

			// Initializing properties
			m_ModbusID = Convert.ToInt32(m_ModbusIDSelector.ValueControl.SelectedItem);
			m_COMPort = SSTSystem.TheSystem.Preferences.COMPort;
			m_ServiceToolBaudIndex = SSTSystem.TheSystem.Preferences.ServiceToolBaudIndex;
			m_ServiceToolParityIndex = SSTSystem.TheSystem.Preferences.ServiceToolParityIndex;
			m_ServiceToolStopbitsIndex = SSTSystem.TheSystem.Preferences.ServiceToolStopbitsIndex;
			m_ServiceToolHostAddress = SSTSystem.TheSystem.Preferences.HostAddress;
			m_IPAdress = m_IPAdressEditor.Value;
			m_SensorConnection = (T_SensorConnection)m_ConnectionSelector.Value;
        }

        private void m_ScanForCentralUnitsButton_Click(object sender, EventArgs e)
        {
            // The scan control gets a null third argument; the dialog offers only OK.
            SSTScanForCentralUnits scanControl = new SSTScanForCentralUnits(m_ErrorCollector, m_SensorProxy, null);

            BCDialog DiaLogBox = new BCDialog(scanControl, SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.FIND_BASE_UNITS), BCDialog.OK);

            DiaLogBox.Height = BCConstants.STANDARD_DIALOG_HEIGHT;
            DiaLogBox.Width = 1150;
            DiaLogBox.ShowDialog();
            DiaLogBox.Dispose();

            //close open udp socket, hack to get the udp socket using wrong ip address closed each time the dialog window is closed. 
            SSTScanForCentralUnits.CloseUdpPort();
        }
        
        /// <summary>
        /// Stores the index in preferences and the parsed item in m_ModbusID; e.g. index 5 gives
        /// "5", then 5.
        /// </summary>
        private void m_ModbusIDSelector_ValueChanged(IBCEditor Editor)
		{
			SSTSystem.TheSystem.Preferences.ModbusID = m_ModbusIDSelector.ValueControl.SelectedIndex;
            m_ModbusID = Convert.ToInt32(m_ModbusIDSelector.ValueControl.SelectedItem);
        }

		private void m_IPAdresse_ValueChanged(IBCEditor Editor)
		{
			SSTSystem.TheSystem.Preferences.IPAddress = m_IPAdressEditor.Value;
			m_IPAdress = m_IPAdressEditor.Value;
        }
        
        /// <summary>
        /// Preferences store the selected index, while m_SensorConnection holds the enum value.
        /// </summary>
        private void m_ConnectionSelector_ValueChanged(IBCEditor Editor)
		{
			SSTSystem.TheSystem.Preferences.ConnectionType = m_ConnectionSelector.ValueControl.SelectedIndex;
			m_SensorConnection = (T_SensorConnection)m_ConnectionSelector.Value;

            T_SensorConnection selectedSensorConnection = (T_SensorConnection)m_ConnectionSelector.Value;
			
			EnableGUIElements();
			if (ConnectionChanged != null)
			{
                ConnectionChanged(selectedSensorConnection);
            }				
        }

        /// <summary>
        /// Any state other than NoConnection, such as Application or Loader, counts as connected.
        /// </summary>
        private bool HardwareConnected()
		{
			if (m_SensorProxy.ConnectionAvailable == SSTSensorProxy.T_ConnectionType.NoConnection)
			{
				return false;
			}
			else
			{
				return true;
			}
        }
        
        /// <summary>
        /// While connected, the connection selector, Modbus ID selector and IP editor are all
        /// disabled. Otherwise the connection selector is enabled, Modbus enables only the ID
        /// selector and TCP enables only the IP editor. Any other connection value leaves both
        /// editors as they were. Buttons are not changed here.
        /// </summary>
        private void EnableGUIElements()
		{
			if (HardwareConnected())
			{
				m_ConnectionSelector.Enabled = false;
				m_ModbusIDSelector.Enabled = false;
				m_IPAdressEditor.Enabled = false;
			}

			else
			{   
                
                m_ConnectionSelector.Enabled = true;
				switch ((T_SensorConnection)m_ConnectionSelector.Value)
				{
					case T_SensorConnection.Modbus:
						m_ModbusIDSelector.Enabled = true;
						m_IPAdressEditor.Enabled = false;
						break;

					case T_SensorConnection.TCP:
						m_ModbusIDSelector.Enabled = false;							
						m_IPAdressEditor.Enabled = true;
						break;
                }
            }

		} // EnableGUIElements

		/// <summary>
		/// Stores the index in preferences and passes the selected value to SetLanguage, which
		/// switches the user text.
		/// </summary>
		private void m_LanguageSelector_ValueChanged(IBCEditor Editor)
		{
			SSTSystem.TheSystem.Preferences.Language = m_LanguageSelector.ValueControl.SelectedIndex;
			SSTUserTextManager.UserText.SetLanguage( m_LanguageSelector.Value);

        }

        /// <summary>
        /// Toggles on the proxy's current state. With NoConnection it raises ConnectToCentralUnit;
        /// otherwise it raises DisconnectFromCentralUnit. Controls change only when the subscriber
        /// returns true.
        /// </summary>
        private void m_ConnectConfigButton_Click(object sender, EventArgs e)
		{
			if (m_SensorProxy.ConnectionAvailable == SSTSensorProxy.T_ConnectionType.NoConnection)
			{
				if (ConnectToCentralUnit != null)
				{
					if( ConnectToCentralUnit(this) == true)
					{
						// ConnectionAvailable is read again after the subscriber has run; if it
						// still reports NoConnection despite true, nothing changes.
						if (m_SensorProxy.ConnectionAvailable == SSTSensorProxy.T_ConnectionType.Application)
						{
							// Change Button-Text
							m_ConnectButton.SetUserTextID(SSTUserTextManager.UserText, TextID.Disconnect);
						
							//				 Reset ConfigurationButton-State                                                							
							m_ResetConfigButton.Enabled = true;
							m_CentralUnitConfigButton.Enabled = true;
							m_ServiceToolConfigButton.Enabled = false;
							m_CentralUnitUpdateButton.Enabled = true;
							m_RefreshButton.Enabled = true;
							EnableGUIElements();
						}

                        // A Loader connection enables only the update button; the reset, config
                        // and refresh buttons stay disabled.
                        if (m_SensorProxy.ConnectionAvailable == SSTSensorProxy.T_ConnectionType.Loader)
						{
							// Change Button-Text
							m_ConnectButton.SetUserTextID(SSTUserTextManager.UserText, TextID.Disconnect);

							m_CentralUnitUpdateButton.Enabled = true;
							EnableGUIElements();

                            // The loader link is kept only when the system configuration's
                            // LoaderCommunication flag is set.
                            if (SSTSystem.TheSystem.Configuration.LoaderCommunication == true)
								m_SensorProxy.KeepLoaderConnection();
						}
					}
				}
			}
			else
			{
                if (DisconnectFromCentralUnit != null)
				{
					if( DisconnectFromCentralUnit(this) == true)
					{	// Change Button-Text
						// After a confirmed disconnect, the controls return to their disconnected
						// state and the service-tool button is enabled again.
						m_ConnectButton.SetUserTextID(SSTUserTextManager.UserText, TextID.CONNECT);

						m_ResetConfigButton.Enabled = false;
						m_CentralUnitConfigButton.Enabled = false;
						m_ServiceToolConfigButton.Enabled = true;
						m_CentralUnitUpdateButton.Enabled = false;
						m_RefreshButton.Enabled = false;
				        // Unchecking raises CheckedChanged only if the box was checked; the next
				        // line clears the preference either way.
				        m_AutomaticRefreshConfigCheckbox.Checked = false;
				        SSTSystem.TheSystem.Preferences.AutomaticRefresh = false;
						EnableGUIElements();
					}
				}
			}        
        }

		private void m_ResetConfigButton_Click(object sender, EventArgs e)
		{
			if (ResetScanConfiguration != null)
			{
				ResetScanConfiguration(this);
			}
		}

        private void m_AutomaticRefreshChecked_Changed(object sender, EventArgs e)
        {
            SSTSystem.TheSystem.Preferences.AutomaticRefresh = m_AutomaticRefreshConfigCheckbox.Checked;
        }

        private void m_RefreshButton_Click(object sender, EventArgs e)
        {
            // Starts a configuration scan through the proxy with the argument false.
            m_SensorProxy.ScanConfiguration(false);
		}


		private void m_CentralUnitConfigButton_Click(object sender, EventArgs e)
		{
			SSTConfigurationCentralUnitDetail configDetail = new SSTConfigurationCentralUnitDetail(m_ErrorCollector, m_SensorProxy);

            BCDialog ConfigCentralUnitDialog = new BCDialog(configDetail, SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.BASECONFIGURATION), BCDialog.OK);
		
			// The dialog is 980 pixels tall when the proxy's Development flag is true, otherwise
			// 590.
			if (m_SensorProxy.Development == true)
				ConfigCentralUnitDialog.Height = 980;
			else
				ConfigCentralUnitDialog.Height = 590;

            ConfigCentralUnitDialog.Width = 500;

			ConfigCentralUnitDialog.ShowDialog();
			ConfigCentralUnitDialog.Dispose();
		}

		private void m_ServiceToolConfigButton_Click(object sender, EventArgs e)
		{
			SSTServiceToolConfig STConfig = new SSTServiceToolConfig(m_ErrorCollector, m_SensorProxy, null);
			BCDialog DiaLogBox = new BCDialog(STConfig, SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ST_CONFIG), BCDialog.OK);

			// Values are copied only when the dialog closes with OK; otherwise preferences and
			// fields stay unchanged, and the dialog is disposed either way.
			if (DiaLogBox.ShowDialog() == DialogResult.OK)
			{
				SSTSystem.TheSystem.Preferences.ServiceToolBaudIndex = STConfig.ServiceToolBaudIndex;
				SSTSystem.TheSystem.Preferences.ServiceToolParityIndex = STConfig.ServiceToolParityIndex;
				SSTSystem.TheSystem.Preferences.ServiceToolStopbitsIndex = STConfig.ServiceToolStopbitsIndex;
				SSTSystem.TheSystem.Preferences.HostAddress = STConfig.ServiceToolHostAddress;						
				SSTSystem.TheSystem.Preferences.COMPort = STConfig.ServiceToolComPort;

				// The preferences are written first, then the mirror fields are set.
				// SerialConfiguration_ValuesChanged then tells the proxy that the serial settings
				// changed.
				m_COMPort = SSTSystem.TheSystem.Preferences.COMPort;
				m_ServiceToolBaudIndex = STConfig.ServiceToolBaudIndex;
				m_ServiceToolParityIndex = STConfig.ServiceToolParityIndex;
				m_ServiceToolStopbitsIndex = STConfig.ServiceToolStopbitsIndex;
				m_ServiceToolHostAddress = STConfig.ServiceToolHostAddress;
				m_SensorProxy.SerialConfiguration_ValuesChanged();                
			}
			DiaLogBox.Dispose();
		}

		private void m_CentralUnitUpdateButton_Click(object sender, EventArgs e)
		{
            
			// Opens the software update control in a modal dialog and disposes it when closed.
			SSTSoftwareUpdate SoftwareUpdate = new SSTSoftwareUpdate(m_ErrorCollector, m_SensorProxy, null);
            
			BCDialog DiaLogBox = new BCDialog(SoftwareUpdate, SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPDATE) , BCDialog.OK);

			DiaLogBox.ShowDialog();
			DiaLogBox.Dispose();
		}
		#endregion
	}
}
