/*
 * Abstract root for file operation requests; include numbers 100 and 101 tell protobuf-net whether
 * a message holds a generic request or a settings request.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    [ProtoContract]
    [DataContract]
    [KnownType(typeof(GenericFileOperationRequest))]
    [KnownType(typeof(SettingsFileOperationRequest))]
    [ProtoInclude(100, typeof(GenericFileOperationRequest))]
    [ProtoInclude(101, typeof(SettingsFileOperationRequest))]
    public abstract class FileOperationRequest
    {
        protected FileOperationRequest()
        {
        }
    }
}
