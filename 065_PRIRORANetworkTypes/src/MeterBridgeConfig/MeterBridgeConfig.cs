/*
 * Describes meter-bridge grid slots by row, column and span, in a form that protobuf, DataContract
 * and XmlSerializer can all handle. SlotConfig is the abstract base, and its ProtoInclude and
 * XmlInclude attributes let a slot reference hold subclasses such as PathMeterSlotConfig.
 * MeterSlotConfig repeats the same layout fields as a standalone class. Source regularity is
 * exposed both as an enum for the binary formats and as a string for the XML attribute.
 * SpanDisplayItem is an immutable column-by-row span value with value equality.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
  [DataContract]
  [ProtoContract]
  public class PathMeterSlotConfig : SlotConfig
  {
    public PathMeterSlotConfig()
    {
    }

    /// <summary>
    /// Spans default to 1, and the source defaults to NotSet with regular 0. A call with only row
    /// and column therefore gives a 1x1 slot with no source.
    /// </summary>
    public PathMeterSlotConfig (
      int row,
      int column,
      int rowSpan = 1,
      int columnSpan = 1,
      AssignerRegularity sourceRegularity = AssignerRegularity.NotSet,
      int sourceRegular = 0)
    {
      Row = row;
      Column = column;
      RowSpan = rowSpan;
      ColumnSpan = columnSpan;
      SourceRegularity = sourceRegularity;
      SourceRegular = sourceRegular;
    }

    [ProtoMember(1)]
    [DataMember]
    [XmlIgnore]
    public AssignerRegularity SourceRegularity { get; set; }

    /// <summary>
    /// XML reads and writes the enum through this string. Enum.Parse needs an exact, case-sensitive
    /// member name and throws on an unknown or null string. The string is also a proto and data
    /// member, so those formats carry the value twice.
    /// </summary>
    [ProtoMember(2)]
    [DataMember]
    [XmlAttribute("SourceRegularity")]
    public string SourceRegularityString
    {
      get {
        return SourceRegularity.ToString();
      }
      set {
        SourceRegularity = (AssignerRegularity)Enum.Parse (typeof (AssignerRegularity), value);
      }
    }

    [ProtoMember(3)]
    [DataMember]
    [XmlAttribute]
    public int SourceRegular { get; set; }
  }


  [ProtoContract]
  [DataContract]
  [Serializable]
  public class MeterSlotConfig
  {
    public MeterSlotConfig()
    {
    }

    public MeterSlotConfig (
      int row,
      int column,
      int rowSpan = 1,
      int columnSpan = 1,
      AssignerRegularity sourceRegularity = AssignerRegularity.NotSet,
      int sourceRegular = 0)
    {
      Row = row;
      Column = column;
      RowSpan = rowSpan;
      ColumnSpan = columnSpan;
      SourceRegularity = sourceRegularity;
      SourceRegular = sourceRegular;
    }

    [ProtoMember(1)]
    [DataMember]
    [XmlAttribute]
    public int Row { get; set; }

    [ProtoMember(2)]
    [DataMember]
    [XmlAttribute]
    public int Column { get; set; }

    [ProtoMember(3)]
    [DataMember]
    [XmlAttribute]
    public int RowSpan { get; set; }

    [ProtoMember(4)]
    [DataMember]
    [XmlAttribute]
    public int ColumnSpan { get; set; }

    [ProtoMember(5)]
    [DataMember]
    [XmlIgnore]
    public AssignerRegularity SourceRegularity { get; set; }

    /// <summary>
    /// Follows the same string round trip as in PathMeterSlotConfig, and throws on the same kinds
    /// of input.
    /// </summary>
    [ProtoMember (6)]
    [DataMember]
    [XmlAttribute("SourceRegularity")]
    public string SourceRegularityString
    {
      get {
        return SourceRegularity.ToString();
      }
      set {
        SourceRegularity = (AssignerRegularity)Enum.Parse (typeof (AssignerRegularity), value);
      }
    }

    [ProtoMember(7)]
    [DataMember]
    [XmlAttribute]
    public int SourceRegular { get; set; }
  }


  /// <summary>
  /// Tags 100 and 101 identify the subclass on the protobuf wire, so they have to stay the same for
  /// data already stored or exchanged.
  /// </summary>
  [Serializable]
  [ProtoInclude(101, typeof(FxSlotConfig))]
  [ProtoInclude(100, typeof(PathMeterSlotConfig))]
  [XmlInclude(typeof(PathMeterSlotConfig))]
  [XmlInclude(typeof(FxSlotConfig))]
  [ProtoContract]
  [DataContract]
  public abstract class SlotConfig
  {
    protected SlotConfig()
    {
    }

    [ProtoMember(1)]
    [DataMember]
    [XmlAttribute]
    public int Row { get; set; }

    [ProtoMember(2)]
    [DataMember]
    [XmlAttribute]
    public int Column { get; set; }

    [ProtoMember(3)]
    [DataMember]
    [XmlAttribute]
    public int RowSpan { get; set; }

    [ProtoMember(4)]
    [DataMember]
    [XmlAttribute]
    public int ColumnSpan { get; set; }
  }


  public struct SpanDisplayItem : IEquatable<SpanDisplayItem>
  {
    public const int DefaultColumnSpan = 1;
    public const int DefaultRowSpan = 1;

    public SpanDisplayItem (int columnSpan = DefaultColumnSpan, int rowSpan = DefaultRowSpan)
    {
      ColumnSpan = columnSpan;
      RowSpan = rowSpan;
    }

    /// <summary>
    /// Gives 1 x 1. In contrast, default(SpanDisplayItem) and new SpanDisplayItem() with no
    /// arguments give 0 x 0, because they do not use the constructor's optional values.
    /// </summary>
    public static SpanDisplayItem Default
    {
      get { return new SpanDisplayItem (DefaultColumnSpan, DefaultRowSpan); }
    }


    public int ColumnSpan { get; }
    public int RowSpan { get; }


    /// <summary>
    /// Column span comes first, so ColumnSpan 2 and RowSpan 3 print "2 x 3".
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      return sb.Append (ColumnSpan).Append (" x ").Append (RowSpan).ToString();
    }

    public static bool operator == (SpanDisplayItem left, SpanDisplayItem right)
    {
      if ((object)left == null)
      {
        return (object)right == null;
      }
      return left.Equals (right);
    }

    public static bool operator != (SpanDisplayItem left, SpanDisplayItem right)
    {
      return ! (left == right);
    }

    public bool Equals (SpanDisplayItem other)
    {
      return other.ColumnSpan == ColumnSpan &&
             other.RowSpan == RowSpan;
    }

    public override bool Equals (object obj)
    {
      if (obj == null) {return false;}

      // Casting with as to the nullable type gives no value for any other type, so such an object
      // compares as unequal.
      var sdi = obj as SpanDisplayItem? ;
      return sdi.HasValue && Equals (sdi.Value);
    }

    public override int GetHashCode()
    {
      // unchecked lets the multiply-add wrap on overflow instead of throwing in a checked build.
      unchecked
      {
        var hashCode = -1321314166;
        hashCode = hashCode * -1521134295 + ColumnSpan.GetHashCode();
        hashCode = hashCode * -1521134295 + RowSpan.GetHashCode();
        return hashCode;
      }
    }
  }
}
