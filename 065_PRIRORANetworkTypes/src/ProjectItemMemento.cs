using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Base of the data a project item saves; each item subclasses it with its own data members.
    /// </summary>
    [DataContract]
    public abstract class ProjectMemento
    {
    }

    /// <summary>
    /// The container an <see cref="IProjectItem"/> fills on Save and reads on Load: the item's
    /// memento together with the item's name, file name, data version and unsaved state.
    /// </summary>
    [DataContract]
    public class ProjectItemMemento
    {
        public ProjectItemMemento(ProjectMemento memento, string name, string fileName, int dataMajorVersion, int dataMinorVersion, bool unsavedData)
        {
            Memento = memento;
            Name = name;
            FileName = fileName;
            DataMajorVersion = dataMajorVersion;
            DataMinorVersion = dataMinorVersion;
            UnsavedData = unsavedData;
        }

        [DataMember]
        public ProjectMemento Memento { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string FileName { get; private set; }

        [DataMember]
        public int DataMajorVersion { get; private set; }

        [DataMember]
        public int DataMinorVersion { get; private set; }

        [DataMember]
        public bool UnsavedData { get; private set; }
    }

    /// <summary>
    /// The status of one project item, as <see cref="IProjectClient.GetAllProjectItemsStatus"/>
    /// reports it.
    /// </summary>
    public class ItemStatusData
    {
        public ItemStatusData(string projectItemName, ModificationStatus status)
        {
            ProjectItemName = projectItemName;
            Status = status;
        }

        public string ProjectItemName { get; private set; }

        public ModificationStatus Status { get; private set; }
    }

    /// <summary>
    /// Raised through <see cref="IProjectClient.CommandModeChanged"/> with the new mode.
    /// </summary>
    public class CommandModeChangedEventArgs : EventArgs
    {
        public CommandModeChangedEventArgs(CommandMode newMode)
        {
            NewMode = newMode;
        }

        public CommandMode NewMode { get; private set; }
    }
}
