using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Connectivity
{
  /// <summary>
  /// Variant of SlotAssignmentCommand that is also parameterized with slot information
  /// </summary>
  [ProtoContract]
  [DataContract]
  public class ServerToClientSlotAssignmentValueEventArgs : ValueEventArgs
  {
    /// <param name="slotNumber">which assignment slot number is next</param>
    public ServerToClientSlotAssignmentValueEventArgs(SlotAssignmentCommand assignment, int slotNumber)
    {
      // Both properties have private setters, so they are set only here or by deserialisation.
      SlotNumber = slotNumber;
      SlotAssignmentCommand = assignment;
    }

    /// <summary>
    /// Parameterless constructor is needed by the serialisers.
    /// </summary>
    public ServerToClientSlotAssignmentValueEventArgs()
    {

    }

    // Command for assigning a channel to an available remote slot at the client

    [ProtoMember(1)]
    [DataMember]
    public SlotAssignmentCommand SlotAssignmentCommand { get; private set; }

    /// <summary>
    /// Which slot at the client 
    /// </summary>
    [ProtoMember(2)]
    [DataMember]
    public int SlotNumber { get; private set; }
  }
}
