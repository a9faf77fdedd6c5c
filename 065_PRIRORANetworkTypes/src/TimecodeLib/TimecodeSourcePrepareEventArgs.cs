namespace PRIRORA.NetworkTypes.TimecodeLib
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Prepares a timecode source control.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TimecodeSourcePrepareEventArgs : PrepareEventArgs
    {
        public TimecodeSourcePrepareEventArgs()
        {
        }
    }
}
