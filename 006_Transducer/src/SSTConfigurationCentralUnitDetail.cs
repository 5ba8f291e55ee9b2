/*
 * Builds a scrolling WinForms panel for configuring and inspecting a central unit through an
 * SSTSensorProxy, with one row per setting. Init creates every editor and button in row order. It
 * wires Read buttons to handlers that copy proxy values into editors and Write buttons to handlers
 * that send editor values back, each inside a BCBusyBee using block. Identification rows are bound
 * to getter delegates on the proxy. Board info and operation mode are queried here with
 * request/answer message pairs passed to ProcessTransparentDiagnosisMessage, and board info is
 * changed by reading the record and writing it back.
 */
using System;
using System.Windows.Forms;
using System.Net;

using ModbusCommunication;
using ErrorCollector;

using BasicControls;



namespace Transducer
{
   internal partial class SSTConfigurationCentralUnitDetail : BCBasicUserControl
   {       

      #region Construction...Destruction

      /// <summary>
      /// Takes the error collector that every diagnosis message built in this class is given, and
      /// the proxy through which all device reads and writes go.
      /// </summary>
      public SSTConfigurationCentralUnitDetail(IECCollector ErrorCollector, SSTSensorProxy SensorProxy)
      {
         //First initialize member variables...
         m_ErrorCollector = ErrorCollector;
         // Both members must be set before Init runs, because Init reads
         // m_SensorProxy.Development and binds editor delegates to methods of m_SensorProxy.
         m_SensorProxy    = SensorProxy;

         // Init runs once here; a second call would add a second copy of every control and attach
         // every handler again.
         Init();
      } // SSTConfigurationCentralUnitDetail


      /// <summary>
      /// Lays out rows top to bottom. Zeile is the row index and the first argument to
      /// BCConstants.GetLocation is the column: editors sit at column 0, Read buttons at 10 and
      /// Write buttons at 13, so the controls line up from row to row.
      /// </summary>
      private void Init()
      {
         //...now create the controls and add them to this control
         int Zeile = 0;

         // Row 0 starts from the Modbus ID in the preferences. After that, reads go through
         // m_ModbusIDEditor_GetIntegerValue and edits through m_ModbusIDEditor_SetIntegerValue.
         // Both use m_SerialNumberEditor, which is created only near the end of Init, so they
         // depend on Init having finished.
         m_ModbusIDEditor                = new SSTIntegerEditor(TextIDs.ModbusID, SSTSystem.TheSystem.Preferences.ModbusID);
         m_ModbusIDEditor.Location       = BCConstants.GetLocation(0, Zeile);
         m_ModbusIDEditor.GetIntegerValue+= new SSTIntegerEditor.GetIntegerValueHandler(m_ModbusIDEditor_GetIntegerValue);
         m_ModbusIDEditor.SetIntegerValue+= new SSTIntegerEditor.SetIntegerValueHandler(m_ModbusIDEditor_SetIntegerValue);
         Controls.Add(m_ModbusIDEditor);
         Zeile++;

         // The reset button has no Read/Write pair; its click handler needs two clicks within the
         // system double-click time before it resets the unit.
         m_ResetCentralUnitButton        = new BCButton();
         m_ResetCentralUnitButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.SSTResetCentralUnitDoubleClick);
         m_ResetCentralUnitButton.Location = BCConstants.GetLocation(0, Zeile);
         m_ResetCentralUnitButton.Click += new EventHandler(m_ResetCentralUnitButton_Click);
         Controls.Add(m_ResetCentralUnitButton);
         Zeile++;

         m_IPAddressEditor               = new BCIPAddressEditor(SSTUserTextManager.UserText, TextIDs.IPAddress, new System.Net.IPAddress(0L));
         m_IPAddressEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_IPAddressEditor);
         m_ReadIPAdressButton            = new BCButton();
         m_ReadIPAdressButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Read);
         m_ReadIPAdressButton.Location = BCConstants.GetLocation(10, Zeile);
         // This Read button fills the IP address, subnet mask and gateway editors in one go, and
         // the Write button beside it sends all three, so the subnet and gateway rows carry no
         // buttons of their own.
         m_ReadIPAdressButton.Click     += new EventHandler(m_ReadIPConfigButton_Click);
         Controls.Add(m_ReadIPAdressButton);      
         m_WriteIPAdressButton             = new BCButton();
         m_WriteIPAdressButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Write);
         m_WriteIPAdressButton.Location    = BCConstants.GetLocation(13, Zeile);
         m_WriteIPAdressButton.Click    += new EventHandler(m_WriteIPConfigButton_Click);
         Controls.Add(m_WriteIPAdressButton);      
         Zeile++;

         m_SubnetMaskEditor               = new BCIPAddressEditor(SSTUserTextManager.UserText, TextIDs.SubnetMask, new System.Net.IPAddress(0L));
         m_SubnetMaskEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_SubnetMaskEditor);
         Zeile++;

         m_GatewayEditor               = new BCIPAddressEditor(SSTUserTextManager.UserText, TextIDs.DefaultGateway, new System.Net.IPAddress(0L));
         m_GatewayEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_GatewayEditor);
         Zeile++;

         // The response delay starts at 0 and only shows a device value after its Read button has
         // been pressed.
         m_SerialResponseDelayEditor               = new BCIntegerEditor(SSTUserTextManager.UserText, TextIDs.SerialResponseDelay, 0);
         m_SerialResponseDelayEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_SerialResponseDelayEditor);
         m_ReadSerialResponseDelayButton               = new BCButton();
         m_ReadSerialResponseDelayButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Read);
         m_ReadSerialResponseDelayButton.Location      = BCConstants.GetLocation(10, Zeile);
         m_ReadSerialResponseDelayButton.Click     += new EventHandler(m_ReadSerialResponseDelayButton_Click);
         Controls.Add(m_ReadSerialResponseDelayButton);
         m_WriteSerialResponseDelayButton               = new BCButton();
         m_WriteSerialResponseDelayButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Write);
         m_WriteSerialResponseDelayButton.Location      = BCConstants.GetLocation(13, Zeile);
         m_WriteSerialResponseDelayButton.Click += new EventHandler(m_WriteSerialResponseDelayButton_Click);
         Controls.Add(m_WriteSerialResponseDelayButton);
         Zeile++;

         // The MAC address row has a Read button only, so the value is never written back from
         // this panel.
         m_MACAddressEditor               = new BCMACAdressEditor(SSTUserTextManager.UserText, TextIDs.MACAddress, "");
         m_MACAddressEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_MACAddressEditor);
         m_ReadMACAdressButton             = new BCButton();
         m_ReadMACAdressButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Read);
         m_ReadMACAdressButton.Location    = BCConstants.GetLocation(10, Zeile);
         m_ReadMACAdressButton.Click    += new EventHandler(m_ReadMACAdressButton_Click);
         Controls.Add(m_ReadMACAdressButton);      
         Zeile++;

         // The Read and Write buttons on the NTP row cover the on/off mode and both server address
         // rows below it.
         m_NTP_ServerFunctionEditor               = new BCBoolEditor(SSTUserTextManager.UserText, TextIDs.NTPServerFunction, false);
         m_NTP_ServerFunctionEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_NTP_ServerFunctionEditor);
         m_ReadNTP_Server_IPAdressButton           = new BCButton();
         m_ReadNTP_Server_IPAdressButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Read);
         m_ReadNTP_Server_IPAdressButton.Location  = BCConstants.GetLocation(10, Zeile);
         m_ReadNTP_Server_IPAdressButton.Click    += new EventHandler(m_ReadNTP_Server_IPAdressButton_Click);
         Controls.Add(m_ReadNTP_Server_IPAdressButton);
         m_WriteNTP_Server_IPAdressButton          = new BCButton();
         m_WriteNTP_Server_IPAdressButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Write);
         m_WriteNTP_Server_IPAdressButton.Location = BCConstants.GetLocation(13, Zeile);
         m_WriteNTP_Server_IPAdressButton.Click   += new EventHandler(m_WriteNTP_Server_IPAdressButton_Click);
         Controls.Add(m_WriteNTP_Server_IPAdressButton);  
         Zeile++;

         m_NTP_ServerIPAddressEditor_1               = new BCIPAddressEditor(SSTUserTextManager.UserText, TextIDs.NTPServer1IPAddress, new System.Net.IPAddress(0L));
         m_NTP_ServerIPAddressEditor_1.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_NTP_ServerIPAddressEditor_1);
         Zeile++;

         m_NTP_ServerIPAddressEditor_2               = new BCIPAddressEditor(SSTUserTextManager.UserText, TextIDs.NTPServer2IPAddress, new System.Net.IPAddress(0L));
         m_NTP_ServerIPAddressEditor_2.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_NTP_ServerIPAddressEditor_2);
         Zeile++;

         // Before any read the editors show 115200 baud, even parity and one stop bit; the Write
         // button on this row sends baud, parity and stop bits together.
         m_SerialBaudEditor                          = new BCEnumEditor(SSTUserTextManager.UserText, TextIDs.SerialBaudrate, typeof(T_Baudrate),T_Baudrate.Baudrate_115200);
         m_SerialBaudEditor.Location                 = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_SerialBaudEditor);
         m_ReadSerialConfigButton                    = new BCButton();
         m_ReadSerialConfigButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Read);
         m_ReadSerialConfigButton.Location           = BCConstants.GetLocation(10, Zeile);
         m_ReadSerialConfigButton.Click             += new EventHandler(m_ReadSerialConfigButton_Click);
         Controls.Add(m_ReadSerialConfigButton);  
         m_WriteSerialConfigButton                   = new BCButton();
         m_WriteSerialConfigButton.SetUserTextID(SSTUserTextManager.UserText, TextIDs.Write);
         m_WriteSerialConfigButton.Location          = BCConstants.GetLocation(13, Zeile);
         m_WriteSerialConfigButton.Click            += new EventHandler(m_WriteSerialConfigButton_Click);
         Controls.Add(m_WriteSerialConfigButton);  
         Zeile++;

         m_SerialParityEditor               = new BCEnumEditor(SSTUserTextManager.UserText, TextIDs.SerialParity, typeof(T_Parity), T_Parity.Parity_even);
         m_SerialParityEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_SerialParityEditor);
         Zeile++;
         
         m_SerialStopbitsEditor               = new BCEnumEditor(SSTUserTextManager.UserText, TextIDs.SerialStopbits, typeof(T_Stopbits),T_Stopbits.Stopbits_one);
         m_SerialStopbitsEditor.Location      = BCConstants.GetLocation(0, Zeile);
         Controls.Add(m_SerialStopbitsEditor);
         Zeile++;

         // The identification editors from here on are bound straight to getters of m_SensorProxy.
         // The Development flag is passed through as it stands.
         m_ArticleNumberEditor            = new SSTStringEditor(TextIDs.SSTArticleNumber, "",     true, m_SensorProxy.Development);
         m_ArticleNumberEditor.Location   = BCConstants.GetLocation(0, Zeile);
         m_ArticleNumberEditor.GetStringValue += new SSTStringEditor.GetStringValueHandler(m_SensorProxy.GetCentralUnitArticleNumber);
         this.Controls.Add(m_ArticleNumberEditor);
         Zeile++;

         m_FirmwareVersionEditor           = new SSTStringEditor(TextIDs.SSTFirmwareVersion,  "",     true, false);
         m_FirmwareVersionEditor.Location  = BCConstants.GetLocation(0, Zeile);
         m_FirmwareVersionEditor.GetStringValue += new SSTStringEditor.GetStringValueHandler(m_SensorProxy.GetCentralUnitFirmwareVersion);
         this.Controls.Add(m_FirmwareVersionEditor);
         Zeile++;

         m_SoftwareVersionEditor          = new SSTStringEditor(TextIDs.SSTSoftwareVersion,  "",     true, false);
         m_SoftwareVersionEditor.Location = BCConstants.GetLocation(0, Zeile);
         m_SoftwareVersionEditor.GetStringValue += new SSTStringEditor.GetStringValueHandler(m_SensorProxy.GetCentralUnitSoftwareVersion);
         this.Controls.Add(m_SoftwareVersionEditor);
         Zeile++;
         
         m_ConfigurationVersionEditor           = new SSTIntegerEditor(TextIDs.SSTConfigurationVersion, 1, true, m_SensorProxy.Development);
         m_ConfigurationVersionEditor.Location  = BCConstants.GetLocation(0, Zeile);
         m_ConfigurationVersionEditor.GetIntegerValue += new SSTIntegerEditor.GetIntegerValueHandler(m_SensorProxy.GetCentralUnitConfigVersion);
         this.Controls.Add(m_ConfigurationVersionEditor);
         Zeile++;

         m_BoardTypeEditor                    = new SSTIntegerEditor(TextIDs.SSTBoardType, 1, true, m_SensorProxy.Development);
         m_BoardTypeEditor.Location           = BCConstants.GetLocation(0, Zeile);
         m_BoardTypeEditor.GetIntegerValue   += new SSTIntegerEditor.GetIntegerValueHandler(m_SensorProxy.GetCentralUnitBoardType);
         this.Controls.Add(m_BoardTypeEditor);
         Zeile++;

         m_BoardVersionEditor                 = new SSTIntegerEditor(TextIDs.SSTBoardVersion, 1, true, m_SensorProxy.Development);
         m_BoardVersionEditor.Location        = BCConstants.GetLocation(0, Zeile);
         m_BoardVersionEditor.GetIntegerValue+= new SSTIntegerEditor.GetIntegerValueHandler(m_SensorProxy.GetCentralUnitBoardVersion);
         this.Controls.Add(m_BoardVersionEditor);
         Zeile++;

         m_OperationModeEditor                 = new SSTIntegerEditor(TextIDs.OperationMode, 0, true, m_SensorProxy.Development);
         m_OperationModeEditor.Location        = BCConstants.GetLocation(0, Zeile);
         // Operation mode is read through a local handler that sends its own diagnosis message
         // rather than through a proxy getter; a failed read shows -1.
         m_OperationModeEditor.GetIntegerValue+= new SSTIntegerEditor.GetIntegerValueHandler(m_OperationModeEditor_GetIntegerValue);
         this.Controls.Add(m_OperationModeEditor);
         Zeile++;

         m_SerialNumberEditor                 = new SSTIntegerEditor(TextIDs.SSTSerialNumber, 0, true, m_SensorProxy.Development);
         m_SerialNumberEditor.Location        = BCConstants.GetLocation(0, Zeile);
         // The number shown here is what the Modbus ID getter and setter pass to the proxy, so
         // their result depends on what this editor currently holds.
         m_SerialNumberEditor.GetIntegerValue +=new SSTIntegerEditor.GetIntegerValueHandler(m_SensorProxy.GetCentralUnitSerialNumber);
         this.Controls.Add(m_SerialNumberEditor);
         Zeile++;

         m_DateCodeEditor              = new SSTDateCodeEditor(TextIDs.SSTDateCode, true, m_SensorProxy.Development);
         m_DateCodeEditor.Location     = BCConstants.GetLocation(0, Zeile);
         m_DateCodeEditor.GetDateCode  += new SSTDateCodeEditor.GetDateCodeHandler(m_SensorProxy.GetCentralUnitDateCode);
         this.Controls.Add(m_DateCodeEditor);
         Zeile++;       

         // The panel stacks 22 rows, so AutoScroll lets it scroll when they extend past its
         // visible height.
         this.AutoScroll = true;
      } // Init

      /// <summary>
      /// Read-modify-write of the board info: the current record is fetched first so that only the
      /// board type changes. E.g. if the device answers configuration version 3, board type 1 and
      /// board version 2, and Value is 5, the set message carries 3, 5, 2. If the read fails
      /// nothing is sent; the write's result is not checked, and Answer is reused as its reply
      /// object.
      /// </summary>
      void m_BoardTypeEditor_SetIntegerValue(int Value)
      {
         MCModbusServiceMessageMeterGetBoardInfo         Request = new MCModbusServiceMessageMeterGetBoardInfo(m_ErrorCollector);
         MCModbusServiceMessageMeterAnswerBoardInfo      Answer  = new MCModbusServiceMessageMeterAnswerBoardInfo(m_ErrorCollector);

         //Read Configuration-Version and Board-Version
         if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false)) 
         {  
            //Write with new board-type, but old Configuration-Version and Board-Version
            MCModbusServiceMessageMeterSetBoardInfo     MRequest = new MCModbusServiceMessageMeterSetBoardInfo(Answer.ConfigurationVersion, Value, Answer.BoardVersion, m_ErrorCollector);
            m_SensorProxy.ProcessTransparentDiagnosisMessage(MRequest, Answer, false);
         } // if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false))
      } // m_BoardTypeEditor_SetIntegerValue


      /// <summary>
      /// Returns the board type from a fresh board-info read on every call, or -1 when the message
      /// fails.
      /// </summary>
      int m_BoardTypeEditor_GetIntegerValue()
      {
         MCModbusServiceMessageMeterGetBoardInfo         Request = new MCModbusServiceMessageMeterGetBoardInfo(m_ErrorCollector);
         MCModbusServiceMessageMeterAnswerBoardInfo      Answer  = new MCModbusServiceMessageMeterAnswerBoardInfo(m_ErrorCollector);

         //Read Board-Type
         if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false)) 
         {  
            return Answer.BoardType;
         } // if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false))

         return -1;
      } // m_BoardTypeEditor_GetIntegerValue

      
      /// <summary>
      /// Same read-modify-write as the board type setter, but it keeps the configuration version
      /// and board type and replaces the board version; e.g. 3, 1, 2 with Value 4 is written back
      /// as 3, 1, 4.
      /// </summary>
      void m_BoardVersionEditor_SetIntegerValue(int Value)
      {
         MCModbusServiceMessageMeterGetBoardInfo         Request = new MCModbusServiceMessageMeterGetBoardInfo(m_ErrorCollector);
         MCModbusServiceMessageMeterAnswerBoardInfo      Answer  = new MCModbusServiceMessageMeterAnswerBoardInfo(m_ErrorCollector);

         //Read Configuration-Version and Board-Type
         if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false)) 
         {  
            //Write with new board-version, but old Configuration-Version and Board-Type
            MCModbusServiceMessageMeterSetBoardInfo     MRequest = new MCModbusServiceMessageMeterSetBoardInfo(Answer.ConfigurationVersion, Answer.BoardType, Value, m_ErrorCollector);
            m_SensorProxy.ProcessTransparentDiagnosisMessage(MRequest, Answer, false);
         } // if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false))
      } // m_BoardVersionEditor_SetIntegerValue

  
      /// <summary>
      /// Returns the board version from its own board-info read, or -1 on failure; the board type
      /// getter does a separate read, so the two values come from two round trips.
      /// </summary>
      int m_BoardVersionEditor_GetIntegerValue()
      {
         MCModbusServiceMessageMeterGetBoardInfo         Request = new MCModbusServiceMessageMeterGetBoardInfo(m_ErrorCollector);
         MCModbusServiceMessageMeterAnswerBoardInfo      Answer  = new MCModbusServiceMessageMeterAnswerBoardInfo(m_ErrorCollector);

         //Read Board-Version
         if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false)) 
         {  
            return Answer.BoardVersion;
         } // if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false))

         return -1;
      } // m_BoardVersionEditor_GetIntegerValue

      
      /// <summary>
      /// The answer's operation mode is cast to int for the integer editor, and -1 marks a failed
      /// read.
      /// </summary>
      int m_OperationModeEditor_GetIntegerValue()
      {
         MCModbusServiceMessageMeterGetOperationMode     Request = new MCModbusServiceMessageMeterGetOperationMode(m_ErrorCollector);
         MCModbusServiceMessageMeterAnswerOperationMode  Answer  = new MCModbusServiceMessageMeterAnswerOperationMode(m_ErrorCollector);

         //Read Operation-Mode
         if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false)) 
         {  
            return (int)Answer.OperationMode;
         } // if (m_SensorProxy.ProcessTransparentDiagnosisMessage(Request, Answer, false))

         return -1;
      } // m_OperationModeEditor_GetIntegerValue

      
      /// <summary>
      /// Sends the new Modbus ID together with the serial number currently shown in
      /// m_SerialNumberEditor, not one freshly read from the device.
      /// </summary>
      void m_ModbusIDEditor_SetIntegerValue(int Value)
      {
         m_SensorProxy.SetModbusIDNumber(Value, m_SerialNumberEditor.Value);
      } // m_ModbusIDEditor_SetIntegerValue

      
      /// <summary>
      /// Asks the proxy for the Modbus ID using the serial number currently in
      /// m_SerialNumberEditor.
      /// </summary>
      int m_ModbusIDEditor_GetIntegerValue()
      {   
         return m_SensorProxy.GetModbusIDNumber(m_SerialNumberEditor.Value);  
      } // m_ModbusIDEditor_GetIntegerValue

      #endregion Construction...Destruction

      #region Event handler 
     
      /// <summary>
      /// The three reads run one after another inside a single busy scope, and each editor is set
      /// as soon as its own value returns.
      /// </summary>
      private void m_ReadIPConfigButton_Click(Object sender, System.EventArgs e)
      {
         using(new BCBusyBee())
         {
            m_IPAddressEditor.Value = m_SensorProxy.GetCentralUnitIPAddress();
            m_SubnetMaskEditor.Value = m_SensorProxy.GetCentralUnitSubnetMask();
            m_GatewayEditor.Value    = m_SensorProxy.GetCentralUnitGateway();
         } // using
      } // m_ReadIPConfigButton_Click



      private void m_WriteIPConfigButton_Click(Object sender, System.EventArgs e)
      {
         using(new BCBusyBee())
         {
            // All three editor values go through the plausibility check first. Only if it passes
            // are they sent together in one SetCentralUnitIPConfig call; otherwise nothing is
            // written.
            if(m_SensorProxy.CheckIPConfigForPlausibility(m_IPAddressEditor.Value, m_SubnetMaskEditor.Value, m_GatewayEditor.Value, true))
            {
               m_SensorProxy.SetCentralUnitIPConfig(m_IPAddressEditor.Value, m_SubnetMaskEditor.Value, m_GatewayEditor.Value);
            } // if
         } // using
      } // m_WriteIPConfigButton_Click
 
      private void m_ReadSerialResponseDelayButton_Click(Object sender, System.EventArgs e)
      {
         using(new BCBusyBee())
         {
            // Overwrites whatever the delay editor held with the value the proxy returns.
            m_SerialResponseDelayEditor.Value = m_SensorProxy.GetSerialResponseDelay();
         } // using
      } // m_ReadSerialResponseDelayButton_Click


      private void m_WriteSerialResponseDelayButton_Click(Object sender, System.EventArgs e)
      {
         using(new BCBusyBee())
         {            
            // Sends the editor's delay as it stands; this handler does no range check of its own.
            m_SensorProxy.SetSerialResponseDelay(m_SerialResponseDelayEditor.Value);
         } // using
      } // m_WriteSerialResponseDelayButton_Click
      
      private void m_WriteSerialConfigButton_Click(Object sender, System.EventArgs e)
      {
         using(new BCBusyBee())
         {
            // The editor values are this class's T_Baudrate, T_Parity and T_Stopbits, and the
            // casts convert by number. A setting keeps its meaning only if both enums give it the
            // same value; here that is Undefined 0, then 1, 2, ... in declaration order.
            MCModbusServiceMessageMeterIdentification.T_Baudrate Baud       = (MCModbusServiceMessageMeterIdentification.T_Baudrate)m_SerialBaudEditor.Value;
            MCModbusServiceMessageMeterIdentification.T_Parity   ParityType = (MCModbusServiceMessageMeterIdentification.T_Parity)m_SerialParityEditor.Value;
            MCModbusServiceMessageMeterIdentification.T_Stopbits Stopbits   = (MCModbusServiceMessageMeterIdentification.T_Stopbits)m_SerialStopbitsEditor.Value;
            m_SensorProxy.SetSerialConfig(Baud, ParityType, Stopbits);
         } // using
      } // m_WriteSerialConfigButton_Click

      /// <summary>
      /// E.g. with a double-click time of 500 ms, the first click finds m_ResetCentralUnitClicked
      /// at DateTime.MinValue, so the gap is far above 500 and the click only stores the time. A
      /// second click 300 ms later resets the unit, while one 700 ms later only arms it again.
      /// </summary>
      private void m_ResetCentralUnitButton_Click(Object sender, System.EventArgs e)
      {
         // As the button text says, the reset needs a double click: a single click only arms it.
         if ((DateTime.Now - m_ResetCentralUnitClicked).TotalMilliseconds > SystemInformation.DoubleClickTime)
         {
            m_ResetCentralUnitClicked = DateTime.Now;
            return;
         }
         // Clearing the stamp makes a third quick click arm again instead of sending a second
         // reset.
         m_ResetCentralUnitClicked = DateTime.MinValue;
         using(new BCBusyBee())
         {            
            m_SensorProxy.ResetCentralUnit();
         } 
      }


      private void m_ReadMACAdressButton_Click(Object sender, System.EventArgs e)
      {
         using(new BCBusyBee())
         {
            // Overwrites the MAC editor with the address the proxy reports.
            m_MACAddressEditor.Value = m_SensorProxy.GetCentralUnitMacAddress();
         } // using
      } // m_ReadMACAdressButton_Click

      private void m_ReadNTP_Server_IPAdressButton_Click(Object sender, System.EventArgs e)
      {
         using (new BCBusyBee())
         {
            // Reads in a fixed chain: mode, then server 1, then server 2, each only if the
            // previous read succeeded. After a failure the remaining editors keep whatever they
            // showed before.
            MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode OpMode = MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode.NTP_SynchronisationOff;
            if (m_SensorProxy.GetNTPServerOperationMode(out OpMode))
            {
               // Any mode other than NTP_SynchronisationOn is shown as off.
               if (OpMode == MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode.NTP_SynchronisationOn)
                  m_NTP_ServerFunctionEditor.Value = true;
               else
                  m_NTP_ServerFunctionEditor.Value = false;

               IPAddress Adress;
               // The same out variable is reused for both servers, and editor 1 is set before
               // server 2 is requested.
               if (m_SensorProxy.GetNTPServerIPAddress(1, out Adress))
               {
                  m_NTP_ServerIPAddressEditor_1.Value = Adress;
                  if (m_SensorProxy.GetNTPServerIPAddress(2, out Adress))
                  {
                     m_NTP_ServerIPAddressEditor_2.Value = Adress;
                  }
               }
            } // if(m_SensorProxy.GetNTPServerOperationMode(OpMode))
         } // using
      } // m_ReadNTP_Server_IPAdressButton_Click

      private void m_WriteNTP_Server_IPAdressButton_Click(Object sender, System.EventArgs e)
      {
         using (new BCBusyBee())
         {
            // The checkbox maps to exactly two modes: checked sends NTP_SynchronisationOn, unchecked
            // sends NTP_SynchronisationOff.
            MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode OpMode = MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode.NTP_SynchronisationOff;
            if(m_NTP_ServerFunctionEditor.Value)
               OpMode = MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode.NTP_SynchronisationOn;

            // Writes in the order mode, server 1, server 2 and stops at the first call that
            // returns false, so a failure part way through leaves the later settings unsent.
            if (m_SensorProxy.SetNTPServerOperationMode(OpMode))
            {
               if (m_SensorProxy.SetNTPServerIpAddress(1, m_NTP_ServerIPAddressEditor_1.Value))
               {
                  m_SensorProxy.SetNTPServerIpAddress(2, m_NTP_ServerIPAddressEditor_2.Value);
               }
            } // if (m_SensorProxy.SetNTPServerOperationMode(OpMode))
         } // using
      } // m_WriteNTP_Server_IPAdressButton_Click

      byte[] ToIPAdress(string IPAdressString)
      {
         // i walks the characters, j counts the digits buffered in Value, and k is the next byte
         // of IPAdressNr to fill.
         int i = 0, j = 0, k = 0;
         char [] IPAdress    = IPAdressString.ToCharArray();
         // Bytes that are never written stay 0, so an empty string returns {0, 0, 0, 0} and "10.1"
         // returns {10, 1, 0, 0}.
         byte [] IPAdressNr  = new byte[4];
         char [] Value       = new char[3];

         // Digits are gathered in Value, at most three at a time. A byte is written to
         // IPAdressNr[k] when three digits are buffered, when a dot ends a shorter group or when
         // the last character of the string is reached.
         while (i != IPAdress.Length)
         {
            //es wurden noch nicht drei Ziffern in den Puffer geschrieben -> also weiter
            if( IPAdress[i] != '.')
            {
               Value[j] = IPAdress[i];
               // A group longer than three digits is split: "1234" writes 123 when j reaches 3 and
               // then 4 as a separate byte.
               j++;

               //wenn der Verarbeitungspuffer voll ist, oder wenn es die vierte Ziffer war wird in IPAdress[k] rausgeschrieben
               if( (j == 3) || (i == IPAdress.Length-1) )
               {
                  // Only the digits buffered for this group are converted.
                  string StrIPAdress   = new string(Value, 0, j);
                  // Convert.ToInt32 throws a FormatException for a non-digit character. A fifth
                  // written byte would index past the four-element array and throw.
                  IPAdressNr[k]        = (byte) System.Convert.ToInt32(StrIPAdress);
                  
                  j = 0;
                  k++;
               } // if((j == 3) || (i == IPAdress.Length-1))
            }
            else //if( IPAdress[i] != '.')
            {
               // A dot ends a group of fewer than three digits and writes its byte.
               if (j != 0)
               {
                  IPAdressNr[k] = (byte) System.Convert.ToInt32(new string(Value, 0, j));
                  k++;
               }
               j = 0;
            } // if( IPAdress[i] != '.')

            i++;
         } // while (i != IPAdress.Length)

         return IPAdressNr;
      } //ToIPAdress

     
      #endregion  Event handler
      #region Data

      /// <summary>
      /// Passed to each diagnosis message created in this class.
      /// </summary>
      private IECCollector       m_ErrorCollector;
      /// <summary>
      /// The only path to the device; every handler and bound editor delegate here reads or writes
      /// through it.
      /// </summary>
      private SSTSensorProxy     m_SensorProxy;
      #region "Controls"

      private BCButton                 m_ReadGeneralButton;

      private BCIPAddressEditor        m_IPAddressEditor;
      private BCButton                 m_ReadIPAdressButton;
      private BCButton                 m_WriteIPAdressButton;
      private BCIPAddressEditor        m_SubnetMaskEditor;  
      private BCButton                 m_ReadSubnetMaskButton;
      private BCButton                 m_WriteSubnetMaskButton;
      private BCIPAddressEditor        m_GatewayEditor;
      private BCButton                 m_ReadGatewayButton;
      private BCButton                 m_WriteGatewayButton;
      private BCIntegerEditor          m_SerialResponseDelayEditor;
      private BCButton                 m_ReadSerialResponseDelayButton;
      private BCButton                 m_WriteSerialResponseDelayButton;
      private BCEnumEditor             m_SerialBaudEditor;      
      private BCButton                 m_ReadSerialConfigButton;      
      private BCButton                 m_WriteSerialConfigButton;      
      private BCEnumEditor             m_SerialParityEditor;      
      private BCEnumEditor             m_SerialStopbitsEditor;      
      private BCMACAdressEditor        m_MACAddressEditor;
      private BCButton                 m_ReadMACAdressButton;
      private BCButton                 m_WriteMACAdressButton;
      private BCBoolEditor             m_NTP_ServerFunctionEditor;
      private BCIPAddressEditor        m_NTP_ServerIPAddressEditor_1;
      private BCIPAddressEditor        m_NTP_ServerIPAddressEditor_2;
      private BCButton                 m_ReadNTP_Server_IPAdressButton;
      private BCButton                 m_WriteNTP_Server_IPAdressButton;    
      
      private SSTDateCodeEditor        m_DateCodeEditor;
      private SSTStringEditor          m_ArticleNumberEditor;
      private SSTStringEditor          m_SoftwareVersionEditor;
      private SSTStringEditor          m_FirmwareVersionEditor;
      private SSTIntegerEditor         m_ConfigurationVersionEditor;
      private SSTIntegerEditor         m_BoardTypeEditor;
      private SSTIntegerEditor         m_BoardVersionEditor;
      private SSTIntegerEditor         m_OperationModeEditor;
      private SSTIntegerEditor         m_HardwareProviderEditor;
      private SSTIntegerEditor         m_SerialNumberEditor;
      private SSTIntegerEditor         m_ModbusIDEditor;

      private SSTIntegerEditor         m_VoltageGain0Editor;
      private SSTIntegerEditor         m_VoltageOffset0Editor;
      private SSTIntegerEditor         m_VoltagePowerGain0Editor;
      private SSTIntegerEditor         m_VoltageGain1Editor;
      private SSTIntegerEditor         m_VoltageOffset1Editor;
      private SSTIntegerEditor         m_VoltagePowerGain1Editor;
      private SSTIntegerEditor         m_VoltageGain2Editor;
      private SSTIntegerEditor         m_VoltageOffset2Editor;
      private SSTIntegerEditor         m_VoltagePowerGain2Editor;

      private BCButton                 m_ResetCentralUnitButton;
      /// <summary>
      /// Time of the last arming click on the reset button. DateTime.MinValue means not armed, so
      /// the first click after creation or after a reset always only arms it.
      /// </summary>
      private DateTime                 m_ResetCentralUnitClicked = DateTime.MinValue;
      private BCButton                 m_FlashProtectionButton;
      #endregion "Controls"     
      /// <summary>
      /// Values offered by the baud editor: Undefined is 0 and the rates follow in order, so 115200
      /// is 1 and 9600 is 5. The TextID on each member ties it to a text id.
      /// </summary>
      public enum T_Baudrate
      {
         [TextID(TextIDs.Baudrate_Undefined )] Undefined = 0,
         [TextID(TextIDs.Baudrate_115200 )] Baudrate_115200,
         [TextID(TextIDs.Baudrate_57600)] Baudrate_57600,
         [TextID(TextIDs.Baudrate_38400 )] Baudrate_38400,
         [TextID(TextIDs.Baudrate_19200 )] Baudrate_19200,
         [TextID(TextIDs.Baudrate_9600     )] Baudrate_9600
      } // enum T_Baudrate

      /// <summary>
      /// Undefined 0, none 1, odd 2, even 3; the write handler's cast carries these numbers over.
      /// </summary>
      public enum T_Parity
      {
         [TextID(TextIDs.Parity_Undefined )] Undefined = 0,
         [TextID(TextIDs.Parity_none )] Parity_none,
         [TextID(TextIDs.Parity_odd  )] Parity_odd,
         [TextID(TextIDs.Parity_even )] Parity_even
      } // enum T_Parity

      /// <summary>
      /// Undefined 0, none 1, one 2, two 3, converted by number in the same way as the other two
      /// enums.
      /// </summary>
      public enum T_Stopbits
      {
         [TextID(TextIDs.Stopbits_Undefined )] Undefined = 0,
         [TextID(TextIDs.Stopbits_none )] Stopbits_none,
         [TextID(TextIDs.Stopbits_one  )] Stopbits_one,
         [TextID(TextIDs.Stopbits_two  )] Stopbits_two
      } // enum T_Stopbits
      #endregion Data
   } // Class SSTConfigurationCentralUnitDetail
} // namespace Transducer
