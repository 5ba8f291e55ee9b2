/*
 * Holds the plugin's single shared state: the main control, preferences, configuration, text
 * configuration, sensor proxy and the scan and blink threads. InitSystem must run once before
 * TheSystem is used; it creates the instance and runs Init. Init registers node types, loads the
 * preferences, the configuration and the text configuration, sets up the user texts and builds the
 * tab pages. If either configuration file is missing or unreadable, Init reports it, closes the
 * plugin and skips the remaining steps. CleanupPlugin saves the preferences, stops the threads and
 * cleans up the pages.
 */
using System;

namespace Transducer
{
	internal class SSTSystem
	{
		// The version of this program
		public const string PROGRAMVERSION="V1.07.000";

		// static instance
		private static SSTSystem s_TheSystem=null;

		// the plugin control
		private SSTMainControl			m_PluginControl=null;
		// the plugin interface
		private ControlFramework.ICFPluginInterface	m_PluginInterface=null;
		// The configuration
		private SSTConfiguration		m_Configuration=null;
		// The text configuration
		private BasicData.BDTextConfiguration	m_TextConfiguration=null;
		// the sensor proxy
		private SSTSensorProxy			m_SensorProxy=null;
		// Thread that scans the sensors for updates
		private BasicControls.BCScanThread		m_ScanThread=null;
		// Thread that updates the blink state
		private BasicControls.BCBlinkThread		m_BlinkThread=null;
		// the preference file
		private string								m_PreferenceFile=null;
		/// <summary>
		/// Kept so CleanupPlugin can create the directory before saving Preferences.xml into it.
		/// </summary>
		private string								m_PreferenceFileDirectory=null;
		// the configuration file
		private string								m_ConfigurationFile=null;
		// the global preferences
		private SSTPreferences						m_Preferences=null;
		// the help menu
		private SSTHelpMenu							m_HelpMenu=null;

		public static SSTSystem TheSystem
		{
			get
			{
				// Null until InitSystem has run.
				return s_TheSystem;
			}
		}

		public static void InitSystem(ControlFramework.ICFPluginInterface PluginInterface)
		{
			// Later calls are ignored, even with a different plugin interface, so the first
			// interface stays in use.
			if(s_TheSystem==null)
			{
				s_TheSystem=new SSTSystem();
				// The interface is assigned before Init, which reads BaseDirectory and
				// ControlInterface from it.
				s_TheSystem.m_PluginInterface=PluginInterface;
				s_TheSystem.Init();
			}
		}
		public SSTMainControl PluginControl
		{
			get
			{
				return m_PluginControl;
			}
		}

		public ControlFramework.ICFPluginInterface PluginInterface
		{
			get
			{
				return m_PluginInterface;
			}
		}

		public ControlFramework.ICFControlInterface ControlInterface
		{
			get
			{
				return m_PluginInterface.ControlInterface;
			}
		}

		public SSTPreferences Preferences
		{
			get
			{
				return m_Preferences;
			}
		}

		public SSTConfiguration Configuration
		{
			get
			{
				return m_Configuration;
			}
		}

		/// <summary>
		/// Inits the system
		/// </summary>
		private void Init()
		{
			// Add node types 
			BasicData.BDNodeManager.NodeManager.AddObjectType(typeof(SSTPreferences));
			BasicData.BDNodeManager.NodeManager.AddObjectType(typeof(SSTConfigurationBase));
			BasicData.BDNodeManager.NodeManager.AddObjectType(typeof(SSTConfigurationRegister));
			BasicData.BDNodeManager.NodeManager.AddObjectType(typeof(SSTConfigurationMeasuringSensor));
			BasicData.BDNodeManager.NodeManager.AddObjectType(typeof(SSTConfigurationDevice));

			// Icon
			System.Drawing.Icon Icon=new System.Drawing.Icon(m_PluginInterface.BaseDirectory+"\\Transducer.ico");
			m_PluginInterface.ControlInterface.SetApplicationIcon(Icon);
			m_PluginInterface.ControlInterface.EnableStatus=false;
			// Make the controls
			m_PluginControl=new SSTMainControl();
			m_BlinkThread=new BasicControls.BCBlinkThread(m_PluginControl,500,1000);
			m_ScanThread=new BasicControls.BCScanThread(m_PluginControl,500,3000);
			// read the preferences
			m_PreferenceFileDirectory=m_PluginInterface.BaseDirectory + "\\Preferences";
			// Example: a base directory of App gives App\Preferences, and App\ also gives
			// App\Preferences instead of a doubled backslash.
			if(m_PluginInterface.BaseDirectory.EndsWith("\\"))
			{
				m_PreferenceFileDirectory=m_PluginInterface.BaseDirectory + "Preferences";
			}
			m_PreferenceFile=m_PreferenceFileDirectory+"\\Preferences.xml";
			// Problems reading the preferences go to this local collector and are not reported to
			// the plugin's error collector.
			ErrorCollector.ECBaseCollector Collector=new ErrorCollector.ECBaseCollector();
			if(System.IO.File.Exists(m_PreferenceFile))
			{
				SSTPreferences.InitXML();
				bool Success=false;
				BasicData.BDXMLManager XMLManager=new BasicData.BDXMLManager();
				m_Preferences=(SSTPreferences)XMLManager.Load(Collector,m_PreferenceFile,ref Success);
			}
			// A missing file or a load that returns null falls back to default preferences, so
			// Preferences is never null after this point.
			if(m_Preferences==null)
			{
				m_Preferences=new SSTPreferences();
			}
			m_PluginInterface.ControlInterface.PluginHeader="Transducer Control";
			// get the configuration
			m_ConfigurationFile=m_PluginInterface.BaseDirectory+"\\SSTConfiguration.xml";
			if(System.IO.File.Exists(m_ConfigurationFile))
			{
				Transducer.SSTConfiguration.InitXML();
				BasicData.BDXMLManager XMLManager=new BasicData.BDXMLManager();
				bool Success=true;
				// Only the Success flag from Load decides whether the configuration counts as
				// readable; the returned object is not checked.
				m_Configuration=(SSTConfiguration)XMLManager.Load(m_PluginInterface.ControlInterface.ErrorCollector,m_ConfigurationFile,ref Success);
				if(!Success)
				{
					System.Windows.Forms.MessageBox.Show(String.Format("Das Konfigurationsfile {0} kann nicht gelesen werden",m_ConfigurationFile),"Fehlende Konfiguration");
					m_PluginInterface.ControlInterface.ErrorCollector.AddError(new ErrorCollector.ECTextEntry(String.Format("Das Konfigurationsfile {0} kann nicht gelesen werden",m_ConfigurationFile)));
					// After Close the rest of Init is skipped, so the text configuration, user
					// texts, sensor proxy and pages are never set up.
					m_PluginInterface.ControlInterface.Close();
					return;
				}

			}
			else
			{
				System.Windows.Forms.MessageBox.Show(String.Format("Das Konfigurationsfile {0} fehlt",m_ConfigurationFile),"Fehlendes File");
				m_PluginInterface.ControlInterface.ErrorCollector.AddError(new ErrorCollector.ECTextEntry(String.Format("Das Konfigurationsfile {0} fehlt",m_ConfigurationFile)));
				m_PluginInterface.ControlInterface.Close();
				return;
			}

			string TextConfigurationFile=m_PluginInterface.BaseDirectory+"\\SSTTextConfiguration.xml";
			if(System.IO.File.Exists(TextConfigurationFile))
			{
				BasicData.BDTextConfiguration.InitXML();
				BasicData.BDXMLManager XMLManager=new BasicData.BDXMLManager();
				bool Success=true;
				m_TextConfiguration=(BasicData.BDTextConfiguration)XMLManager.Load(m_PluginInterface.ControlInterface.ErrorCollector,TextConfigurationFile,ref Success);
				if(!Success)
				{
					System.Windows.Forms.MessageBox.Show(String.Format("Das Textkonfigurationsfile {0} kann nicht gelesen werden",TextConfigurationFile),"Fehlende Konfiguration");
					m_PluginInterface.ControlInterface.ErrorCollector.AddError(new ErrorCollector.ECTextEntry(String.Format("Das Textkonfigurationsfile {0} kann nicht gelesen werden",TextConfigurationFile)));
					m_PluginInterface.ControlInterface.Close();
					return;
				}

			}
			else
			{
				System.Windows.Forms.MessageBox.Show(String.Format("Das Textkonfigurationsfile {0} fehlt",TextConfigurationFile),"Fehlendes File");
				m_PluginInterface.ControlInterface.ErrorCollector.AddError(new ErrorCollector.ECTextEntry(String.Format("Das Textkonfigurationsfile {0} fehlt",TextConfigurationFile)));
				m_PluginInterface.ControlInterface.Close();
				return;
			}

			// Logs how many device values and channel values SSTSensorValue returns.
			m_PluginInterface.ControlInterface.ErrorCollector.AddInfo(new ErrorCollector.ECInfoEntry(String.Format("Values: {0}",SSTSensorValue.GetDeviceValues().Length)));
			m_PluginInterface.ControlInterface.ErrorCollector.AddInfo(new ErrorCollector.ECInfoEntry(String.Format("Channels: {0}",SSTSensorValue.GetChannelValues().Length)));
			// Setup the user text
			SSTUserTextManager.UserText.Configure(m_TextConfiguration,typeof(SSTUserTextManager.ID),m_PluginInterface.ControlInterface.ErrorCollector);
			// After each language switch, the plugin header is replaced by the PLUGINNAME text,
			// overwriting the fixed header set above.
			SSTUserTextManager.UserText.LanguageChanged += new BasicControls.BCUserTextManager.LanguageChangedHandler(UserText_LanguageChanged);

			// the sensor proxy
			m_SensorProxy=new SSTSensorProxy(m_PluginInterface.ControlInterface.ErrorCollector,m_Configuration.Development);

			// Create the pages
			BasicControls.BCTabPage SystemPages=new SSTSystemPage(m_PluginInterface.ControlInterface.ErrorCollector,m_SensorProxy);
			m_PluginControl.AddTabPage(SystemPages);
			m_PluginControl.AddTabPage(new SSTConfigurationPage(m_PluginInterface.ControlInterface.ErrorCollector,m_SensorProxy));

			// AddTabPage selects every page it adds, which leaves the configuration page selected;
			// this switches back to the system page.
			m_PluginControl.SelectTabPage(SystemPages);
			m_HelpMenu=new SSTHelpMenu();
		}

		private void UserText_LanguageChanged(BasicControls.BCUserTextManager UserTextManager)
		{
			// PLUGINNAME is looked up through the manager passed with the event, so the header
			// follows the newly chosen language.
			m_PluginInterface.ControlInterface.PluginHeader=UserTextManager.GetText((int)SSTUserTextManager.ID.PLUGINNAME);
		}

		/// <summary>
		/// Cleanup after you used the plugin, this function is called by the interface
		/// </summary>
		public void CleanupPlugin()
		{
			// Save the preferences
			BasicData.BDXMLManager XMLManager=new BasicData.BDXMLManager();
			// Save errors go to this local collector and are not reported to the plugin's error
			// collector.
			ErrorCollector.ECBaseCollector Collector=new ErrorCollector.ECBaseCollector();
			if(!System.IO.Directory.Exists(m_PreferenceFileDirectory))
			{
				// m_PreferenceFile lies inside this directory, which does not exist until
				// preferences are saved for the first time.
				System.IO.Directory.CreateDirectory(m_PreferenceFileDirectory);
			}
			XMLManager.Save(Collector,m_PreferenceFile,m_Preferences);

			// The threads are stopped before the pages are cleaned up; SSTMainControl.Cleanup
			// calls Cleanup on each SSTObjectPage tab, and the system page in turn cleans up the
			// sensor proxy.
			m_ScanThread.StopThread();
			m_BlinkThread.StopThread();
			m_PluginControl.Cleanup();
		}

		/// <summary>
		/// Tells if it is save to finish the program
		/// </summary>
		/// <returns></returns>
		public bool CheckFinish()
		{
			// Always allows the program to finish.
			return true;
		}
	}
}
