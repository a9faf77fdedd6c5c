using System.Runtime.Serialization;

using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor
{
  /// <summary>
  /// Serializable capture of the net table, permissions, global tags and labelling systems taken
  /// together.
  /// </summary>
  [DataContract]
  public class Snapshot
  {
    /// <summary>
    /// The DataContractSerializer builds instances without running constructors, so this stays
    /// empty and private.
    /// </summary>
    private Snapshot()
    {
      // This constructor is required to allow the DataContractSerializer to create the class without calling the ctor
      // defined below.
    }

    internal Snapshot(NetTable netTable, Permission[] permissions, GlobalTag[] globalTags, LabellingSystem[] labellingSystems)
    {
      NetTable = netTable;
      Permissions = permissions;
      GlobalTags = globalTags;
      LabellingSystems = labellingSystems;
    }

    /// <summary>
    /// The Order values fix the element sequence in the serialized form; changing them alters the
    /// stored layout.
    /// </summary>
    [DataMember(Order = 1)]
    internal NetTable NetTable { get; set; }

    [DataMember(Order = 2)]
    internal Permission[] Permissions { get; set; }

    [DataMember(Order = 3)]
    internal GlobalTag[] GlobalTags { get; set; }

    [DataMember(Order = 4)]
    internal LabellingSystem[] LabellingSystems { get; set; }
  }
}
