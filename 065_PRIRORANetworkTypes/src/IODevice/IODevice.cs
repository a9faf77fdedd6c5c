/*
 * Defines I/O device settings messages sent through protobuf and DataContract serialization, plus
 * helpers for Blacklight device types and port modes. Each settings class sends every property
 * setter through a FieldsSet bit mask, so a receiver can tell assigned values from defaults and
 * apply only those. DeepClone copies that mask last, so the clone reports the same assigned fields
 * as its source. AdcSettings also packs its switch states into one ushort and derives an applied
 * gain from the gain and the switch offsets. The extension classes map device types to port modes,
 * physical port modes and display names, and the names depend on the product family read from
 * Options.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;
using PRIRORA.Options;

namespace PRIRORA.NetworkTypes.IODevice
{
  [ProtoContract]
  [DataContract]
  public class AdcSettings : IHasName, IDeepCloneable
  {
    //-20 dB is the offset when pad switch is pressed
    [NonSerialized]
    public const double PadGainOffset = -20d;

    //-15.1 dB is the offset when low sensitivity switch is pressed
    [NonSerializedAttribute]
    public const double LowSensitivityGainOffset = -15.1;

    /// <summary>
    /// Each assignable setting has one bit here, and its setter ORs that bit into FieldsSet. The
    /// bit positions differ from SwitchParameters (LineMode is bit 3 here but bit 0 there), so the
    /// two masks cannot be used in place of each other.
    /// </summary>
    [Flags]
    public enum Fields : ushort         //Each field from the client
    {
      None           = 0,
      Name           = 1 << 0,
      MicGain        = 1 << 1,
      LineGain       = 1 << 2,
      LineMode       = 1 << 3,
      PhantomPower   = 1 << 4,
      Attention      = 1 << 5,
      Pad            = 1 << 6,
      Filter         = 1 << 7,
      Limiter        = 1 << 8,
    }

    /// <summary>
    /// These aliases name the flag that stands for each public property: the Gain setter records
    /// MicGain (together with LineGain), and the HighSensitivity setter records LineMode.
    /// </summary>
    public const Fields GainField = Fields.MicGain;
    public const Fields HighSensitivityField = Fields.LineMode;


    /// <summary>
    /// Serialized with the values so the receiver sees which of them were assigned. It starts as
    /// None and changes only through the setters, the deserialization hook and DeepClone.
    /// </summary>
    [DataMember]
    [ProtoMember(5)]
    private Fields FieldsSet { get; set; }  //Each bool to show if each field has been assigned a value

    
    /// <summary>
    /// Holds the on/off state of the six switches, one SwitchParameters bit each, and is read and
    /// written only through GetSwitchState and SetSwitchState.
    /// </summary>
    [ProtoMember(1)]
    [DataMember]
    private ushort m_switchParameters;      //Switch parameters

    [Flags]
    private enum SwitchParameters : ushort
    {
      LineMode        = 1 << 0,
      PhantomPower    = 1 << 1,
      Attention       = 1 << 2,
      Pad             = 1 << 3,
      Filter          = 1 << 4,
      Limiter         = 1 << 5
    }

    [DataMember]
    [ProtoMember(2)]
    private double m_micGain;               //mic gain

    [ProtoMember(3)]
    [DataMember]
    private double m_lineGain;              //Line gain


    public AdcSettings()
    {}

    [ProtoMember (4)]
    [DataMember]
    private string m_name;

    public string Name
    {
      get { return m_name; }
      set
      {
        m_name = value;
        FieldsSet |= Fields.Name;
      }
    }

    /// <summary>
    /// The setter writes the same value to both mic gain and line gain and flags both, while the
    /// getter returns only the mic gain.
    /// </summary>
    public double Gain                  //Mic and line gain need to be set at the same time so each is one attribute
    {
      get { return m_micGain; }
      set
      {
        m_micGain = value;
        FieldsSet |= Fields.MicGain;
        m_lineGain = value;
        FieldsSet |= Fields.LineGain;
      }
    }

    /// <summary>
    /// This is the inverse of the LineMode switch. Setting true clears the switch bit and setting
    /// false sets it. For example, HighSensitivity = false leaves bit 0 of m_switchParameters at 1
    /// and flags LineMode.
    /// </summary>
    public bool HighSensitivity         //Bool for high or low sensitivity - this shows if in line mode switch is unpressed
    {
      get { return !GetSwitchState (SwitchParameters.LineMode); }
      set
      {
        bool isHighSensitivity = !value;
        SetSwitchState (SwitchParameters.LineMode, isHighSensitivity);
        FieldsSet |= Fields.LineMode;
      }
    }

    public bool PhantomPower            //Set each switch in the switchParameters
    {
      get { return GetSwitchState (SwitchParameters.PhantomPower); }
      set
      {
        SetSwitchState (SwitchParameters.PhantomPower, value);
        FieldsSet |= Fields.PhantomPower;
      }
    }

    public bool Attention
    {
      get { return GetSwitchState (SwitchParameters.Attention); }
      set
      {
        SetSwitchState (SwitchParameters.Attention, value);
        FieldsSet |= Fields.Attention;
      }
    }

    public bool Pad
    {
      get { return GetSwitchState (SwitchParameters.Pad); }
      set
      {
        SetSwitchState (SwitchParameters.Pad, value);
        FieldsSet |= Fields.Pad;
      }
    }

    public bool Filter
    {
      get { return GetSwitchState (SwitchParameters.Filter); }
      set
      {
        SetSwitchState (SwitchParameters.Filter, value);
        FieldsSet |= Fields.Filter;
      }
    }

    public bool Limiter
    {
      get { return GetSwitchState (SwitchParameters.Limiter); }
      set
      {
        SetSwitchState (SwitchParameters.Limiter, value);
        FieldsSet |= Fields.Limiter;
      }
    }

    /// <summary>
    /// Returns null unless DefinesAppliedGain is true. Otherwise it returns the gain, minus 15.1 dB
    /// at low sensitivity and minus 20 dB when Pad is on. For example, Gain 30, HighSensitivity
    /// false and Pad true give 30 - 15.1 - 20 = -5.1. Inputs that were never assigned read as their
    /// defaults: gain 0 and switches off.
    /// </summary>
    public double? AppliedGain
    {
      get
      {
        if (!DefinesAppliedGain)
        {
          return null;
        }

        //Gain, line offset and pad offset are all considered and combined for applied gain 
        double gainCalculation = Gain;
        
        //low sensitivity
        if (!HighSensitivity)
        {
          gainCalculation += LowSensitivityGainOffset;
        }

        //pad is pressed
        if (Pad)
        {
          gainCalculation += PadGainOffset;
        }
        return gainCalculation;
      }
    }

    /// <summary>
    /// True when gain, line mode or pad has been assigned, because those are the inputs AppliedGain
    /// combines.
    /// </summary>
    public bool DefinesAppliedGain
    {
      get
      {
        return FieldIsSet (Fields.MicGain) || FieldIsSet (Fields.LineMode) || FieldIsSet (Fields.Pad);
      }
    }


    /// <summary>
    /// Runs after deserialization. When the line mode switch is pressed and a line gain arrived,
    /// the line gain is passed through Gain so the mic gain takes the same value. The LineGain flag
    /// is then cleared, leaving MicGain flagged as the carrier of the gain.
    /// </summary>
    [OnDeserialized]
    private void Deserialized (StreamingContext dummy)
    {
      if (GetSwitchState (SwitchParameters.LineMode) && FieldIsSet (Fields.LineGain))
      {
        Gain = m_lineGain;
        ClearFlagsInSetFields (Fields.LineGain);
      }
    }

    public bool FieldIsSet (Fields field)
    {
      return FieldsSet.HasFlag (field);
    }

    private void ClearFlagsInSetFields (Fields fields)
    {
      FieldsSet &= ~fields;
    }

    private bool GetSwitchState (SwitchParameters parameterId)
    {
      return (m_switchParameters & (ushort) parameterId) != 0;
    }

    /// <summary>
    /// The ~ operator promotes to int with the upper bits set, so the result is masked back to 16
    /// bits before the cast. For example, clearing Pad (0x8) from 0x0F gives 0x07.
    /// </summary>
    private void SetSwitchState (SwitchParameters parameterId, bool value)
    {
      m_switchParameters = (ushort) (value ? (m_switchParameters | (ushort) parameterId) : 
        (m_switchParameters & ~(ushort) parameterId & 0xffff));
    }
    

    /// <summary>
    /// Name and Gain go through their setters, which flag Name, MicGain and LineGain. FieldsSet is
    /// assigned last in the initializer and replaces those flags with the source's flags. The
    /// clone's line gain comes from Gain, so it equals the source's mic gain.
    /// </summary>
    public object DeepClone()
    {
      return new AdcSettings
      {
        Name = Name,
        Gain = Gain,
        m_switchParameters = m_switchParameters,
        FieldsSet = FieldsSet
      };
    }
  }



  /// <summary>
  /// Holds SRC-enabled and lock status for an AES input pair, with the same assigned-field tracking
  /// as AdcSettings.
  /// </summary>
  [ProtoContract]
  [DataContract]
  public class AesInputPairSettings : IDeepCloneable
  {
    [Flags]
    public enum Fields : byte
    {
      None = 0,
      SrcEnabled = 1 << 0,
      LocksStatus = 1 << 1
    }

    [DataMember]
    [ProtoMember(1)]
    private bool m_srcEnabled;

    [DataMember]
    [ProtoMember(2)]
    private bool m_lockStatus;


    /// <summary>
    /// Only the setters below add bits to this mask. The private setter lets DeepClone copy the
    /// whole mask at once.
    /// </summary>
    [ProtoMember (3)]
    [DataMember]
    public Fields FieldsSet { get; private set; }


    public bool FieldIsSet (Fields field)
    {
      return FieldsSet.HasFlag (field);
    }

    public bool SrcEnabled
    {
      get { return m_srcEnabled; }
      set
      {
        m_srcEnabled = value;
        FieldsSet |= Fields.SrcEnabled;
      }
    }

    public bool LockStatus
    {
      get { return m_lockStatus; }
      set
      {
        m_lockStatus = value;
        FieldsSet |= Fields.LocksStatus;
      }
    }


    public AesInputPairSettings()
    {}


    /// <summary>
    /// FieldsSet is assigned after both setters, so the clone's flags match the source's even when
    /// the source left a value unassigned.
    /// </summary>
    public object DeepClone()
    {
      return new AesInputPairSettings
      {
        SrcEnabled = SrcEnabled, LockStatus = LockStatus, FieldsSet = FieldsSet
      };
    }
  }



  [ProtoContract]
  [DataContract]
  public class AesOutputPairSettings : IDeepCloneable
  {
    [Flags]
    public enum Fields
    {
      None = 0,
      SrcEnabled = 1 << 0,
      ClockSelection = 1 << 1,
      RateSelection = 1 << 2
    }

    public enum ClockSelection
    {
      Internal,
      FromRx,
    }

    public enum Rate
    {
      Default,
      X1,
      X2,
      X4,
    }


    [DataMember]
    [ProtoMember(1)]
    private bool m_srcEnabled;

    [DataMember]
    [ProtoMember(2)]
    private ClockSelection m_clock;

    [DataMember]
    [ProtoMember(3)]
    private Rate m_rateSelection;

    
    [ProtoMember (4)]
    [DataMember]
    public Fields FieldsSet { get; private set; }


    public bool SrcEnabled
    {
      get { return m_srcEnabled; }
      set
      {
        m_srcEnabled = value;
        FieldsSet |= Fields.SrcEnabled;
      }
    }

    public ClockSelection Clock
    {
      get { return m_clock; }
      set
      {
        m_clock = value;
        FieldsSet |= Fields.ClockSelection;
      }
    }

    public Rate RateSelection
    {
      get { return m_rateSelection; }
      set
      {
        m_rateSelection = value;
        FieldsSet |= Fields.RateSelection;
      }
    }

    public bool FieldIsSet (Fields field)
    {
      return FieldsSet.HasFlag (field);
    }


    public AesOutputPairSettings()
    {}


    //IDeepCloneable
    public object DeepClone()
    {
      return new AesOutputPairSettings
      {
        SrcEnabled = SrcEnabled,
        Clock = Clock,
        RateSelection = RateSelection,
        FieldsSet = FieldsSet
      };
    }

    /// <summary>
    /// Lists only the assigned fields. An instance with only Clock = FromRx prints "AES output pair
    /// settings [clock: FromRx]", and one with nothing assigned prints just the prefix.
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder()
          .Append ("AES output pair settings");
      
      if (FieldIsSet (Fields.SrcEnabled))
      {
        sb.Append (string.Format (" [SRC in: {0}]", SrcEnabled));
      }

      if (FieldIsSet (Fields.ClockSelection))
      {
        sb.Append (string.Format (" [clock: {0}]", Clock));
      }

      if (FieldIsSet (Fields.RateSelection))
      {
        sb.Append (string.Format (" [rate: {0}]", RateSelection));
      }
      
      return sb.ToString();
    }
  }


  public static class BlacklightDeviceTypeExtensions
  {
    /// <summary>
    /// Both concentrator variants share Concentrator mode. Any other type, including the HC types,
    /// falls to None.
    /// </summary>
    public static BlacklightPortMode GetBlacklightPortMode (this BlacklightDeviceType blacklightDeviceType)
    {
      switch (blacklightDeviceType)
      {
        case BlacklightDeviceType.Concentrator:
        case BlacklightDeviceType.Concentrator_fw2005:
          return BlacklightPortMode.Concentrator;

        case BlacklightDeviceType.BlacklightBridge:
          return BlacklightPortMode.BlacklightBridge;

        case BlacklightDeviceType.XLightBridge:
          return BlacklightPortMode.XLightBridge;

        default:
          return BlacklightPortMode.None;
      }
    }

    /// <summary>
    /// The Live family is checked first, so it wins if both family flags are set. If neither flag
    /// is set, a placeholder string is returned.
    /// </summary>
    public static string GetDeviceTypeDisplayString (this BlacklightDeviceType type)
    {
      if (Options.Options.IsLiveFamily)
      {
        return GetLiveDisplayString (type);
      }
      if (Options.Options.IsBroadcastFamily)
      {
        return GetBroadcastDisplayString (type);
      }
      return "??BL Device??";
    }

    private static string GetLiveDisplayString (BlacklightDeviceType type)
    {
      switch (type)
      {
        case BlacklightDeviceType.Concentrator:
        case BlacklightDeviceType.Concentrator_fw2005:
          return "BLII Concentrator";

        case BlacklightDeviceType.BlacklightBridge:
          return "Net I/O BLII Bridge";

        case BlacklightDeviceType.XLightBridge:
          return "X-Light Bridge";

        default:
          return "Device Unknown";
      }
    }

    private static string GetBroadcastDisplayString (BlacklightDeviceType type)
    {
      switch (type)
      {
        case BlacklightDeviceType.HcSrcExternal:
        case BlacklightDeviceType.HcSrcInternal:
          return "HC SRC";

        case BlacklightDeviceType.HCExternal:
        case BlacklightDeviceType.HCInternal:
          return "Dante HC";

        case BlacklightDeviceType.None:
          return "HC LINK";

        default:
          return "Unknown";
      }
    }


    /// <summary>
    /// True for the four HC types, with or without SRC. DeviceIsInternalDanteHcCard narrows this to
    /// the two internal variants.
    /// </summary>
    public static bool DeviceIsDanteHcCard (this BlacklightDeviceType type)
    {
      switch (type)
      {
        case BlacklightDeviceType.HCExternal:
        case BlacklightDeviceType.HCInternal:
        case BlacklightDeviceType.HcSrcExternal:
        case BlacklightDeviceType.HcSrcInternal:
          return true;

        default:
          return false;
      }
    }


    public static bool DeviceIsInternalDanteHcCard (this BlacklightDeviceType type)
    {
      return type == BlacklightDeviceType.HCInternal || type == BlacklightDeviceType.HcSrcInternal;
    }
    

    public static bool IsBridgeDeviceType (this BlacklightDeviceType blacklightDeviceType)
    {
      return blacklightDeviceType == BlacklightDeviceType.BlacklightBridge ||
             blacklightDeviceType == BlacklightDeviceType.XLightBridge;
    }
  }


  /// <summary>
  /// Takes the enum value from an existing port mode event and pairs it with the number of the port
  /// it applies to.
  /// </summary>
  public class BlacklightPortModeEventArgs : EnumValueEventArgs <BlacklightPortMode>
  {
    public BlacklightPortModeEventArgs (EnumValueEventArgs<BlacklightPortMode> mode, int portNumber) 
      : base (mode.EnumValue)
    {
      PortNumber = portNumber;
    }


    public int PortNumber { get; }
  }


  public static class BlacklightPortModeExtensiosns
  {
    public static bool IsBridgeMode (this BlacklightPortMode mode)
    {
      return mode == BlacklightPortMode.BlacklightBridge || mode == BlacklightPortMode.XLightBridge;
    }

    public static bool IsConcentratorMode (this BlacklightPortMode mode)
    {
      return mode == BlacklightPortMode.Concentrator;
    }

    /// <summary>
    /// Concentrator and Blacklight bridge count as physical Blacklight ports. XLightBridge is the
    /// only physical X-Light mode, so the two checks never both hold.
    /// </summary>
    public static bool IsPhysicalBlacklightMode (this BlacklightPortMode mode)
    {
      return mode == BlacklightPortMode.Concentrator || mode == BlacklightPortMode.BlacklightBridge;
    }

    public static bool IsPhysicalXLightMode (this BlacklightPortMode mode)
    {
      return mode == BlacklightPortMode.XLightBridge;
    }
    
    /// <summary>
    /// Asserts that a mode is set, then maps the Blacklight-type modes to Blacklight and
    /// XLightBridge to XLight. Any other value throws ArgumentException, including None if the
    /// assert does not stop execution.
    /// </summary>
    public static PhysicalPortMode GetPhysicalPortMode (this BlacklightPortMode blacklightPortMode)
    {
      PriroraAssert.Assert (blacklightPortMode != BlacklightPortMode.None); 

      if (IsPhysicalBlacklightMode (blacklightPortMode))
      {
        return PhysicalPortMode.Blacklight;
      }
      if (IsPhysicalXLightMode (blacklightPortMode))
      {
        return PhysicalPortMode.XLight;
      }

      throw new ArgumentException (string.Format (
        "We don't currently handle enum value BlacklightPortMode.{0}", blacklightPortMode));
    }
  }


  [ProtoContract]
  [DataContract]
  public class Capabilities //Whether an Adc is read only and how many input and outputs it has
  {
    /// <summary>
    /// The field is readonly but is still a data member, so serializers fill it by reflection.
    /// Other code can set it only through the three-argument constructor.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    private readonly bool m_isReadOnly;

    [DataMember]
    [ProtoMember(2)]
    private int m_numInputs;

    [ProtoMember(3)]
    [DataMember]
    private int m_numOutputs;


    public Capabilities (bool isReadOnly, int numInputs, int numOutputs)
    {
      m_isReadOnly = isReadOnly;
      m_numInputs = numInputs;
      m_numOutputs = numOutputs;
    } 

    /// <summary>
    /// Used by the serializers; it leaves read-only false and both counts at zero.
    /// </summary>
    public Capabilities()
    {}


    public bool IsReadOnly
    {
      get { return m_isReadOnly; }
    }

    public int NumInputs
    {
      get { return m_numInputs; }
    }

    public int NumOutputs
    {
      get { return m_numOutputs; }
    }

    public override string ToString()
    {
      return string.Format ("Capabilities[r/o: {0}][inputs: {1}][outputs: {2}]", IsReadOnly, NumInputs, NumOutputs);
    }
  }
}
