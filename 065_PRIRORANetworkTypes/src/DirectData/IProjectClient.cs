/*
 * Declares what a project client exposes for registering project items and moving their data as
 * bytes. Each item is added with a default MementoSerializationScheme. DataContract-LZ4 or
 * protobuf setups can then be attached per item, with separate calls for indexed items. Save,
 * load, version check, wait and clear calls name the item they act on, while readiness and
 * command-mode changes are reported through events.
 */
using System;
using System.Collections.Generic;

using ProtoBuf.Meta;

namespace PRIRORA.NetworkTypes.DirectData
{
    public interface IProjectClient
    {
        bool ReadyForLoadOrSave { get; }
        event EventHandler StateChanged;
        event EventHandler<CommandModeChangedEventArgs> CommandModeChanged;
        void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme);
        void RequestAddIndexedProjectItem(IProjectItem indexedItem);
        void RequestRemoveIndexedProjectItem(IProjectItem indexedItem);
        void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes);
        void AddProtoBufSerialization(IProjectItem item, RuntimeTypeModel typeData);
        void SetIndexedItemDefaultSerializationScheme(IProjectItem item, MementoSerializationScheme scheme);
        void AddIndexedItemDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes);
        void AddIndexedItemProtoBufSerialization(IProjectItem item, RuntimeTypeModel typeData);
        IEnumerable<string> GetPermanentProjectItemsNames();
        /// <summary>
        /// Returns one status entry per item; the bool chooses whether merge requests are included.
        /// </summary>
        IEnumerable<ProjectItemStatusData> GetAllProjectItemsStatus(bool mergeRequests);
        bool GetUnsavedStatus(string projectItemName);
        void ClearUnsavedStatusFlag(string projectItemName);
        /// <summary>
        /// Returns the item's data as bytes; saveMode picks SaveData, SaveOnlyChangedData or
        /// CopyData.
        /// </summary>
        byte[] SaveProjectItem(string projectItemName, SaveRequestDataMode saveMode);
        void LoadProjectItem(string projectItemName, byte[] dataBytes);
        void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes);
        void WaitForLoadCompletion(string projectItemName);
        void ClearProjectItem(string projectItemName);
        void NotifyCommandModeChange(CommandMode newMode);
        /// <summary>
        /// The callback maps a data major version to the scheme that item should use.
        /// </summary>
        void RegisterItemSerializationSchemeCallback(IProjectItem item, SerializationSchemeDelegate callback);
    }
}
