/*
 * Wraps one file operation request for transport; Request is serialized polymorphically, so the
 * base's includes decide which concrete request comes back.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    [ProtoContract]
    [DataContract]
    public class FileOperationRequestValueEventArgs : ValueEventArgs
    {
        public FileOperationRequestValueEventArgs()
        {
        }

        public FileOperationRequestValueEventArgs(FileOperationRequest request)
        {
            Request = request;
        }

        /// <summary>
        /// Private setter: only the constructor or a serializer sets it.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public FileOperationRequest Request { get; private set; }
    }
}
