/*
 * A scrollable, read-only panel that shows live voltage, frequency and per-channel measurements
 * for one sensor, polled over Modbus through the sensor proxy. The constructor stores its
 * dependencies and builds a fixed column of disabled float editors. When the control loads, a
 * background thread starts; it reads each value as a pair of 16-bit registers and marshals the
 * scaled result onto the UI thread with Invoke. The channel selector and the worker share
 * m_Channel, and the worker and Cleanup share m_StopSthread. Cleanup must come after Load, because
 * the thread field is only assigned there.
 */
using System;
using BasicControls;
using ModbusCommunication;
using System.Data.Common;
using BasicData;
using System.Threading;

namespace Transducer
{
  public class SSTConfigurationSensorValues : BCBasicUserControl 
  {
    #region enum
    /// <summary>
    /// Defines a channel function
    /// </summary>
    private enum T_ChannelFunction
    {
      /// <summary>
      /// The numeric values matter, because GetRegister shifts them into bit 13 and above of the
      /// register address; changing one moves every register of that function.
      /// </summary>
      Current = 0,
      EffectivePower = 1,
      ApparentPower = 2,
      IdlePower = 3,
      CosPhi = 4,
      Voltage = 5,
    }
    /// <summary>
    /// Describes a value function
    /// </summary>
    private enum T_ValueFunction
    { 
      /// <summary>
      /// These values are shifted into bits 1–2 of the register address by GetRegister, so they
      /// must stay within 0..3.
      /// </summary>
      Meadian = 0,
      Min = 1,
      Max = 2,
      Second = 3
    }

    #endregion enum

    #region private attributes
    /// <summary>
    /// Holds the sensor configuration interface
    /// </summary>
    private ISSTSensorConfiguration m_ConfigurationSensor;
    /// <summary>
    /// Holds the sensor proxy
    /// </summary>
    private SSTSensorProxy m_SensorProxy;
    /// <summary>
    /// The set measurement handle needs this parameter at execution time
    /// </summary>
    private delegate void SetMeasurementValueHandler(BCFloatEditor Editor, double NewValue);
    /// <summary>
    /// Holds the execution thread
    /// </summary>
    private System.Threading.Thread m_ReadThread;
    /// <summary>
    /// Holds the error collector
    /// </summary>
    private ErrorCollector.IECCollector m_ErrorCollector;
    /// <summary>
    /// Voltage L1, second value
    /// </summary>
    private BCFloatEditor m_VoltageEditor1Second;
    /// <summary>
    /// Voltage L1, mean value
    /// </summary>
    private BCFloatEditor m_VoltageEditor1Minute;
    /// <summary>
    /// Voltage L2, second value
    /// </summary>
    private BCFloatEditor m_VoltageEditor2Second;
    /// <summary>
    /// Voltage L2, mean value
    /// </summary>
    private BCFloatEditor m_VoltageEditor2Minute;
    /// <summary>
    /// Voltage L3, second value
    /// </summary>
    private BCFloatEditor m_VoltageEditor3Second;
    /// <summary>
    /// Voltage L3, mean value
    /// </summary>
    private BCFloatEditor m_VoltageEditor3Minute;
    /// <summary>
    /// Frequency, second value
    /// </summary>
    private BCFloatEditor m_FrequencyEditorSecond;
    /// <summary>
    /// Frequency, mean value
    /// </summary>
    private BCFloatEditor m_FrequencyEditorMinute;
    /// <summary>
    /// Shows the sensor id
    /// </summary>
    private BCIntegerEditor m_SensorIDEditor;
    /// <summary>
    /// Selects the channel
    /// </summary>
    private BCSelectionEditor m_ChannelEditor;
    /// <summary>
    /// Current, second value
    /// </summary>
    private BCFloatEditor m_CurrentEditorSecond;
    /// <summary>
    /// Current, mean value
    /// </summary>
    private BCFloatEditor m_CurrentEditorMinute;
    /// <summary>
    /// Active power, second value
    /// </summary>
    private BCFloatEditor m_ActivePowerEditorSecond;
    /// <summary>
    /// Active power, mean value
    /// </summary>
    private BCFloatEditor m_ActivePowerEditorMinute;
    /// <summary>
    /// Apparent power, second value
    /// </summary>
    private BCFloatEditor m_ApparentPowerEditorSecond;
    /// <summary>
    /// Apparent power, mean value
    /// </summary>
    private BCFloatEditor m_ApparentPowerEditorMinute;
    /// <summary>
    /// Idle power, second value
    /// </summary>
    private BCFloatEditor m_IdlePowerEditorSecond;
    /// <summary>
    /// Idle power, mean value
    /// </summary>
    private BCFloatEditor m_IdlePowerEditorMinute;
    /// <summary>
    /// CosPhi, second value
    /// </summary>
    private BCFloatEditor m_COSPhiEditorSecond;
    /// <summary>
    /// CosPhi, mean value
    /// </summary>
    private BCFloatEditor m_COSPhiEditorMinute;
    /// <summary>
    /// Holds the sensor id
    /// </summary>
    private int m_SensorID;
    /// <summary>
    /// Signals the read thread to stop
    /// </summary>
    private bool m_StopSthread;
    /// <summary>
    /// Holds the selected channel (1 based)
    /// </summary>
    private int m_Channel = 1;
    #endregion private attributes

    public SSTConfigurationSensorValues(ErrorCollector.IECCollector ErrorCollector, ISSTSensorConfiguration ConfigurationSensor, SSTSensorProxy SensorProxy, int SensorID)
    {
      // The fields must be set before InitControl runs, because InitControl reads
      // m_ConfigurationSensor.CurrentSensorCount to build the channel list.
      m_ErrorCollector = ErrorCollector;
      m_ConfigurationSensor = ConfigurationSensor;
      m_SensorProxy = SensorProxy;
      InitControl(SensorID);
    }

    /// <summary>
    /// Creates all editors and labels of the control
    /// </summary>
    private void InitControl(int SensorID)
    {
      m_SensorID = SensorID;
      int row = 0;

      // The sensor ID is shown in a disabled editor, so it is display-only; the ID used for
      // register addresses is the m_SensorID copy.
      m_SensorIDEditor = new BCIntegerEditor(SSTUserTextManager.UserText, 4, SensorID);
      m_SensorIDEditor.ValueControl.Enabled = false;
      // Every control is placed by row index through BCConstants.GetLocation, and row is
      // incremented after each one, so inserting a control shifts all the rows below it.
      m_SensorIDEditor.Location = BCConstants.GetLocation(0, row);
      Controls.Add(m_SensorIDEditor);
      row++;

      BCLabel sensorLabel = new BCLabel();
      sensorLabel.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.VOLTAGE);
      sensorLabel.Location = BCConstants.GetLocation(0, row);
      Controls.Add(sensorLabel);
      row++;

      // frequency
      m_FrequencyEditorSecond = new BCFloatEditor(SSTUserTextManager.UserText, 67, 0.0);
      m_FrequencyEditorSecond.Location = BCConstants.GetLocation(0, row);
      m_FrequencyEditorSecond.ValueControl.Enabled = false;
      Controls.Add(m_FrequencyEditorSecond);
      row++;
      m_FrequencyEditorMinute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_FrequencyEditorMinute.Location = BCConstants.GetLocation(0, row);
      m_FrequencyEditorMinute.ValueControl.Enabled = false;
      Controls.Add(m_FrequencyEditorMinute);
      row++;

      // voltage L1
      m_VoltageEditor1Second = new BCFloatEditor(SSTUserTextManager.UserText, 16, 0.0);
      m_VoltageEditor1Second.Location = BCConstants.GetLocation(0, row);
      m_VoltageEditor1Second.ValueControl.Enabled = false;
      Controls.Add(m_VoltageEditor1Second);
      row++;
      m_VoltageEditor1Minute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_VoltageEditor1Minute.Location = BCConstants.GetLocation(0, row);
      m_VoltageEditor1Minute.ValueControl.Enabled = false;
      Controls.Add(m_VoltageEditor1Minute);
      row++;

      // voltage L2
      m_VoltageEditor2Second = new BCFloatEditor(SSTUserTextManager.UserText, 17, 0.0);
      m_VoltageEditor2Second.Location = BCConstants.GetLocation(0, row);
      m_VoltageEditor2Second.ValueControl.Enabled = false;
      Controls.Add(m_VoltageEditor2Second);
      row++;
      m_VoltageEditor2Minute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_VoltageEditor2Minute.Location = BCConstants.GetLocation(0, row);
      m_VoltageEditor2Minute.ValueControl.Enabled = false;
      Controls.Add(m_VoltageEditor2Minute);
      row++;

      // voltage L3
      m_VoltageEditor3Second = new BCFloatEditor(SSTUserTextManager.UserText, 18, 0.0);
      m_VoltageEditor3Second.Location = BCConstants.GetLocation(0, row);
      m_VoltageEditor3Second.ValueControl.Enabled = false;
      Controls.Add(m_VoltageEditor3Second);
      row++;
      m_VoltageEditor3Minute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_VoltageEditor3Minute.Location = BCConstants.GetLocation(0, row);
      m_VoltageEditor3Minute.ValueControl.Enabled = false;
      Controls.Add(m_VoltageEditor3Minute);
      row++;

      // one empty row before the channel values
      row++;

      BCLabel channelLabel = new BCLabel();
      channelLabel.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.METERINGPOINT);
      channelLabel.Location = BCConstants.GetLocation(0, row);
      Controls.Add(channelLabel);
      row++;

      // Initial selection 0 is the first entry, "1", which matches the default m_Channel of 1, so
      // the display and the first reads agree before the user changes anything.
      m_ChannelEditor = new BCSelectionEditor(SSTUserTextManager.UserText, 5, GetChannelArray(m_ConfigurationSensor.CurrentSensorCount), 0);
      m_ChannelEditor.Location = BCConstants.GetLocation(0, row);
      // Selecting a channel only updates m_Channel; the worker picks it up for the channel reads
      // of its next pass.
      m_ChannelEditor.ValueChanged += new ValueChangedHandler(m_ChannelEditor_ValueChanged);
      Controls.Add(m_ChannelEditor);
      row++;

      // current
      m_CurrentEditorSecond = new BCFloatEditor(SSTUserTextManager.UserText, 69, 0.0);
      m_CurrentEditorSecond.Location = BCConstants.GetLocation(0, row);
      m_CurrentEditorSecond.ValueControl.Enabled = false;
      Controls.Add(m_CurrentEditorSecond);
      row++;
      m_CurrentEditorMinute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_CurrentEditorMinute.Location = BCConstants.GetLocation(0, row);
      m_CurrentEditorMinute.ValueControl.Enabled = false;
      Controls.Add(m_CurrentEditorMinute);
      row++;

      // active power
      m_ActivePowerEditorSecond = new BCFloatEditor(SSTUserTextManager.UserText, 70, 0.0);
      m_ActivePowerEditorSecond.Location = BCConstants.GetLocation(0, row);
      m_ActivePowerEditorSecond.ValueControl.Enabled = false;
      Controls.Add(m_ActivePowerEditorSecond);
      row++;
      m_ActivePowerEditorMinute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_ActivePowerEditorMinute.Location = BCConstants.GetLocation(0, row);
      m_ActivePowerEditorMinute.ValueControl.Enabled = false;
      Controls.Add(m_ActivePowerEditorMinute);
      row++;

      // apparent power
      m_ApparentPowerEditorSecond = new BCFloatEditor(SSTUserTextManager.UserText, 72, 0.0);
      m_ApparentPowerEditorSecond.Location = BCConstants.GetLocation(0, row);
      m_ApparentPowerEditorSecond.ValueControl.Enabled = false;
      Controls.Add(m_ApparentPowerEditorSecond);
      row++;
      m_ApparentPowerEditorMinute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_ApparentPowerEditorMinute.Location = BCConstants.GetLocation(0, row);
      m_ApparentPowerEditorMinute.ValueControl.Enabled = false;
      Controls.Add(m_ApparentPowerEditorMinute);
      row++;

      // idle power
      m_IdlePowerEditorSecond = new BCFloatEditor(SSTUserTextManager.UserText, 73, 0.0);
      m_IdlePowerEditorSecond.Location = BCConstants.GetLocation(0, row);
      m_IdlePowerEditorSecond.ValueControl.Enabled = false;
      Controls.Add(m_IdlePowerEditorSecond);
      row++;
      m_IdlePowerEditorMinute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_IdlePowerEditorMinute.Location = BCConstants.GetLocation(0, row);
      m_IdlePowerEditorMinute.ValueControl.Enabled = false;
      Controls.Add(m_IdlePowerEditorMinute);
      row++;

      // cos phi
      m_COSPhiEditorSecond = new BCFloatEditor(SSTUserTextManager.UserText, 74, 0.0);
      m_COSPhiEditorSecond.Location = BCConstants.GetLocation(0, row);
      m_COSPhiEditorSecond.ValueControl.Enabled = false;
      Controls.Add(m_COSPhiEditorSecond);
      row++;
      m_COSPhiEditorMinute = new BCFloatEditor(SSTUserTextManager.UserText, 68, 0.0);
      m_COSPhiEditorMinute.Location = BCConstants.GetLocation(0, row);
      m_COSPhiEditorMinute.ValueControl.Enabled = false;
      Controls.Add(m_COSPhiEditorMinute);
      row++;

      // The read thread is started from Load rather than the constructor, so polling begins only
      // once the control is actually loaded.
      this.Load += new EventHandler(SSTConfigurationSensorValues_Load);
      // AutoScroll lets the user reach the lower editors, since this column of rows can be taller
      // than the host area.
      this.AutoScroll = true;
    }

    /// <summary>
    /// Takes over the selected channel
    /// </summary>
    private void m_ChannelEditor_ValueChanged(IBCEditor Editor)
    {
      // The UI thread writes this field and the read thread reads it without a lock; one int write
      // is atomic, so the worker sees either the old channel or the new one.
      m_Channel = Convert.ToInt32(m_ChannelEditor.Value);
    }

    /// <summary>
    /// Starts the read thread
    /// </summary>
    private void SSTConfigurationSensorValues_Load(object sender, EventArgs e)
    {
      // The stop flag is cleared before the new thread starts, so a flag left set by an earlier
      // Cleanup does not end the loop at once.
      m_StopSthread = false;
      ThreadStart threadStart = new ThreadStart(ExecuteThread);
      m_ReadThread = new System.Threading.Thread(threadStart);
      m_ReadThread.Start();
    }

    /// <summary>
    /// Returns the channel numbers 1..ChannelCount as strings
    /// </summary>
    public static string[] GetChannelArray(int ChannelCount)
    {
      // The array has exactly ChannelCount entries, holding the labels 1..ChannelCount. For
      // example, 3 gives {"1","2","3"}, 0 gives an empty array, and a negative count throws when
      // the array is allocated.
      string[] channels = new string[ChannelCount];
      for (int channel = 1; channel <= ChannelCount; channel++)
      {
        channels[channel - 1] = channel.ToString();
      }
      return channels;
    }

    /// <summary>
    /// Reads a 32 bit register value and shows it scaled in the editor
    /// </summary>
    private void SetMeasurementValue(BCFloatEditor Editor, int RegisterNumber, double Multiplier)
    {
      // A 32-bit value occupies two consecutive 16-bit registers, hence RegisterCount 2 starting
      // at RegisterNumber.
      MCModbusMessageReadRegister request = new MCModbusMessageReadRegister(m_ErrorCollector);
      request.RegisterStartAdress = RegisterNumber;
      request.RegisterCount = 2;
      MCModbusMessageReadRegisterAnswer answer = new MCModbusMessageReadRegisterAnswer(m_ErrorCollector);
      // If the transfer fails, nothing is written, so the editor keeps showing its previous value.
      if (m_SensorProxy.ProcessTransparentDiagnosisMessage(request, answer, true))
      {
        int highWord = answer.MeasureValue(0);
        int lowWord = answer.MeasureValue(2);
        // The first register is the high half. For example, high 1 and low 2 give 65538, and with
        // multiplier 0.01 the editor shows 655.38. A high word of 0x8000 or more wraps the int to
        // a negative value.
        int rawValue = (highWord << 16) + lowWord;
        // Once Cleanup has raised the flag, the UI update is skipped, so no Invoke is attempted
        // onto a control that is being shut down.
        if (m_StopSthread)
          return;
        // Invoke runs the (Editor, double) overload on the UI thread and blocks the worker until
        // the value is set, because the editors may only be touched from that thread.
        Invoke(new SetMeasurementValueHandler(SetMeasurementValue), Editor, Multiplier * rawValue);
      }
    }

    /// <summary>
    /// Sets the value of the editor (called in the UI thread)
    /// </summary>
    private void SetMeasurementValue(BCFloatEditor Editor, double NewValue)
    {
      Editor.Value = NewValue;
    }

    /// <summary>
    /// Reads the measurement values cyclically until stopped
    /// </summary>
    private void ExecuteThread()
    {
      try
      {
        // The one-second delay before the first read lets the control finish loading before the
        // first Invoke.
        System.Threading.Thread.Sleep(1000);
        while (!m_StopSthread)
        {
          // The voltage and frequency registers are fixed addresses that do not depend on the
          // sensor or channel. Each address is paired with its own multiplier, so the multiplier
          // must change together with the address.
          SetMeasurementValue(m_FrequencyEditorSecond, 40998, 0.01);
          // The flag is checked after every read, so a stop request ends the loop within one
          // Modbus request rather than after a full pass.
          if (m_StopSthread) return;
          SetMeasurementValue(m_FrequencyEditorMinute, 40992, 0.01);
          if (m_StopSthread) return;
          SetMeasurementValue(m_VoltageEditor1Second, 40966, 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_VoltageEditor1Minute, 40960, 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_VoltageEditor2Second, 40974, 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_VoltageEditor2Minute, 40968, 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_VoltageEditor3Second, 40982, 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_VoltageEditor3Minute, 40976, 0.001);
          if (m_StopSthread) return;

          // The channel registers are recomputed on every pass from m_SensorID and the current
          // m_Channel, which is how a channel change takes effect without restarting the thread.
          SetMeasurementValue(m_CurrentEditorSecond,
            GetRegister(T_ChannelFunction.Current, m_SensorID, m_Channel, T_ValueFunction.Second), 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_CurrentEditorMinute,
            GetRegister(T_ChannelFunction.Current, m_SensorID, m_Channel, T_ValueFunction.Meadian), 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_ActivePowerEditorSecond,
            GetRegister(T_ChannelFunction.EffectivePower, m_SensorID, m_Channel, T_ValueFunction.Second), 0.1);
          if (m_StopSthread) return;
          SetMeasurementValue(m_ActivePowerEditorMinute,
            GetRegister(T_ChannelFunction.EffectivePower, m_SensorID, m_Channel, T_ValueFunction.Meadian), 0.1);
          if (m_StopSthread) return;
          SetMeasurementValue(m_ApparentPowerEditorSecond,
            GetRegister(T_ChannelFunction.ApparentPower, m_SensorID, m_Channel, T_ValueFunction.Second), 0.1);
          if (m_StopSthread) return;
          SetMeasurementValue(m_ApparentPowerEditorMinute,
            GetRegister(T_ChannelFunction.ApparentPower, m_SensorID, m_Channel, T_ValueFunction.Meadian), 0.1);
          if (m_StopSthread) return;
          SetMeasurementValue(m_IdlePowerEditorSecond,
            GetRegister(T_ChannelFunction.IdlePower, m_SensorID, m_Channel, T_ValueFunction.Second), 0.1);
          if (m_StopSthread) return;
          SetMeasurementValue(m_IdlePowerEditorMinute,
            GetRegister(T_ChannelFunction.IdlePower, m_SensorID, m_Channel, T_ValueFunction.Meadian), 0.1);
          if (m_StopSthread) return;
          SetMeasurementValue(m_COSPhiEditorSecond,
            GetRegister(T_ChannelFunction.CosPhi, m_SensorID, m_Channel, T_ValueFunction.Second), 0.001);
          if (m_StopSthread) return;
          SetMeasurementValue(m_COSPhiEditorMinute,
            GetRegister(T_ChannelFunction.CosPhi, m_SensorID, m_Channel, T_ValueFunction.Meadian), 0.001);
          if (m_StopSthread) return;

          // A full pass is followed by a one-second pause, which sets the refresh period to one
          // second plus the time taken by all the requests.
          System.Threading.Thread.Sleep(1000);
        }
      }
      catch (ThreadAbortException)
      {
        // Cleanup stops the thread this way, which is no error.
      }
      catch (Exception ex)
      {
        // Any other exception is reported to the error collector and ends the thread, so the
        // displayed values stop updating until the control is loaded again.
        m_ErrorCollector.AddError("Unexpected exception: " + ex.Message);
      }
    }

    /// <summary>
    /// Stops the read thread
    /// </summary>
    public void Cleanup()
    {
      // The flag is set before Abort, so a worker between requests exits on its next check, and a
      // pending Invoke is skipped.
      m_StopSthread = true;
      // Abort raises ThreadAbortException in the worker, which ExecuteThread catches silently.
      // This throws if Load has not yet assigned m_ReadThread.
      m_ReadThread.Abort();
      // The one-second wait gives the aborted worker time to unwind before the caller continues
      // tearing down the control.
      System.Threading.Thread.Sleep(1000);
    }

    /// <summary>
    /// Calculates the register address of a channel value
    /// </summary>
    private int GetRegister(T_ChannelFunction ChannelFunction, int Sensor, int Channel, T_ValueFunction ValueFunction)
    {
      // The address is assembled from bit fields: function from bit 13 up, sensor−1 in bits 7–12,
      // channel−1 in bits 3–6, value function in bits 1–2, and bit 0 left zero. For example,
      // EffectivePower (1), sensor 2, channel 3, Meadian (0) gives 8192 + 128 + 16 = 8336. Current
      // (0), sensor 1, channel 1, Second (3) gives 6.
      return ((int)ChannelFunction << 13) | ((Sensor - 1) << 7) | ((Channel - 1) << 3) | ((int)ValueFunction << 1);
    }
  }
}
