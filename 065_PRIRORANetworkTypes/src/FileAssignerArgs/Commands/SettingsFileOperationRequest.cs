/*
 * Settings file request bundling a FileOperation, the target file path and client details, all
 * fixed once by the constructor through get-only properties.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    [ProtoContract]
    [DataContract]
    public class SettingsFileOperationRequest : FileOperationRequest
    {
        /// <summary>
        /// No argument is checked; nulls are stored as given.
        /// </summary>
        public SettingsFileOperationRequest(FileOperation operation, string path, string clientDetails)
        {
            SettingsFileOperation = operation;
            OperationFilePath = path;
            SettingsClientDetails = clientDetails;
        }

        public FileOperation SettingsFileOperation { get; }

        public string OperationFilePath { get; }

        public string SettingsClientDetails { get; }
    }
}
