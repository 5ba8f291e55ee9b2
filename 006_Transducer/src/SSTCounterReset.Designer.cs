namespace Transducer
{
  internal class SSTCounterReset : BasicControls.BCBasicUserControl
  {
    #region private members

    private SSTSensorProxy m_SensorProxy;
    private ErrorCollector.IECCollector m_ErrorCollector;
    private BasicControls.BCSelectionEditor m_DeviceSelector;
    private BasicControls.BCButton m_ExecuteButton;

    private SSTConfigurationBase m_ConfigurationBase;

    #endregion
    #region construktors

    public SSTCounterReset(ErrorCollector.IECCollector ErrorCollector, SSTSensorProxy SensorProxy, SSTConfigurationBase ConfigurationBase)
    {
      m_ErrorCollector = ErrorCollector;
      m_SensorProxy = SensorProxy;
      m_ConfigurationBase = ConfigurationBase;
      Init();
    }

    #endregion
    #region user interface

    private void Init()
    {
      int lRow = 0;

      int lDCount = m_ConfigurationBase.Devices.Count;

      string[] lDevices = new string[lDCount + 1];
      lDevices[0] = "*** " + BasicControls.BCUserTextManager.UserTextManager.GetText(BasicControls.BCUserTextManager.ID.ALL_DEVICES) + " ***";
      for (int lI = 1; lI <= lDCount; lI++)
      {
        lDevices[lI] = m_ConfigurationBase.Devices[lI - 1].Name;
      }

      m_DeviceSelector = new BasicControls.BCSelectionEditor(BasicControls.BCUserTextManager.UserTextManager.GetText(BasicControls.BCUserTextManager.ID.CONF_COLUMN_DEVICE), lDevices, 0);
      m_DeviceSelector.Location = BasicControls.BCConstants.GetLocation(0, lRow);
      m_DeviceSelector.Width = 450;
      m_DeviceSelector.ValueControl.Width = 300;
      this.Controls.Add(m_DeviceSelector);
      lRow++;

      m_ExecuteButton = new BasicControls.BCButton();
      m_ExecuteButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.EXECUTE);
      m_ExecuteButton.Location = BasicControls.BCConstants.GetLocation(5, lRow);
      m_ExecuteButton.Click += new System.EventHandler(m_ExecuteButton_Click);
      this.Controls.Add(m_ExecuteButton);
      lRow++;
    }

    private void m_ExecuteButton_Click(object sender, System.EventArgs e)
    {
      ModbusCommunication.MCModbusServiceMessageMeterResetEnergyCounter lMessage = new ModbusCommunication.MCModbusServiceMessageMeterResetEnergyCounter(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageMeterAnswerResetEnergyCounter lAnswer = new ModbusCommunication.MCModbusServiceMessageMeterAnswerResetEnergyCounter(m_ErrorCollector);
      lMessage.DeviceID = (byte)(m_DeviceSelector.SelectedIndex - 1);
      if (m_DeviceSelector.SelectedIndex == 0)
      { lMessage.AllRegisters = (byte)1; }
      else
      { lMessage.AllRegisters = (byte)0; }
      using (new BasicControls.BCBusyBee())
      {
        m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false);
      }
    }

    #endregion

  }
}
