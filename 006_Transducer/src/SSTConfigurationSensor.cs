/*
 * Shows one sensor, identified by serial number, as a small clickable panel in a configuration
 * view, and routes its menu actions to the sensor through the shared SSTSensorProxy. The
 * constructor asks the sensor for its ID and current-sensor count before InitControl builds the
 * two labels, because both labels and later messages use that ID. Pointer events from the panel
 * and both labels are raised as the Sensor* events, and a right click opens a context menu whose
 * dialogs and Modbus messages all go through the proxy. BlinkActivation recolours the panel from
 * the assignment flag, operation mode and indicator type, except while the pointer is over it. The
 * phase methods wrap single get/set phase messages addressed by m_SensorID.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BasicControls;
using ModbusCommunication;
using ErrorCollector;

namespace Transducer
{
    public class SSTConfigurationSensor : Panel, IBCBlinkable, ISSTSensorConfiguration
    {
        /// <summary>
        /// ErrorID used for all errors related to SensorID
        /// </summary>
        public const int ERROR_SENSOR_ID = 0x7FFFFFFF;

        /// <summary>
        /// Used to create every Modbus request and answer built here, and to record the
        /// constructor's no-answer error.
        /// </summary>
        IECCollector m_ErrorCollector;
        int m_SerialNumber;
        int m_SensorID;
        /// <summary>
        /// Only read by BlinkActivation to choose the colour; set from outside through
        /// SensorOpMode.
        /// </summary>
        MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode m_SensorOperationMode;
        bool m_Development;
        /// <summary>
        /// Number of current sensors reported by the device at construction, or 0 when it did not
        /// answer; ConfigurePhase_Click sizes its dialog from it.
        /// </summary>
        int m_CurrentSensorCount;

        /// <summary>
        /// True between MouseEnter and MouseLeave; BlinkActivation leaves the colour alone while it
        /// is set, so the blue hover colour is not overwritten.
        /// </summary>
        bool m_MouseOn;
        BCLabel m_SerialNumberLabel;
        BCLabel m_SensorIDLabel;
        SSTSensorProxy m_SensorProxy;
        BlinkIndicatorType m_BlinkIndicatorType;
        /// <summary>
        /// Kept in a field so Dispose can unsubscribe the exact delegate that InitControl added.
        /// </summary>
        BCUserTextManager.LanguageChangedHandler m_LanguageChangedHandler;
        BCUserTextManager m_UserTextManager;
        /// <summary>
        /// Held in a field only while the measurements dialog is open, so
        /// GetValuesDialog_FormClosing can reach the same instance.
        /// </summary>
        SSTConfigurationSensorValues m_ConfigurationControl;
        /// <summary>
        /// Decides which context menu a right click opens and whether BlinkActivation can show a
        /// mode colour instead of red.
        /// </summary>
        bool m_SensorAssigned;

        public delegate void SensorHandler(SSTConfigurationSensor Sensor);

        public event SensorHandler SensorMouseDown;
        public event SensorHandler SensorMouseUp;
        public event SensorHandler SensorMouseMove;

        public int SerialNumber
        {
            get
            {
                return m_SerialNumber;
            }
        }

        public int SensorID
        {
            get
            {
                return m_SensorID;
            }
            set
            {
                // The field and label are updated before the proxy call, so the local ID changes
                // whatever the proxy does with the request.
                m_SensorID = value;
                m_SensorIDLabel.Text =
                    string.Format("{0}: {1}",
                    SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SENSORID),
                    m_SensorID);
                // The serial number is sent with the new ID so the proxy can address the device by
                // its fixed identity rather than by the ID being changed.
                m_SensorProxy.SetSensorID(m_SerialNumber, m_SensorID);
            }
        }

        public MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode SensorOpMode
        {
            get
            {
                return m_SensorOperationMode;
            }
            set
            {
                m_SensorOperationMode = value;
            }
        }

        public int CurrentSensorCount
        {
            get
            {
                return m_CurrentSensorCount;
            }
        }

        public bool Development
        {
            get
            {
                return m_Development;
            }
        }

        public bool MouseOn
        {
            get
            {
                return m_MouseOn;
            }
        }

        public BlinkIndicatorType BlinkIndicatorType
        {
            get
            {
                return m_BlinkIndicatorType;
            }
            set
            {
                m_BlinkIndicatorType = value;
            }
        }

        public bool SensorAssigned
        {
            get
            {
                return m_SensorAssigned;
            }
            set
            {
                m_SensorAssigned = value;
            }
        }

        public SSTConfigurationSensor(
            IECCollector ErrorCollector,
            bool Development,
            int SerialNumber,
            SSTSensorProxy SensorProxy)
        {
            // Store parameters
            m_ErrorCollector = ErrorCollector;
            m_Development = Development;
            m_SerialNumber = SerialNumber;
            m_SensorProxy = SensorProxy;

            // Execute on sensor: Get the sensor ID from the sensor
            //--------------------------------------------------------------------------------
            MCModbusServiceMessageSensorGetID RequestToSAI = new 
                MCModbusServiceMessageSensorGetID(m_ErrorCollector);
            RequestToSAI.SerialNumber = SerialNumber;

            MCModbusServiceMessageSensorAnswerID AnswerFromSAI = new
                MCModbusServiceMessageSensorAnswerID(m_ErrorCollector);

            // On failure an error is recorded and the panel is still built, with fallback values,
            // so an unreachable sensor remains visible in the view.
            if (false == m_SensorProxy.ProcessTransparentDiagnosisMessage(RequestToSAI,AnswerFromSAI,false))
            {
                m_ErrorCollector.AddError(new ECTextEntry(
                    string.Format("Sensor with serial number {0} doesn't answer",SerialNumber)));
                m_CurrentSensorCount=0;
                // Fallback ID used when the sensor does not answer; later phase, flash and
                // measurement messages are addressed with it.
                m_SensorID=254;
            }
            else
            {
                m_CurrentSensorCount=AnswerFromSAI.CurrentCount;
                m_SensorID = AnswerFromSAI.SensorID;
            }

            // Initialize the sensor control
            //--------------------------------------------------------------------------------
            InitControl();
        }

        private void InitControl()
        {
            // Define layout information
            int RowCount = 0;

            // Layout the controls
            //--------------------------------------------------------------------------------
            m_SerialNumberLabel = new BCLabel();
            m_SerialNumberLabel.Text =
                string.Format("{0}: {1}",
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SERIALNUMBER),
                m_SerialNumber);
            m_SerialNumberLabel.Location = new Point(10, 20);
            m_SerialNumberLabel.Width = 150;
            this.Controls.Add(m_SerialNumberLabel);

            m_SensorIDLabel = new BCLabel();
            m_SensorIDLabel.Text =
                string.Format("{0}: {1}",
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SENSORID),
                m_SensorID);
            m_SensorIDLabel.Location = new Point(160, 20);
            this.Controls.Add(m_SensorIDLabel);
            
            RowCount++;
            // Fixed size of 270 x 54 pixels; the labels at x 10 and x 160 with the 150-pixel
            // serial label fill one row.
            Height = 54;
            Width = 270;

            // Define UI layout
            //--------------------------------------------------------------------------------
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.White;

            // Add mouse movements on all controls
            this.MouseEnter += new EventHandler(SSTConfigurationSensor_MouseEnter);
            m_SerialNumberLabel.MouseEnter += new EventHandler(SSTConfigurationSensor_MouseEnter);
            m_SensorIDLabel.MouseEnter += new EventHandler(SSTConfigurationSensor_MouseEnter);

            this.MouseLeave += new EventHandler(SSTConfigurationSensor_MouseLeave);
            m_SerialNumberLabel.MouseLeave += new EventHandler(SSTConfigurationSensor_MouseLeave);
            m_SensorIDLabel.MouseLeave += new EventHandler(SSTConfigurationSensor_MouseLeave);

            this.MouseDown += new MouseEventHandler(SSTConfigurationSensor_MouseDown);
            m_SerialNumberLabel.MouseDown += new MouseEventHandler(SSTConfigurationSensor_MouseDown);
            m_SensorIDLabel.MouseDown += new MouseEventHandler(SSTConfigurationSensor_MouseDown);

            this.MouseUp += new MouseEventHandler(SSTConfigurationSensor_MouseUp);
            m_SerialNumberLabel.MouseUp += new MouseEventHandler(SSTConfigurationSensor_MouseUp);
            m_SensorIDLabel.MouseUp += new MouseEventHandler(SSTConfigurationSensor_MouseUp);

            this.MouseMove += new MouseEventHandler(SSTConfigurationSensor_MouseMove);
            m_SerialNumberLabel.MouseMove += new MouseEventHandler(SSTConfigurationSensor_MouseMove);
            m_SensorIDLabel.MouseMove += new MouseEventHandler(SSTConfigurationSensor_MouseMove);

            m_UserTextManager = SSTUserTextManager.UserText;
            m_LanguageChangedHandler = new BCUserTextManager.LanguageChangedHandler(UserText_LanguageChanged);
            // Subscribes to the shared text manager; the manager then holds a reference to this
            // panel until Dispose removes the handler.
            m_UserTextManager.LanguageChanged += m_LanguageChangedHandler;

        }

        /// <summary>
        /// Rebuilds both label texts from the current language with the stored serial number and
        /// ID, matching the format used in InitControl and the SensorID setter.
        /// </summary>
        private void UserText_LanguageChanged(BCUserTextManager UserTextManager)
        {
            m_SerialNumberLabel.Text =
                string.Format("{0}: {1}",
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SERIALNUMBER),
                m_SerialNumber);

            m_SensorIDLabel.Text =
                string.Format("{0}: {1}",
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SENSORID),
                m_SensorID);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Both fields are set only at the end of InitControl, so this check covers a panel
            // whose construction stopped before the subscription.
            if ((m_LanguageChangedHandler != null) && (m_UserTextManager != null))
            {
                m_UserTextManager.LanguageChanged -= m_LanguageChangedHandler;
            }
        }

        #region Mouse handling
        void SSTConfigurationSensor_MouseMove(object sender, MouseEventArgs e)
        {
            if (SensorMouseMove != null)
                SensorMouseMove(this);
        }

        void SSTConfigurationSensor_MouseUp(object sender, MouseEventArgs e)
        {
            // Only the left button raises SensorMouseUp and SensorMouseDown; right clicks are
            // reserved for the context menu.
            if ((e.Button == MouseButtons.Left) && (SensorMouseUp != null))
                SensorMouseUp(this);
        }

        void SSTConfigurationSensor_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && (SensorMouseDown != null))
                SensorMouseDown(this);
            
            // An assigned sensor gets the metering point, sensor configuration, update and
            // measurement items, plus flash protection when the proxy is in development mode; an
            // unassigned one only offers the software update.
            if (e.Button == MouseButtons.Right)
            {
                if (m_SensorAssigned == true)
                {
                    ContextMenu cMenu = new ContextMenu();

                    MenuItem mRefresh = new MenuItem();
                    mRefresh.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.METERINGPOINT_CONFIGURATION);
                    mRefresh.Click += new EventHandler(ConfigurePhase_Click);

                    cMenu.MenuItems.Add(mRefresh);

                    MenuItem mProperties = new MenuItem();
                    mProperties.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SENSORCONFIGURATION);
                    mProperties.Click += new EventHandler(ConfigureSensor_Click);
                    cMenu.MenuItems.Add(mProperties);

                    MenuItem mSoftware = new MenuItem();
                    mSoftware.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPDATE);
                    mSoftware.Click += new EventHandler(UpdateSoftware_Click);
                    cMenu.MenuItems.Add(mSoftware);
                    
                    MenuItem mValues = new MenuItem();
                    mValues.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.MEASUREMENTS);
                    mValues.Click += new EventHandler(GetValues_Click);
                    cMenu.MenuItems.Add(mValues);

                    if (m_SensorProxy.Development == true)
                    {
                        MenuItem mFlashProtect = new MenuItem();
                        mFlashProtect.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.FLASHPROTECT);
                        mFlashProtect.Click += new EventHandler(FlashProtect_Click);
                        cMenu.MenuItems.Add(mFlashProtect);
                    }

                    // e.Location is relative to the control that received the click, panel or
                    // label, so the menu is shown on that sender to appear at the pointer.
                    cMenu.Show((Control)sender, e.Location);
                }
                else
                {
                    ContextMenu cMenu = new ContextMenu();

                    MenuItem mSoftware = new MenuItem();
                    mSoftware.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPDATE);
                    mSoftware.Click += new EventHandler(UpdateSoftware_Click);
                    cMenu.MenuItems.Add(mSoftware);

                    cMenu.Show((Control)sender, e.Location);
                }

            }

            }

        private void ConfigurePhase_Click(object sender, EventArgs e)
        {
            SSTConfigurationSensorPhase Phase = new SSTConfigurationSensorPhase(this);

            BCDialog Dialog = new BCDialog(Phase,
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.METERINGPOINT_CONFIGURATION),
                BCDialog.DialogButtonTypes.OK_Cancel_Reset);
            // Height grows with the number of current sensors, 30 pixels per sensor plus room for
            // five rows: 3 sensors give 30 * 8 = 240.
            Dialog.Height = (30) * (CurrentSensorCount + 5);

            // Phases are written to the sensor only when the dialog closes with OK; Cancel and
            // Reset discard the edits.
            if (Dialog.ShowDialog() == DialogResult.OK)
                Phase.SetVoltagePhases();
            Dialog.Dispose();
        }

        private void ConfigureSensor_Click(object sender, EventArgs e)
        {
            SSTConfigurationSensorDetail DetailControl = new SSTConfigurationSensorDetail(m_ErrorCollector, this, m_SensorProxy, m_SerialNumber);

            BCDialog ByDialog = new BCDialog(
                DetailControl,
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.SENSORCONFIGURATION),
                BCDialog.DialogButtonTypes.OK_Cancel_Reset);

            // The development dialog is taller (610 against 400 pixels); the dialog result is not
            // examined here.
            if (m_SensorProxy.Development)
                ByDialog.Height = 610;
            else
                ByDialog.Height = 400;

            ByDialog.Width = 500;

            ByDialog.ShowDialog();
            ByDialog.Dispose();
        }

        private void UpdateSoftware_Click(object sender, EventArgs e)
        {
            SSTSoftwareUpdate SoftwareUpdateControl = new SSTSoftwareUpdate(m_ErrorCollector, m_SensorProxy, this);

            BCDialog ByDialog = new BCDialog(
                SoftwareUpdateControl,
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.UPDATE),
                BCDialog.DialogButtonTypes.OK_Cancel_Reset);

            ByDialog.ShowDialog();
            ByDialog.Dispose();
        }

        private void GetValues_Click(object sender, EventArgs e)
        {
            m_ConfigurationControl = new SSTConfigurationSensorValues(m_ErrorCollector, this, m_SensorProxy, m_SensorID);

            BCDialog ByDialog = new BCDialog(
                m_ConfigurationControl,
                SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.MEASUREMENTS),
                BCDialog.DialogButtonTypes.OK_Cancel_Reset);

            // The closing handler lets the values control clean up when the form is closed, and
            // Cleanup is called again after ShowDialog returns.
            ByDialog.FormClosing += new FormClosingEventHandler(GetValuesDialog_FormClosing);

            ByDialog.Height = 790;

            ByDialog.ShowDialog();

            // Cleanup 
            m_ConfigurationControl.Cleanup();
            // Cleared so GetValuesDialog_FormClosing has no control to reach once this dialog is
            // gone.
            m_ConfigurationControl = null;
            ByDialog.Dispose();
        }

        private void GetValuesDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_ConfigurationControl.Cleanup();
        }

        private void FlashProtect_Click(object sender, EventArgs e)
        {
            MCModbusServiceMessageSensorSetFlashProtection FlashMsg = new
                MCModbusServiceMessageSensorSetFlashProtection(m_ErrorCollector);
            FlashMsg.SensorID = m_SensorID;

            MCModbusServiceMessageSensorSetFlashProtectionAnswer FlashRep = new
                MCModbusServiceMessageSensorSetFlashProtectionAnswer(m_ErrorCollector);

            // If the message fails, only a text box reports it; no error is added to the
            // collector.
            if (false == m_SensorProxy.ProcessTransparentDiagnosisMessage(FlashMsg, FlashRep, true))
                MessageBox.Show("Flash Protection not executed");
            else
            {
                // Only statuses 0 and 1 produce a message; any other returned value ends silently.
                switch ((int)FlashRep.FlashProtectionStatus)
                {
                    case 0:
                        MessageBox.Show("Flash Protection activated");
                        break;
                    case 1:
                        MessageBox.Show("Device already locked");
                        break;
                }
            }
        }

        void SSTConfigurationSensor_MouseLeave(object sender, EventArgs e)
        {
            m_MouseOn = false;
            BackColor = Color.White;
            // Serial number 0 with false is passed when the pointer leaves, whereas MouseEnter
            // passes this sensor's serial number with true.
            m_SensorProxy.ShowSensor(0, false);
        }

        void SSTConfigurationSensor_MouseEnter(object sender, EventArgs e)
        {
            m_MouseOn = true;
            BackColor = Color.Blue;
            m_SensorProxy.ShowSensor(m_SerialNumber, true);
        }

        #endregion

        #region IBCBlinkable Members

        public bool GetMouseTarget()
        {
            // Converts the screen pointer position to client coordinates so the test reflects the
            // pointer's actual position, not the m_MouseOn flag set by events.
            Point contPos = PointToClient(Control.MousePosition);

            if (ClientRectangle.Contains(contPos))
                return true;

            return false;
        }

        #endregion

        #region ISSTSensorConfiguration Members

        public void RefreshConfigurationStatus()
        {
            // A failed scan turns automatic refresh off in the shared preferences, so later calls
            // on any sensor skip scanning until it is enabled again.
            if (SSTSystem.TheSystem.Preferences.AutomaticRefresh)
            {
                if (m_SensorProxy.ScanConfiguration(false) == false)
                    SSTSystem.TheSystem.Preferences.AutomaticRefresh = false;
            }
        }

        public void BlinkActivation(bool BlinkState)
        {
            // Adjust background color based on sensor status
            if (!m_MouseOn)
            {
                // With blinking, BlinkState true shows the status colour and false shows white, so
                // repeated calls alternate them: an assigned sensor in synchronized mode flashes
                // green and white, in adjustment mode yellow and white, in any other mode red and
                // white; an unassigned one flashes red.
                if (m_BlinkIndicatorType == BlinkIndicatorType.NoBlinking)
                    BackColor = Color.White;
                else
                {
                    if (BlinkState == true)
                    {
                        if (true == m_SensorAssigned)
                        {
                            if (m_SensorOperationMode ==
                                MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode.SynchronizedMode)
                                BackColor = Color.Green;
                            else
                                if (m_SensorOperationMode ==
                                    MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode.SensorMode_AdjustmentMode)
                                    BackColor = Color.Yellow;
                                else
                                    BackColor = Color.Red;
                        }
                        else
                            BackColor = Color.Red;
                    }
                    else
                        BackColor = Color.White;
                }
            }
        }

        #endregion

        #region ISSTSensorConfiguration - Phase handling

        public VoltagePhase GetPhaseConfiguration(int CurrentSensorIndex)
        {
            MCModbusServiceMessageSensorGetCurrentPhase GetPhaseMsg = new
                MCModbusServiceMessageSensorGetCurrentPhase(m_ErrorCollector);
            GetPhaseMsg.CurrentSensorID = m_SensorID;
            // The message numbers current sensors from 1 while callers pass a 0-based index: index
            // 0 is sent as 1.
            GetPhaseMsg.CurrentIdx = CurrentSensorIndex + 1;

            MCModbusServiceMessageSensorAnswerCurrentPhase
                GetPhaseRep = new MCModbusServiceMessageSensorAnswerCurrentPhase(m_ErrorCollector);

            // The answer value is cast directly to VoltagePhase; a failed exchange yields
            // VoltagePhase.Undefined.
            if (m_SensorProxy.ProcessTransparentDiagnosisMessage(GetPhaseMsg, GetPhaseRep, true))
                return (VoltagePhase)GetPhaseRep.CurrentPhase;

            return VoltagePhase.Undefined;
        }

        public void SetPhaseConfiguration(int CurrentSensorIndex, VoltagePhase NewPhase)
        {
            MCModbusServiceMessageSensorSetCurrentPhase SetPhaseMsg = new
                MCModbusServiceMessageSensorSetCurrentPhase(m_ErrorCollector);
            SetPhaseMsg.CurrentSensorID = m_SensorID;
            SetPhaseMsg.CurrentIdx = CurrentSensorIndex + 1;
            SetPhaseMsg.CurrentPhase = (int)NewPhase;

            MCModbusServiceMessageSensorAnswerCurrentPhase SetPhaseRep = new
                MCModbusServiceMessageSensorAnswerCurrentPhase(m_ErrorCollector);

            // The answer and the return value are not checked, so a failed write goes unreported
            // to the caller.
            m_SensorProxy.ProcessTransparentDiagnosisMessage(SetPhaseMsg, SetPhaseRep, false);
        }

        public VoltagePhase DetectVoltagePhase(int CurrentSensorIndex, VoltagePhase DefaultPhase)
        {
            // Derives a phase from the index modulo 4, with no sensor traffic: index 1 gives
            // (VoltagePhase)1, index 5 also gives 1, and index 4 gives 0, which is replaced by
            // DefaultPhase.
            VoltagePhase DefPhase = (VoltagePhase)(CurrentSensorIndex % 4);

            if ((int)DefPhase == 0)
                return DefaultPhase;

            return DefPhase;
        }

        #endregion
    }
}
