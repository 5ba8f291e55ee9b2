using System;
using ModbusCommunication;
using BasicData;
using BasicControls;

namespace Transducer
{
  /// <summary>
  /// Defines the database object SSTConfigurationRegister like own text 
  /// </summary>
  [BDObject("ConfigurationRegister", BDObjectType.Node)]
  public class SSTConfigurationRegister : BDNode
  {
    #region Enum
    /// <summary>
    /// (known as 0=Strom, 1=WirkLeistung, 2=ScheinLeistung 3=BlindLeistung, 4=COSphi, 5=Spannung, 8=Frequenz)
    /// </summary>
    public enum T_Quantity
    {
      /// <summary>
      /// Current
      /// </summary>
      [TextIDAttribute(69)]
      Current = 0,
      /// <summary>
      /// Active power
      /// </summary>
      [TextIDAttribute(70)]
      ActivePower = 1,
      /// <summary>
      /// Apparent power
      /// </summary>
      [TextIDAttribute(72)]
      ApparentPower = 2,
      /// <summary>
      /// Inductive power
      /// </summary>
      [TextIDAttribute(73)]
      IdlePower = 3,
      /// <summary>
      /// CosPHi
      /// </summary>
      [TextIDAttribute(74)]
      CosPhi = 4,
      /// <summary>
      /// Voltage
      /// </summary>
      [TextIDAttribute(16)]
      VoltageL1 = 5,
      /// <summary>
      /// Voltage
      /// </summary>
      [TextIDAttribute(17)]
      VoltageL2 = 6,
      /// <summary>
      /// Voltage
      /// </summary>
      [TextIDAttribute(18)]
      VoltageL3 = 7,
      /// <summary>
      /// Frequency
      /// </summary>
      [TextIDAttribute(67)]
      Frequency = 8,
      /// <summary>
      /// Work
      /// </summary>
      [TextIDAttribute(71)]
      ActiveEnergy = 9,
      /// <summary>
      /// Unused
      /// </summary>
      [TextIDAttribute(3)]
      Unused = 15
    }
    /// <summary>
    /// Value type or selection of counter function
    /// </summary>
    public enum T_Value
    {
      /// <summary>
      /// Mean value
      /// </summary>
      [TextIDAttribute(125)]
      MeanValue = 0,
      /// <summary>
      /// Min value
      /// </summary>
      [TextIDAttribute(127)]
      MinValue = 1,
      /// <summary>
      /// Max value
      /// </summary>
      [TextIDAttribute(126)]
      MaxValue = 2,
      /// <summary>
      /// Second value
      /// </summary>
      [TextIDAttribute(128)]
      SecValue = 3
    }
    /// <summary>
    /// Counter value selection 
    /// </summary>
    public enum T_CounterType
    {
      /// <summary>
      /// Counter up/down
      /// </summary>
      [TextIDAttribute(129)]
      CounterUpDown = 0,
      /// <summary>
      /// Counter down
      /// </summary>
      [TextIDAttribute(131)]
      CounterDown = 1,
      /// <summary>
      /// Counter up
      /// </summary>
      [TextIDAttribute(130)]
      CounterUp =2,
      /// <summary>
      /// Second value
      /// </summary>
      [TextIDAttribute(3)]
      SecValue = 3
    }

    #endregion Enum

    #region Commentation
    /// <summary>
    /// Name of column Address
    /// </summary>
    public const string COLUMN_ADDRESS = "Address";
    /// <summary>
    /// Name of column Device
    /// </summary>
    public const string COLUMN_DEVICE = "Device";
    /// <summary>
    /// Name of column Quantity
    /// </summary>
    public const string COLUMN_QUANTITY = "Quantity";
    /// <summary>
    /// Name of column Value_or_Type
    /// </summary>
    public const string COLUMN_VALUE_OR_TYPE = "Value_or_Type";
    /// <summary>
    /// Name of column Divider
    /// </summary>
    public const string COLUMN_DIVIDER = "Divider";
    /// <summary>
    /// Name of column Unit
    /// </summary>
    public const string COLUMN_UNIT = "Unit";
    /// <summary>
    /// Name of column Value
    /// </summary>
    public const string COLUMN_VALUE = "Value";




    #endregion Commentation

    #region Private attributes
    /// <summary>
    /// Holds the Register address
    /// </summary>
    [BDAttributeAttribute("Address")]
    private int m_Address = 0;
    /// <summary>
    /// The quantity
    /// </summary>
    [BDAttributeAttribute("Function")]
    private T_Quantity m_Quantity = T_Quantity.Unused;
    /// <summary>
    /// The value or the typ
    /// </summary>
    [BDAttributeAttribute("Source")]
    private T_Value m_Value_or_Type = T_Value.SecValue;
    /// <summary>
    /// Holds the device address
    /// </summary>
    [BDAttributeAttribute("Device")]
    private int m_DeviceID = 0;
    /// <summary>
    /// The last readed value
    /// </summary>
    private double m_Value = 0;
    /// <summary>
    /// Holds the device index in the order of the configuration 
    /// </summary>
    private int m_Index;
    
    #endregion Private attributes

    #region Getter Setter
    /// <summary>
    /// Gets or sets the register address 
    /// </summary>
    public int Address
    {
      get { return m_Address; }
      set { m_Address = value; }
    }
    /// <summary>
    /// Gets or sets the device address
    /// </summary>
    public int Device
    {
      get { return m_DeviceID; }
      set { m_DeviceID = value; }
    }
    /// <summary>
    /// (known as 0=Current, 1=ActivePower, 2=ApparentPower 3=IdlePower, 
    /// 4=CosPhi, 5=VoltageL1, 6=VoltageL2, 7=VoltageL3, 8=Frequency)
    /// </summary>
    public int Quantity
    {
      // This is stored under the attribute name "Function", while the column constant and this
      // property use Quantity.
      get { return (int)m_Quantity; }
      // Any int is accepted because the cast does not check the enum. A number such as 12 with no
      // member gets divider 1 and an empty unit.
      set { m_Quantity = (T_Quantity) value; }
    }
    /// <summary>
    /// Descryble the function of transmitted value 
    /// </summary>
    public int Value_or_Type
    {
      // This is stored under the attribute name "Source".
      get { return (int)m_Value_or_Type; }
      // The number is kept as T_Value even for ActiveEnergy, where Get_Value_or_Type_Identifier
      // reads it as T_CounterType instead. For example, 2 means MaxValue for a power but CounterUp
      // for energy.
      set { m_Value_or_Type = (T_Value)value; }
    }
    /// <summary>
    /// Returns the description of the quantity
    /// </summary>
    /// <returns>user text string</returns>
    public string Get_Quantity_Identifier() 
    { 
      return BCUserTextManager.UserTextManager.GetText
        ( BCEnumHelper.GetTextID(typeof(T_Quantity),Quantity)); 
    }
    /// <summary>
    /// Returns the description of the Value_or_Type
    /// </summary>
    /// <returns>user text string</returns>
    public string Get_Value_or_Type_Identifier() 
    {
      // Both enums use the numbers 0 to 3, so the stored value is only translated differently,
      // never converted.
      if (m_Quantity == T_Quantity.ActiveEnergy)
        return BCUserTextManager.UserTextManager.GetText
        (BCEnumHelper.GetTextID(typeof(T_CounterType), Value_or_Type)); 
      else
        return BCUserTextManager.UserTextManager.GetText
          (BCEnumHelper.GetTextID(typeof(T_Value), Value_or_Type));
    }
    

    /// <summary>
    /// Divider definition
    /// </summary>
    public int Divider
    {
      get 
      {
        // Exponent 0 covers Unused and undefined numbers, giving divider 1.
        int exponent = 0;
        switch (m_Quantity)
        {
          case T_Quantity.ActivePower:
          case T_Quantity.ApparentPower:
          case T_Quantity.IdlePower:
            exponent = 1;
            break;
          case T_Quantity.CosPhi:
            exponent = 3;
            break;
          case T_Quantity.Current:
          case T_Quantity.ActiveEnergy:
            exponent = 3;
            break;
          case T_Quantity.Frequency:
            exponent = 2;
            break;
          case T_Quantity.VoltageL1:
          case T_Quantity.VoltageL2:
          case T_Quantity.VoltageL3:
            exponent = 3;
            break;
          default:
            break;
        }
        // The divider is 10 to the exponent. For example, VoltageL1 gives 1000, so a raw 230123
        // reads 230.123 V. Power 10, frequency 100 and the 1000 for voltage, current and CosPhi
        // match the multipliers 0.1, 0.01 and 0.001 in SSTConfigurationSensorValues.
        return (int)Math.Pow(10, exponent);
      }
    }

    /// <summary>
    /// Gets the unit of the quantity
    /// </summary>
    public string Unit
    {
      get 
      { 
        // IdlePower shares "VA" with apparent power. CosPhi, Unused and undefined numbers yield an
        // empty string.
        string unit= "";
        switch (m_Quantity)
        {
          case T_Quantity.ActivePower:
            unit = "W";
            break;
          case T_Quantity.ApparentPower:
          case T_Quantity.IdlePower:
            unit = "VA";
            break;
          case T_Quantity.CosPhi:
            unit = "";
            break;
          case T_Quantity.Current:
            unit = "A";
            break;
          case T_Quantity.Frequency:
            unit = "Hz";
            break;
          case T_Quantity.VoltageL1:
          case T_Quantity.VoltageL2:
          case T_Quantity.VoltageL3:
            unit = "V";
            break;
          case T_Quantity.ActiveEnergy:
            unit = "kWh";
            break;
          default:
            break;
        }
        return unit;
      }
    }

    /// <summary>
    /// Gets the value
    /// </summary>
    public double Value
    {
      get 
      {
        // This returns only what SetValue last stored, and 0 for a new instance. The class reads
        // nothing from the device itself.
        return m_Value; 
      }
    }

    #endregion Getter Setter


    public SSTConfigurationRegister()
      : base()
    { 
    }

    public SSTConfigurationRegister(BDXMLManager XMLManager)
      : base(XMLManager)
    {
    }

    /// <summary>
    /// Returns the device index 
    /// Index = 0 -> first sensor
    /// </summary>
    /// <returns></returns>
    public int GetDeviceIndex()
    {
      // m_Index carries no BDAttributeAttribute, unlike the four fields above, so it starts at 0
      // with each instance until SetDeviceIndex is called.
      return m_Index;
    }

    /// <summary>
    /// Sets the device index
    /// </summary>
    /// <param name="value"></param>
    public void SetDeviceIndex(int value)
    {
      m_Index = value;
    }
    /// <summary>
    /// Sets the current value
    /// </summary>
    public void SetValue(double Value)
    { 
      m_Value = Value;
    }
  }
}
