namespace Transducer
{
  public class SSTConfigurationSensorDetail : BasicControls.BCBasicUserControl
  {
    #region private members

    private SSTSensorProxy m_SensorProxy;

    private ISSTSensorConfiguration       m_ConfigurationSensor;

    private BasicControls.BCIntegerEditor m_SensorIDEditor;
    private BasicControls.BCButton        m_ResetSensorID;
    private SSTStringEditor               m_ArticleNumberEditor;
    private SSTStringEditor               m_SoftwareVersionEditor;
    private SSTStringEditor               m_FirmwareVersionEditor;

    private SSTIntegerEditor              m_ConfigurationVersionEditor;
    private SSTIntegerEditor              m_BoardTypeEditor;
    private SSTIntegerEditor              m_BoardVersionEditor;
    private SSTIntegerEditor              m_SerialNumberEditor;
    private SSTDateCodeEditor             m_DateCodeEditor;
    private SSTIntegerEditor              m_HardwareProviderEditor;

    private BasicControls.BCSelectionEditor m_MeteringPointEditor;

    private SSTIntegerEditor              m_Gain1Editor;
    private SSTIntegerEditor              m_Gain2Editor;
    private SSTIntegerEditor              m_OffsetEditor;
    private SSTIntegerEditor              m_PowerGain1Editor;
    private SSTIntegerEditor              m_PowerGain2Editor;
    private SSTIntegerEditor              m_PhaseAngle1Editor;
    private SSTIntegerEditor              m_PhaseAngle2Editor;
    private SSTIntegerEditor              m_PhaseAngle3Editor;
    private SSTIntegerEditor              m_PhaseAngleCurrentEditor1;
    private SSTIntegerEditor              m_PhaseAngleCurrentEditor2;
    private SSTIntegerEditor              m_PhaseAngleCurrentEditor3;
    private SSTIntegerEditor              m_CalibrationLimitEditor;

    private SSTSelectionEditor            m_CurrentPolarityEditor;
    private SSTSelectionEditor            m_CurrentPhaseEditor;

    private ErrorCollector.IECCollector   m_ErrorCollector;
    private int m_Channel = 1;

    #endregion
    #region construktors

    public SSTConfigurationSensorDetail(ErrorCollector.IECCollector ErrorCollector,
                                         ISSTSensorConfiguration ConfigurationSensor,
                                         SSTSensorProxy SensorProxy,
                                         int SerialNumber
                                         )
    {
      m_ErrorCollector = ErrorCollector;
      m_ConfigurationSensor = ConfigurationSensor;
      m_SensorProxy = SensorProxy;

      InitControl(m_ConfigurationSensor.SensorID, SerialNumber);
    }

    #endregion
    #region user interface

    private void InitControl(int SensorID, int SerialNumber)
    {
      int lRow = 0;
      int lOffset = 0;

      m_SensorIDEditor = new BasicControls.BCIntegerEditor((BasicControls.BCUserTextManager)SSTUserTextManager.UserText, 4, SensorID);
      m_SensorIDEditor.ValueControl.Enabled = false;
      m_SensorIDEditor.Location             = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      this.Controls.Add(m_SensorIDEditor);
      lRow++;

      m_ArticleNumberEditor = new SSTStringEditor(TextIDs.SSTArticleNumber, "", true, m_ConfigurationSensor.Development);
      m_ArticleNumberEditor.Location = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_ArticleNumberEditor.GetStringValue += new SSTStringEditor.GetStringValueHandler(m_ArticleNumberEditor_GetStringValue);
      this.Controls.Add(m_ArticleNumberEditor);
      lRow++;

      m_FirmwareVersionEditor               = new SSTStringEditor(TextIDs.SSTFirmwareVersion, "", true, false); // customer can not change firmware version
      m_FirmwareVersionEditor.Location      = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_FirmwareVersionEditor.GetStringValue += new SSTStringEditor.GetStringValueHandler(m_FirmwareVersion_GetStringValue);
      this.Controls.Add(m_FirmwareVersionEditor);
      lRow++;

      m_SoftwareVersionEditor = new SSTStringEditor(TextIDs.SSTSoftwareVersion, "", true, false); // customer can not change software version
      m_SoftwareVersionEditor.Location = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_SoftwareVersionEditor.GetStringValue += new SSTStringEditor.GetStringValueHandler(m_SoftwareVersion_GetStringValue);
      this.Controls.Add(m_SoftwareVersionEditor);
      lRow++;

      m_ConfigurationVersionEditor = new SSTIntegerEditor(TextIDs.SSTConfigurationVersion, 1, true, m_ConfigurationSensor.Development);
      m_ConfigurationVersionEditor.Location = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_ConfigurationVersionEditor.GetIntegerValue += new SSTIntegerEditor.GetIntegerValueHandler(m_ConfigurationVersionEditor_GetConfigVersion);
      this.Controls.Add(m_ConfigurationVersionEditor);
      lRow++;

      m_BoardTypeEditor                  = new SSTIntegerEditor(TextIDs.SSTBoardType, 1, true, m_SensorProxy.Development);
      m_BoardTypeEditor.Location         = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_BoardTypeEditor.GetIntegerValue += new SSTIntegerEditor.GetIntegerValueHandler(m_BoardTypeEditor_GetBoardType);
      this.Controls.Add(m_BoardTypeEditor);
      lRow++;

      m_BoardVersionEditor                  = new SSTIntegerEditor(TextIDs.SSTBoardVersion, 1, true, m_SensorProxy.Development);
      m_BoardVersionEditor.Location         = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_BoardVersionEditor.GetIntegerValue += new SSTIntegerEditor.GetIntegerValueHandler(m_BoardVersionEditor_GetBoardVersion);
      this.Controls.Add(m_BoardVersionEditor);
      lRow++;

      m_SerialNumberEditor = new SSTIntegerEditor(TextIDs.SSTSerialNumber, SerialNumber, false, m_ConfigurationSensor.Development);
      m_SerialNumberEditor.Location = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_SerialNumberEditor.SetIntegerValue += new SSTIntegerEditor.SetIntegerValueHandler(m_SerialNumberEditor_SetIntegerValue);
      this.Controls.Add(m_SerialNumberEditor);
      lRow++;

      m_DateCodeEditor = new SSTDateCodeEditor(TextIDs.SSTDateCode, true, m_ConfigurationSensor.Development);
      m_DateCodeEditor.Location = BasicControls.BCConstants.GetLocation(lOffset, lRow);
      m_DateCodeEditor.GetDateCode += new SSTDateCodeEditor.GetDateCodeHandler(m_DateCodeEditor_GetDateCode);
      this.Controls.Add(m_DateCodeEditor);
      lRow++;

      this.AutoScroll = true;
    }

    #region user interface events

    private string m_ArticleNumberEditor_GetStringValue()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetArticle lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetArticle(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageSensorAnswerArticle lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerArticle(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return m_SensorProxy.GetExternalArticleNumber(m_HardwareProviderEditor_GetHardwarePorvider() , lAnswer.GetArticle());
      }
      return null;
    }

    string m_SoftwareVersion_GetStringValue()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetSoftwareVersion lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetSoftwareVersion(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageSensorAnswerSoftwareVersion lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerSoftwareVersion(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return lAnswer.GetVersion();
      }
      return null;
    }

    private string m_FirmwareVersion_GetStringValue()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetFirmwareVersion lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetFirmwareVersion(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageSensorAnswerFirmwareVersion lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerFirmwareVersion(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return lAnswer.GetVersion();
      }
      return null;
    }

    public int m_ConfigurationVersionEditor_GetConfigVersion()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetConfigVersion lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetConfigVersion(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageSensorAnswerConfigVersion lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerConfigVersion(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return lAnswer.ConfigVersion;
      }
      return 0;
    }

    public int m_BoardTypeEditor_GetBoardType()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetBoardType lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetBoardType(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageSensorAnswerBoardType lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerBoardType(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return lAnswer.BoardType;
      }
      return 0;
    }

    public int m_BoardVersionEditor_GetBoardVersion()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetBoardVersion lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetBoardVersion(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageSensorAnswerBoardVersion lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerBoardVersion(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return lAnswer.BoardVersion;
      }
      return 0;
    }

    public int m_HardwareProviderEditor_GetHardwarePorvider()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetHardwareProvider lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetHardwareProvider(m_ErrorCollector);
      ModbusCommunication.MCModbusServiceMessageSensorAnswerHardwareProvider lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerHardwareProvider(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return lAnswer.HardwareProvider;
      }
      return 0;
    }

    private object m_DateCodeEditor_GetDateCode()
    {
      ModbusCommunication.MCModbusServiceMessageSensorGetDate lMessage = new ModbusCommunication.MCModbusServiceMessageSensorGetDate(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;

      ModbusCommunication.MCModbusServiceMessageSensorAnswerDate lAnswer = new ModbusCommunication.MCModbusServiceMessageSensorAnswerDate(m_ErrorCollector);
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false))
      {
        return lAnswer.SensorDate;
      }
      return null;
    }

    private void m_SerialNumberEditor_SetIntegerValue(int Value)
    {
      ModbusCommunication.MCModbusServiceMessageSensorSetSerialNumber lMessage = new ModbusCommunication.MCModbusServiceMessageSensorSetSerialNumber(m_ErrorCollector);
      lMessage.SensorID = m_SensorIDEditor.Value;
      lMessage.SerialNumber = Value;
      ModbusCommunication.MCModbusServiceMessageMeterAnswerSerialNumber lAnswer = new ModbusCommunication.MCModbusServiceMessageMeterAnswerSerialNumber(m_ErrorCollector);
      m_SensorProxy.ProcessTransparentDiagnosisMessage(lMessage, lAnswer, false);
    }

    #endregion
    #endregion
  }
}
