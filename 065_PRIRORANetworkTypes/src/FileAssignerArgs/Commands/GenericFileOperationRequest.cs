using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    /// <summary>
    /// Request whose operation and its two arguments are sent as free-form strings, with
    /// interpretation left to the receiver.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class GenericFileOperationRequest : FileOperationRequest
    {
        /// <summary>
        /// Default Cons
        /// </summary>
        public GenericFileOperationRequest()
        {
        }

        /// <summary>
        /// Operation to perform.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string OperationStr { get; set; }

        /// <summary>
        /// First operation parameter.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string FirstParameter { get; set; }

        /// <summary>
        /// Second operation parameter.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string SecondParameter { get; set; }
    }
}
