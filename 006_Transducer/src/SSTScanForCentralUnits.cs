/*
 * Finds central units by UDP broadcast, lists their answers in an editable grid, and sends an
 * edited IP address, subnet mask and gateway back for a row, tagged with that row's serial number.
 * The constructor binds one static UdpClient to the command port, builds the grid, broadcasts a
 * scan and then snapshots the grid's address values. Later uploads are compared against that
 * snapshot, so it must be retaken after every scan. Sends and receives share the client and the
 * pending-receive field, so a receive left open by one wait loop is finished by the next.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets;
using System.Net;

using System.ComponentModel;


using BasicControls;
using ModbusCommunication;
using ErrorCollector;

namespace Transducer
{
	class SSTScanForCentralUnits : BCBasicUserControl
	{
		private SSTSensorProxy m_SensorProxy;
		private SSTConfigurationSensor m_ConfigurationSensor;
		private IECCollector m_ErrorCollector;

		private System.Windows.Forms.Panel m_ScanAnswerGrid;
		private System.Windows.Forms.Panel m_ScanAnswerPanel;
		private BCGridView m_ScanGridView;
		private DataGridViewColumn m_HardwareProviderColumn;
		private DataGridViewColumn m_SerialNumberColumn;
		private DataGridViewColumn m_IPAddressColumn;
		private DataGridViewColumn m_UploadStatusColumn;
		private DataGridViewColumn m_SubnetmaskColumn;
		private DataGridViewColumn m_StandardgatewayColumn;
		private DataGridViewColumn m_MacAddressColumn;

		private BCButton m_ScanAgainButton;
		private BCButton m_UploadIPConfigButton;

		/// <summary>
		/// Broadcast target for both kinds of request, taken from the configuration for the command
		/// port.
		/// </summary>
		private IPEndPoint m_udpCommandBroadcast = SSTSystem.TheSystem.Configuration.DiscoveryEndPoint(UDP_COMMAND_PORT);
		/// <summary>
		/// EndReceive overwrites this with the sender of each received datagram, and the scan shows
		/// that sender's address as the unit's IP address.
		/// </summary>
		private IPEndPoint m_udpCommandBoardcastAnswer = new IPEndPoint(IPAddress.Any, UDP_COMMAND_PORT);

		/// <summary>
		/// Copied to offsets 0 to 7 of every request, which is why commands and answer codes sit at
		/// offset 8 and later.
		/// </summary>
		public byte[] UDP_DATAKEY = new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 };
		public const int UDP_COMMAND_PORT = 38513;
		/// <summary>
		/// Command codes go at offset 9 of a request; an answer carries 0x01 at offset 8 and the
		/// matching code at offset 9.
		/// </summary>
		private enum T_UDPCommands : int
		{
			ScanForCentralUnits = 0x01,
			UploadIPConfig = 0x02
		}

		/// <summary>
		/// Per-row address values as captured by CurrentIPConfig or confirmed by an accepted
		/// upload; index i belongs to grid row i.
		/// </summary>
		private string[] m_CentralUnitIPAddressStringArray;
		private string[] m_CentralUnitSubnetmaskStringArray;
		private string[] m_CentralUnitGatewayStringArray;

		/// <summary>
		/// Bound to UDP_COMMAND_PORT in the constructor and used both to send and to receive, so
		/// answers addressed to the sending port arrive here; it stays open until CloseUdpPort.
		/// </summary>
		public static UdpClient m_ReceiveClient;
		// A receive that outlived its wait; the next wait takes it over, so its datagram is not lost.
		private static IAsyncResult m_PendingReceive;


		public SSTScanForCentralUnits(IECCollector ErrorCollector, SSTSensorProxy SensorProxy, SSTConfigurationSensor ConfigurationSensor)
		{
			m_ErrorCollector = ErrorCollector;
			m_SensorProxy = SensorProxy;
			m_ConfigurationSensor = ConfigurationSensor;

			m_ReceiveClient = new UdpClient(UDP_COMMAND_PORT);

			// Order matters: the grid must exist before the scan fills it, and CurrentIPConfig
			// runs after the scan so the snapshot holds the values the units reported.
			InitScanAnswerWindow();
			ScanBroadcast();
			CurrentIPConfig();
		}


		/// <summary>
		/// Builds a panel that fills the control and holds the grid and a 40-pixel top strip with
		/// the refresh and upload buttons. Columns are added in a fixed order, so the serial number
		/// column gets index 1, which UploadIPConfigBroadcast reads directly.
		/// </summary>
		private void InitScanAnswerWindow()
		{
			//
			//Create components
			m_ScanAnswerGrid = new System.Windows.Forms.Panel();
			m_ScanAnswerGrid.Dock = DockStyle.Fill;
			m_ScanAnswerGrid.Height = 300;
			m_ScanAnswerGrid.Width = 300;
			m_ScanAnswerGrid.BorderStyle = BorderStyle.FixedSingle;

			Controls.Add(m_ScanAnswerGrid);

			m_ScanAnswerPanel = new System.Windows.Forms.Panel();
			m_ScanAnswerPanel.Dock = DockStyle.Top;
			m_ScanAnswerPanel.BackColor = Color.WhiteSmoke;
			m_ScanAnswerPanel.Height = 40;

			Controls.Add(m_ScanAnswerPanel);

			m_ScanGridView = new BCGridView();
			m_ScanGridView.Dock = DockStyle.Fill;

			m_HardwareProviderColumn = new DataGridViewTextBoxColumn();
			m_HardwareProviderColumn.Width = 120;
			m_HardwareProviderColumn.HeaderText = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.PRODUCTNAME);
			m_ScanGridView.Columns.Add(m_HardwareProviderColumn);

			m_SerialNumberColumn = new DataGridViewTextBoxColumn();
			m_SerialNumberColumn.Width = 120;
			m_SerialNumberColumn.HeaderText = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SERIALNUMBER);
			m_ScanGridView.Columns.Add(m_SerialNumberColumn);

			m_IPAddressColumn = new DataGridViewTextBoxColumn();
			m_IPAddressColumn.Width = 120;
			m_IPAddressColumn.HeaderText = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.TCP_ADDRESS);
			m_ScanGridView.Columns.Add(m_IPAddressColumn);

			m_SubnetmaskColumn = new DataGridViewTextBoxColumn();
			m_SubnetmaskColumn.Width = 120;
			m_SubnetmaskColumn.HeaderText = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SUBNETMASK);
			m_ScanGridView.Columns.Add(m_SubnetmaskColumn);

			m_StandardgatewayColumn = new DataGridViewTextBoxColumn();
			m_StandardgatewayColumn.Width = 120;
			m_StandardgatewayColumn.HeaderText = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.GATEWAY);
			m_ScanGridView.Columns.Add(m_StandardgatewayColumn);

			m_MacAddressColumn = new DataGridViewTextBoxColumn();
			m_MacAddressColumn.Width = 120;
			m_MacAddressColumn.HeaderText = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.MAC_ADDRESS);
			m_ScanGridView.Columns.Add(m_MacAddressColumn);

			m_UploadStatusColumn = new DataGridViewTextBoxColumn();
			m_UploadStatusColumn.Width = 300;
			m_UploadStatusColumn.HeaderText = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS);
			m_ScanGridView.Columns.Add(m_UploadStatusColumn);


			m_ScanAnswerGrid.Controls.Add(m_ScanGridView);
			m_ScanAnswerGrid.Controls.Add(m_ScanAnswerPanel);

			int X = 0;

			m_ScanAgainButton = new BCButton();
			m_ScanAgainButton.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.REFRESH);
			m_ScanAgainButton.Location = BCConstants.GetLocation(X, 0);
			m_ScanAgainButton.Click += new EventHandler(m_ScanAgainButton_Click);
			m_ScanAgainButton.Enabled = true;
			m_ScanAnswerPanel.Controls.Add(m_ScanAgainButton);

			// The upload button sits three layout steps to the right of the refresh button.
			X += 3;

			m_UploadIPConfigButton = new BCButton();
			m_UploadIPConfigButton.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.LBL_UPLOADIPCONFIG_CAPTION);
			m_UploadIPConfigButton.Location = BCConstants.GetLocation(X, 0);
			m_UploadIPConfigButton.Click += new EventHandler(m_UploadIPConfigButton_Click);
			m_UploadIPConfigButton.Enabled = true;
			m_ScanAnswerPanel.Controls.Add(m_UploadIPConfigButton);

		}

		/// <summary>
		/// Handles every row except the last, one after another. Unparsable addresses turn the
		/// three cells red with a syntax-error status. Values the sensor proxy rejects turn red
		/// with a plausibility-error status. Otherwise the row is uploaded if it changed and its
		/// cells turn black again; each upload waits for its own answer before the next row is
		/// handled.
		/// </summary>
		private void m_UploadIPConfigButton_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < m_ScanGridView.Rows.Count - 1; i++)
			{
				System.Net.IPAddress IPAddress = (System.Net.IPAddress)ConvertStringToIPAddress((string)m_ScanGridView.Rows[i].Cells[m_IPAddressColumn.Index].Value);
				System.Net.IPAddress Subnetmask = (System.Net.IPAddress)ConvertStringToIPAddress((string)m_ScanGridView.Rows[i].Cells[m_SubnetmaskColumn.Index].Value);
				System.Net.IPAddress Gateway = (System.Net.IPAddress)ConvertStringToIPAddress((string)m_ScanGridView.Rows[i].Cells[m_StandardgatewayColumn.Index].Value);

				if (IPAddress == null || Subnetmask == null || Gateway == null)
				{
					m_ScanGridView.Rows[i].Cells[m_IPAddressColumn.Index].Style.ForeColor = System.Drawing.Color.Red;
					m_ScanGridView.Rows[i].Cells[m_SubnetmaskColumn.Index].Style.ForeColor = System.Drawing.Color.Red;
					m_ScanGridView.Rows[i].Cells[m_StandardgatewayColumn.Index].Style.ForeColor = System.Drawing.Color.Red;
					m_ScanGridView.Rows[i].Cells[m_UploadStatusColumn.Index].Value = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS_SYNTAX_ERROR);
					continue;
				}

				bool IPConfigIsPlausible = m_SensorProxy.CheckIPConfigForPlausibility(IPAddress, Subnetmask, Gateway, false);
				if (IPConfigIsPlausible)
				{
					UploadIPConfigBroadcast(i);
					m_ScanGridView.Rows[i].Cells[m_IPAddressColumn.Index].Style.ForeColor = System.Drawing.Color.Black;
					m_ScanGridView.Rows[i].Cells[m_SubnetmaskColumn.Index].Style.ForeColor = System.Drawing.Color.Black;
					m_ScanGridView.Rows[i].Cells[m_StandardgatewayColumn.Index].Style.ForeColor = System.Drawing.Color.Black;
				}
				else
				{
					m_ScanGridView.Rows[i].Cells[m_IPAddressColumn.Index].Style.ForeColor = System.Drawing.Color.Red;
					m_ScanGridView.Rows[i].Cells[m_SubnetmaskColumn.Index].Style.ForeColor = System.Drawing.Color.Red;
					m_ScanGridView.Rows[i].Cells[m_StandardgatewayColumn.Index].Style.ForeColor = System.Drawing.Color.Red;
					m_ScanGridView.Rows[i].Cells[m_UploadStatusColumn.Index].Value = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS_PLAUSI_ERROR);
				}
			}
		}

		/// <summary>
		/// Splits on '.', reads the first four parts as bytes and builds an IPv4 address. Any
		/// failure, such as null text, fewer than four parts, a non-number or a value over 255,
		/// returns null instead of throwing. Parts after the fourth are ignored, so 192.168.0.10.7
		/// gives 192.168.0.10.
		/// </summary>
		public object ConvertStringToIPAddress(string IPAddressString)
		{
			try
			{
				System.Net.IPAddress IPAddress;
				string[] sep = new string[] { ".", ".", "." };
				string[] Partial = IPAddressString.Split(sep,StringSplitOptions.None);

				byte[] IPAddressByteArray = new byte[4];
				for (int i = 0; i < 4; i++)
				{
					IPAddressByteArray[i] = Convert.ToByte(Partial[i]); ;
				}

				IPAddress = new System.Net.IPAddress(IPAddressByteArray);
				return IPAddress;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Same parsing without the catch, so bad text throws; the upload path reaches it only for
		/// rows whose values ConvertStringToIPAddress has already parsed.
		/// </summary>
		public byte[] ConvertStringToIPAddressByteArray(string IPAddressString)
		{
			string[] sep = new string[] { ".", ".", "." };
			string[] Partial = IPAddressString.Split(sep,StringSplitOptions.None);

			byte[] IPAddressByteArray = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				IPAddressByteArray[i] = Convert.ToByte(Partial[i]);
			}
			return IPAddressByteArray;
		}


		/// <summary>
		/// Takes the snapshot that IPConfigChanged compares against. The arrays are sized to the
		/// row count less the last row, so they must be rebuilt after every scan or their indexes
		/// would not match the grid rows.
		/// </summary>
		private void CurrentIPConfig()
		{
			m_CentralUnitIPAddressStringArray = new string[m_ScanGridView.Rows.Count - 1];
			m_CentralUnitSubnetmaskStringArray = new string[m_ScanGridView.Rows.Count - 1];
			m_CentralUnitGatewayStringArray = new string[m_ScanGridView.Rows.Count - 1];
			for (int i = 0; i < m_ScanGridView.Rows.Count - 1; i++)
			{
				m_CentralUnitIPAddressStringArray[i] = (string)m_ScanGridView.Rows[i].Cells[m_IPAddressColumn.Index].Value;
				m_CentralUnitSubnetmaskStringArray[i] = (string)m_ScanGridView.Rows[i].Cells[m_SubnetmaskColumn.Index].Value;
				m_CentralUnitGatewayStringArray[i] = (string)m_ScanGridView.Rows[i].Cells[m_StandardgatewayColumn.Index].Value;
			}
		}

		private void UploadIPConfigBroadcast(int RowIndex)
		{
			if (IPConfigChanged(RowIndex))
			{

				byte[] SensorAnswer = new byte[28];
				UDP_DATAKEY.CopyTo(SensorAnswer, 0);

				SensorAnswer[0 + 8] = 0x00;
				SensorAnswer[1 + 8] = (byte)T_UDPCommands.UploadIPConfig;
				SensorAnswer[2 + 8] = 0x00;

				// 2 Bytes reserved

				// SerialNumber
				MCModbusMessage.SetBigEndienData(SensorAnswer, 0x0c, (int)m_ScanGridView.Rows[RowIndex].Cells[0 + 1].Value, 4);
				// IPAdress
				ConvertStringToIPAddressByteArray((string)m_ScanGridView.Rows[RowIndex].Cells[m_IPAddressColumn.Index].Value).CopyTo(SensorAnswer, 0x10);
				// Subnetmask
				ConvertStringToIPAddressByteArray((string)m_ScanGridView.Rows[RowIndex].Cells[m_SubnetmaskColumn.Index].Value).CopyTo(SensorAnswer, 0x14);
				// Standardgateway
				ConvertStringToIPAddressByteArray((string)m_ScanGridView.Rows[RowIndex].Cells[m_StandardgatewayColumn.Index].Value).CopyTo(SensorAnswer, 0x18);

				// Sent to the broadcast endpoint, not to the IP address shown in the row.
				m_ReceiveClient.Send(SensorAnswer, SensorAnswer.Length, m_udpCommandBroadcast);
				using (new BasicControls.BCBusyBee())
				{
					bool QuitReceiving_Loop = false;
					// Waits up to 2 s for each datagram and drops any datagram that is not an
					// upload answer, then waits again; the loop ends only on a matching answer or
					// after 2 s of silence.
					while (!QuitReceiving_Loop)
					{
						TimeSpan Time_OUT = TimeSpan.FromSeconds(2.0);
						IAsyncResult Result = m_PendingReceive ?? m_ReceiveClient.BeginReceive(null, null);
						m_PendingReceive = null;
						Result.AsyncWaitHandle.WaitOne(Time_OUT);
						if (Result.IsCompleted)
						{
							Byte[] Response = m_ReceiveClient.EndReceive(Result, ref m_udpCommandBoardcastAnswer);
							//	Module Answer
							if ((Response.Length > 0x0a) && (Response[0 + 8] == 0x01) && (Response[1 + 8] == 0x02))
							{
								QuitReceiving_Loop = true;
								// OK: remember the uploaded values

								if (Response[0x0a] == 0x00)
								{
									m_CentralUnitIPAddressStringArray[RowIndex] = (string)m_ScanGridView.Rows[RowIndex].Cells[m_IPAddressColumn.Index].Value;
									m_CentralUnitSubnetmaskStringArray[RowIndex] = (string)m_ScanGridView.Rows[RowIndex].Cells[m_SubnetmaskColumn.Index].Value;
									m_CentralUnitGatewayStringArray[RowIndex] = (string)m_ScanGridView.Rows[RowIndex].Cells[m_StandardgatewayColumn.Index].Value;

									m_ScanGridView.Rows[RowIndex].Cells[m_UploadStatusColumn.Index].Value = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS_SUCCESS);
								}
								else
								{
									m_ScanGridView.Rows[RowIndex].Cells[m_UploadStatusColumn.Index].Value = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS_ANSWER_ERROR);
								}
							}
						}
						else
						{
							// No answer within 2 s: the row shows the no-answer status and the
							// snapshot keeps the old values, so the next click sends again.
							m_PendingReceive = Result;
							m_ScanGridView.Rows[RowIndex].Cells[m_UploadStatusColumn.Index].Value = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS_NOANSWER);
							QuitReceiving_Loop = true;
						}

					}
				}
			} // end config changed
		}

		private bool IPConfigChanged(int RowIndex)
		{
			if (m_CentralUnitIPAddressStringArray[RowIndex] == (string)m_ScanGridView.Rows[RowIndex].Cells[m_IPAddressColumn.Index].Value
				&& m_CentralUnitSubnetmaskStringArray[RowIndex] == (string)m_ScanGridView.Rows[RowIndex].Cells[m_SubnetmaskColumn.Index].Value
				&& m_CentralUnitGatewayStringArray[RowIndex] == (string)m_ScanGridView.Rows[RowIndex].Cells[m_StandardgatewayColumn.Index].Value)
			{
				m_ScanGridView.Rows[RowIndex].Cells[m_UploadStatusColumn.Index].Value = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS_UNCHANGED);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Removes every row except the last, then scans again and retakes the snapshot, because
		/// the row indexes have changed.
		/// </summary>
		private void m_ScanAgainButton_Click(object sender, EventArgs e)
		{
			while (m_ScanGridView.Rows.Count > 1)
			{
				m_ScanGridView.Rows.RemoveAt(0);
			}
			ScanBroadcast();
			CurrentIPConfig();
		}

		/// <summary>
		/// Adds one row per serial number and ignores an answer whose serial number is already
		/// listed, so repeated answers within a scan appear once. The new row is cloned from row 0,
		/// so at least one row must exist. Product, serial number, MAC and status cells are
		/// read-only, while the address cells stay editable.
		/// </summary>
		private void ScanAnswerHandler(string HardwareProvider, int SerialNumber, string IPAddress, string Subnetmask, string Standardgateway, string MacAddress, bool UploadStatus)
		{
			//Skip doubled entries
			for (int i = 0; i < m_ScanGridView.Rows.Count - 1; i++)
			{
				if ((Int32)m_ScanGridView.Rows[i].Cells[m_SerialNumberColumn.Index].Value == SerialNumber)
				{
					return;
				}
			}

			//Add Data to Grid
			DataGridViewRow ageRow = (DataGridViewRow)m_ScanGridView.Rows[0].Clone();

			ageRow.Cells[m_HardwareProviderColumn.Index].Value = HardwareProvider;
			ageRow.Cells[m_HardwareProviderColumn.Index].ReadOnly = true;
			ageRow.Cells[m_SerialNumberColumn.Index].Value = SerialNumber;
			ageRow.Cells[m_SerialNumberColumn.Index].ReadOnly = true;
			ageRow.Cells[m_IPAddressColumn.Index].Value = IPAddress;
			ageRow.Cells[m_SubnetmaskColumn.Index].Value = Subnetmask;
			ageRow.Cells[m_StandardgatewayColumn.Index].Value = Standardgateway;
			ageRow.Cells[m_MacAddressColumn.Index].Value = MacAddress;
			ageRow.Cells[m_MacAddressColumn.Index].ReadOnly = true;

			// A failed parse or a nonzero status byte shows the answer-error text; otherwise the
			// status cell stays empty.
			if (UploadStatus==false)
			{
				ageRow.Cells[m_UploadStatusColumn.Index].Value = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPLOAD_STATUS_ANSWER_ERROR);
			}
			ageRow.Cells[m_UploadStatusColumn.Index].ReadOnly = true;

			m_ScanGridView.Rows.Add(ageRow);

		}



		/// <summary>
		/// Sends the 10-byte scan request (the prefix, then 0x00 and the scan code) and collects
		/// answers until 1 s passes without a datagram. Each datagram restarts the 1 s wait, so
		/// steady traffic makes the scan last longer.
		/// </summary>
		private void ScanBroadcast()
		{

			byte[] SensorAnswer = new byte[10];
			UDP_DATAKEY.CopyTo(SensorAnswer, 0);

			SensorAnswer[0 + 8] = 0x00;
			SensorAnswer[1 + 8] = (byte)T_UDPCommands.ScanForCentralUnits;

			m_ReceiveClient.Send(SensorAnswer, SensorAnswer.Length, m_udpCommandBroadcast);

			using (new BasicControls.BCBusyBee())
			{
				bool QuitReceiving_Loop = false;
				while (!QuitReceiving_Loop)
				{
					TimeSpan Time_OUT = TimeSpan.FromSeconds(1.0);
					IAsyncResult Result = m_PendingReceive ?? m_ReceiveClient.BeginReceive(null, null);
					m_PendingReceive = null;
					Result.AsyncWaitHandle.WaitOne(Time_OUT);
					if (Result.IsCompleted)
					{

						Byte[] Response = m_ReceiveClient.EndReceive(Result, ref m_udpCommandBoardcastAnswer);

						int serialnumber = 0;
						bool UploadStatus = false;

						string DispIPAdress = "";
						string DispSubnetmask = "";
						string DispStandardgateway = "";
						string DispMAC = "";
						string DispHardwareVersion = "";

						//	Proxy Answer
						if ((Response.Length > 1+8) && ((Response[0+8] == 0x01) && (Response[1+8] == 0x01))) {
						try
						{
							if (Response[0x0a] == 0x00) { UploadStatus = true; } else { UploadStatus = false; }
							// Byte 0x0B reserved
							int HardwareProvider = SSTHelpers.GetLittleEndienValue(Response, 0x0c, 4);

							// Provider codes 0, 1 and 2 get display names; any other code leaves
							// the name empty.
							if (HardwareProvider == 0) { DispHardwareVersion = "iPSensor"; }
							if (HardwareProvider == 1) { DispHardwareVersion = "ipsensor"; }
							if (HardwareProvider == 2) { DispHardwareVersion = "ENERGYSENS"; }
							// The serial number, subnet mask and gateway arrive little-endian, so
							// address bytes are printed from the highest offset down: bytes 0x14
							// to 0x17 holding 0, 255, 255, 255 show as 255.255.255.0.
							serialnumber = SSTHelpers.GetLittleEndienValue(Response, 0x10, 4);
							DispIPAdress = m_udpCommandBoardcastAnswer.Address.ToString();
							DispSubnetmask = Response[0x17].ToString() + "." + Response[0x16].ToString() + "." + Response[0x15].ToString() + "." + Response[0x14].ToString();
							DispStandardgateway = Response[0x1b].ToString() + "." + Response[0x1a].ToString() + "." + Response[0x19].ToString() + "." + Response[0x18].ToString();
							// MAC bytes come from 0x20 to 0x23 and then from 0x1C and 0x1D, each
							// in hex without zero padding, so 0x0A prints as A.
							DispMAC = Response[0x20].ToString("X") + "-" + Response[0x21].ToString("X") + "-" + Response[0x22].ToString("X") + "-" + Response[0x23].ToString("X") + "-" + Response[0x1c].ToString("X") + "-" + Response[0x1d].ToString("X");
						}
						catch
						{
							UploadStatus = false;
						}
						finally
						{
							// Runs even after an exception, so a short scan answer still adds a
							// row with the fields read so far, and with serial number 0 if that
							// field was not reached.
							ScanAnswerHandler(DispHardwareVersion, serialnumber, DispIPAdress, DispSubnetmask, DispStandardgateway, DispMAC, UploadStatus);
						}
					} //end if proxy answer

					} //end result completed
					else
					{
						// One second of silence ends the scan; the receive that is still open is
						// kept for the next wait loop.
						m_PendingReceive = Result;
						QuitReceiving_Loop = true;
					}
				}
			}  // end waiting loop
		}
		/// <summary>
		/// Closes the shared client and drops the open receive, so no later wait loop tries to
		/// finish a receive on a closed client.
		/// </summary>
		public static void CloseUdpPort()
		{
			m_ReceiveClient.Close();
			m_PendingReceive = null;
		}
	}
}
