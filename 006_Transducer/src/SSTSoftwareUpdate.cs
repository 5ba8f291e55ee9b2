/*
 * Lets the user pick an update file and sends the software it contains to the sensor system
 * through the sensor proxy, showing upload progress in a bar. The constructor builds a file
 * selector, an update button and a progress bar, and subscribes to the proxy's UploadProgress
 * event, which Dispose removes again. On a button click the file is read as XML and the Software
 * root's attributes are checked and converted one after another. The decoded code then goes to one
 * of two LoadNewSoftware overloads, chosen by whether a sensor configuration was given. The start
 * directory is read from and written back to the shared preferences.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using BasicControls;

using ErrorCollector;

namespace Transducer
{
	/// <summary>
	/// Panel for one update target: with a sensor configuration it updates that sensor, without one
	/// it updates the system, and the directory preference follows the same choice.
	/// </summary>
	internal class SSTSoftwareUpdate : BasicControls.BCBasicUserControl
	{
		// Sensor Proxy
		private SSTSensorProxy					m_SensorProxy=null;
		// The sensor configuration if null the system configuration is defined
		private SSTConfigurationSensor			m_ConfigurationSensor=null;

		// The update file
		private BasicControls.BCFileSelector	m_UpdateFile=null;
		// The button to force a config update
		private BasicControls.BCButton			m_UpdateSoftwareButton=null;
		// Displays the progess
		private ProgressBar						m_ProgressEditor=null;
		// Last time the download progress has been altered
		private DateTime						m_LastUpdateTime=DateTime.Now;
		// download progress handler
		private Transducer.SSTSensorProxy.ProgressHandler	m_DownloadProgressHandler=null;
		// the error collector
		private IECCollector									m_ErrorCollector=null;

		/// <summary>
		/// Constructor, if ConfigurationSensor is null the system configuration is used
		/// </summary>
		public SSTSoftwareUpdate(IECCollector ErrorCollector,SSTSensorProxy SensorProxy,SSTConfigurationSensor ConfigurationSensor)
		{
			m_ErrorCollector=ErrorCollector;
			m_SensorProxy=SensorProxy;
			m_ConfigurationSensor=ConfigurationSensor;
			// Init needs the proxy assigned first, because it subscribes to
			// m_SensorProxy.UploadProgress.
			Init();
		}

		/// <summary>
		/// Initialize the panel
		/// </summary>
		private void Init()
		{
			// CurRow is passed as the row to BCConstants.GetLocation and advanced after each
			// control, so the three controls get rows 0, 1 and 2.
			int CurRow=0;

			m_UpdateFile=new BasicControls.BCFileSelector(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILE));
			m_UpdateFile.Location=BasicControls.BCConstants.GetLocation(0,CurRow);
			m_UpdateFile.Filter=Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILE)+" (*.ssu)|*.ssu|"+
				Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.ALLFILES)+ " (*.*)|*.*";
			// Sensor and system updates keep separate last-used directories, so each kind of
			// update opens where that kind was last chosen.
			if(m_ConfigurationSensor!=null)
				m_UpdateFile.Directory=Transducer.SSTSystem.TheSystem.Preferences.FilePath_SensorUpdate;
			else
				m_UpdateFile.Directory=Transducer.SSTSystem.TheSystem.Preferences.FilePath_BaseUpdate;
			// Each change of the selection writes the directory back to the same preference this
			// start directory came from.
			m_UpdateFile.ValueChanged+=new BasicControls.BCFileSelector.FileSelectorChanged(m_UpdateFile_ValueChanged);
			this.Controls.Add(m_UpdateFile);
			CurRow++;

			m_UpdateSoftwareButton=new BasicControls.BCButton();
			m_UpdateSoftwareButton.SetUserTextID(Transducer.SSTUserTextManager.UserText,(int)Transducer.SSTUserTextManager.ID.UPDATE);
			m_UpdateSoftwareButton.Location=BasicControls.BCConstants.GetLocation(5,CurRow);
			m_UpdateSoftwareButton.Click+=new EventHandler(this.m_UpdateSoftwareButton_Click);
			this.Controls.Add(m_UpdateSoftwareButton);
			CurRow++;

			m_ProgressEditor=new ProgressBar();
			m_ProgressEditor.Location=BasicControls.BCConstants.GetLocation(5,CurRow);
			m_ProgressEditor.Minimum=0;
			// Every value the proxy reports must lie in this range, since SetProgressEditorValue
			// assigns it to Value directly and ProgressBar throws for values outside Minimum to
			// Maximum.
			m_ProgressEditor.Maximum=100;
			m_ProgressEditor.Width=83;
			m_ProgressEditor.Height=20;
			m_ProgressEditor.ForeColor=Color.Blue;
			m_ProgressEditor.Style=ProgressBarStyle.Continuous;
			this.Controls.Add(m_ProgressEditor);
			CurRow++;

			m_DownloadProgressHandler=new Transducer.SSTSensorProxy.ProgressHandler(UpdateDownloadProgress);
			// The handler is kept in a field so Dispose can remove the same delegate. Resetting
			// the timestamp means reports in the first second after creation are skipped unless
			// they are 100.
			m_SensorProxy.UploadProgress+=m_DownloadProgressHandler;
			m_LastUpdateTime=DateTime.Now;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			// Unsubscribing stops the proxy from calling into this control after disposal and lets
			// it drop its reference to the control.
			m_SensorProxy.UploadProgress-=m_DownloadProgressHandler;
		}

		private void m_UpdateFile_ValueChanged()
		{
			if(m_ConfigurationSensor!=null)
				Transducer.SSTSystem.TheSystem.Preferences.FilePath_SensorUpdate=m_UpdateFile.Directory;
			else
				Transducer.SSTSystem.TheSystem.Preferences.FilePath_BaseUpdate=m_UpdateFile.Directory;
		}

		/// <summary>
		/// Updates are throttled to at most about one per second, but 100 always passes so the bar
		/// ends full.
		/// </summary>
		private void UpdateDownloadProgress(int Progress)
		{
			// Example: a report of 40 arriving 0.3 s after the last shown one is dropped, a report
			// of 100 at that moment is shown, and a report of 40 after 1.2 s is shown and restarts
			// the one-second window.
			TimeSpan Delta=DateTime.Now-m_LastUpdateTime;
			if(Progress<100 && Delta.TotalSeconds<1)
				return;
			m_LastUpdateTime=DateTime.Now;

			// check if the control was created in this thread
			if(m_ProgressEditor.InvokeRequired)
			{
				// Reports can arrive on a thread other than the one that created the bar; Invoke
				// runs the setter on the control's thread and waits until it has finished.
				this.Invoke(new Transducer.SSTSensorProxy.ProgressHandler(SetProgressEditorValue),new object[]{Progress});
			}
			else
			{
				SetProgressEditorValue(Progress);
			}
		}

		private void SetProgressEditorValue(int Progress)
		{
			m_ProgressEditor.Value=Progress;
			// Refresh forces an immediate repaint instead of waiting for the message loop.
			this.Refresh();
		}

		private void m_UpdateSoftwareButton_Click(object sender, System.EventArgs e)
		{
			// The bar is cleared before anything else, so it also reads 0 when the file turns out
			// to be missing.
			m_ProgressEditor.Value=0;
			if(!System.IO.File.Exists(m_UpdateFile.FilePath))
			{
				MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEMISSING),
					Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
				return;
			}
			// save the automatic refresh setting and set it to false for a moment
			bool AutoRefresh=Transducer.SSTSystem.TheSystem.Preferences.AutomaticRefresh;
			try
			{
				// Automatic refresh is switched off while uploading. It is restored however the
				// upload ends.
				Transducer.SSTSystem.TheSystem.Preferences.AutomaticRefresh=false;

				XmlDocument Document=new XmlDocument();
				// With no resolver, external resources the file refers to, such as a DTD, are not
				// fetched while loading.
				Document.XmlResolver=null;
				Document.Load(m_UpdateFile.FilePath);
				// The root element must be the Software element; an XML declaration or a comment
				// before it is no matter.
				XmlNode SoftwareNode=Document.DocumentElement;
				// Each failing check below logs a warning, shows the format-error message and
				// returns early; the finally block still restores automatic refresh.
				if(SoftwareNode.Name!="Software")
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Missing rootnode")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				if(SoftwareNode.Attributes["Version"]==null)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Missing version attribute")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				string[] VersionParts=SoftwareNode.Attributes["Version"].Value.Split('.');
				if(VersionParts.Length!=3)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Version attribute has wrong format ({0})",SoftwareNode.Attributes["Version"].Value)));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				uint[] VersionValues=new uint[3];
				for(int i=0;i<3;i++)
				{
					// Remove all leading character
					string Version=Regex.Replace(VersionParts[i],@"^[a-zA-Z]*","");
					// After leading letters are stripped, V1, 07 and 000 become 1, 7 and 0. A part
					// that is empty afterwards or holds other characters makes Convert.ToUInt32
					// throw, which the outer catch reports as an unexpected exception rather than
					// one of the warnings above.
					VersionValues[i]=Convert.ToUInt32(Version);
				}
				if(SoftwareNode.Attributes["BoardType"]==null)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Missing BoardType attribute")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				// -1 marks an unparsable value. This check and the ones below log a warning and
				// show the format error, as the checks above do.
				int BoardType=-1;
				try
				{
					// A literal value of -1 is handled the same as text that does not convert.
					BoardType=Convert.ToInt32(SoftwareNode.Attributes["BoardType"].Value);
				}
				catch {}
				if(BoardType==-1)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("BoardType attribute has wrong format ({0})",SoftwareNode.Attributes["BoardType"].Value)));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				if(SoftwareNode.Attributes["SoftwareKey"]==null)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Missing SoftwareKey attribute")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				// The key, addresses and checksum below follow one pattern: a value that does not
				// convert, including a negative one or one too large for uint, leaves 0, and 0 is
				// rejected, so a literal 0 is refused as well.
				uint SoftwareKey=0;
				try
				{
					SoftwareKey=Convert.ToUInt32(SoftwareNode.Attributes["SoftwareKey"].Value);
				}
				catch {}
				if(SoftwareKey==0)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("SoftwareKey attribute has wrong format ({0})",SoftwareNode.Attributes["SoftwareKey"].Value)));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				if(SoftwareNode.Attributes["Startaddress"]==null)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Missing Startaddress attribute")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				uint StartAddress=0;
				try
				{
					StartAddress=Convert.ToUInt32(SoftwareNode.Attributes["Startaddress"].Value);
				}
				catch {}
				if(StartAddress==0)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Startaddress attribute has wrong format ({0})",SoftwareNode.Attributes["Startaddress"].Value)));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				if(SoftwareNode.Attributes["Endaddress"]==null)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Missing Endaddress attribute")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				uint EndAddress=0;
				try
				{
					EndAddress=Convert.ToUInt32(SoftwareNode.Attributes["Endaddress"].Value);
				}
				catch {}
				if(EndAddress==0)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Endaddress attribute has wrong format ({0})",SoftwareNode.Attributes["Endaddress"].Value)));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				if(SoftwareNode.Attributes["CheckSum"]==null)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Missing CheckSum attribute")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				uint CheckSum=0;
				try
				{
					CheckSum=Convert.ToUInt32(SoftwareNode.Attributes["CheckSum"].Value);
				}
				catch {}
				if(CheckSum==0)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("CheckSum attribute has wrong format ({0})",SoftwareNode.Attributes["CheckSum"].Value)));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				if(SoftwareNode.Attributes["Code"]==null)
				{
					m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Version code attribute")));
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
					return;
				}
				// Code holds the software image as Base64; text that is not valid Base64 throws
				// FormatException, which ends in the outer catch.
				byte[] SoftwareBuffer=Convert.FromBase64String(SoftwareNode.Attributes["Code"].Value);
				bool Result=true;
				// The busy indicator lives only for the upload; using disposes it even when
				// LoadNewSoftware throws.
				using(BasicControls.BCBusyBee BusyBee=new BasicControls.BCBusyBee())
				{
					// The sensor overload takes no start and end addresses, so those two
					// attributes, though required and checked above, are only passed on for a
					// system update.
					if(m_ConfigurationSensor!=null)
						Result=m_SensorProxy.LoadNewSoftware(BoardType,CheckSum,SoftwareKey,VersionValues,SoftwareBuffer,m_ConfigurationSensor);
					else
						Result=m_SensorProxy.LoadNewSoftware(BoardType,CheckSum,SoftwareKey,VersionValues,StartAddress,EndAddress,SoftwareBuffer);
				}
				// On false no message is shown here; on success the proxy is asked to scan the
				// configuration again.
				if(Result)
				{
					MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.DOWNLOADSUCCESSFULL),
						Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.INFO));
					m_SensorProxy.ScanConfiguration(false);
				}
			}
			catch(Exception Ex)
			{
				// Anything thrown while loading, converting or uploading ends here: the full
				// exception text goes to the error collector, while the user sees the same
				// format-error message as for a bad attribute.
				m_ErrorCollector.AddError(new ECTextEntry("Unexpected exception: " + Ex.ToString()));
				MessageBox.Show(Transducer.SSTUserTextManager.UserText.GetText(Transducer.SSTUserTextManager.ID.UPDATEFILEFORMATERROR),
					Transducer.SSTUserTextManager.UserText.GetText(BasicInterfaces.GlobalTextID.MESSAGEWITHCAPTION));
			}
			finally
			{
				// restore the automatic refresh setting
				Transducer.SSTSystem.TheSystem.Preferences.AutomaticRefresh=AutoRefresh;
			}
		}
	}
}
