/*
 * Defines work requests that each make one call on an IProjectClient, along with the data elements
 * they pass. Every request gives the proxy tag name to its base constructor. Requests that act on
 * one named item store that name in InputData as a WorkElementStringData, and they keep modes in
 * [DataMember] fields so the modes travel with the serialized request. DoTheClientWork reads
 * InputData, calls the client, and adds any result to OutputData as a WorkElementData subclass.
 * The check and load requests turn a client InvalidDataException into a
 * WorkRequestInvalidOperationException that keeps the message and holds the original as its inner
 * exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;

namespace PRIRORA.NetworkTypes.DirectData
{
    [DataContract]
    public class ClientCheckDataVersionWorkRequest : ClientWorkRequestEventArgs
    {
        public ClientCheckDataVersionWorkRequest(string proxyTagName) : base(proxyTagName)
        {
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            try
            {
                // OfType skips null entries and any element that is not ProjectItemData, so
                // unrelated input is ignored rather than failing a cast.
                var inputDataList = InputData.OfType<ProjectItemData>().ToList();

                // Items are checked in list order, and the first one that throws stops the loop,
                // so later items are left unchecked.
                foreach (var el in inputDataList)
                {
                    client.CheckProjectItemDataVersion(el.ItemName, el.Data);
                }
            }
            catch (InvalidDataException ex)
            {
                throw new WorkRequestInvalidOperationException(ex.Message, ex);
            }
        }
    }

    [DataContract]
    public class ClientClearWorkRequest : ClientWorkRequestEventArgs
    {
        public ClientClearWorkRequest(string itemName, string proxyTagName) : base(proxyTagName)
        {
            InputData.Add(new WorkElementStringData { StringData = itemName });
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            // Relies on the constructor having put the item name first in InputData; if that
            // element is missing or of another type, the as-cast yields null and the next line
            // throws.
            var inputName = InputData.FirstOrDefault() as WorkElementStringData;
            string itemName = inputName.StringData;

            client.ClearProjectItem(itemName);
        }
    }

    [DataContract]
    public class ClientGetProjectItemsWorkRequest : ClientWorkRequestEventArgs
    {
        public ClientGetProjectItemsWorkRequest(string proxyTagName) : base(proxyTagName)
        {
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            ProjectItemsNameData data = new ProjectItemsNameData();

            // ToList is required because ProjectItemNames is a List<string>, and it also fixes the
            // names as they are at call time.
            data.ProjectItemNames = client.GetPermanentProjectItemsNames().ToList();
            OutputData.Add(data);
        }
    }

    [DataContract]
    public class ClientGetItemsStatusWorkRequest : ClientWorkRequestEventArgs
    {
        public ClientGetItemsStatusWorkRequest(string proxyTagName, ItemsGetMode mode) : base(proxyTagName)
        {
            m_mergeMode = mode;
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            // The merge flag is true only for ItemsGetMode.MergeRequests; every other mode asks
            // for unmerged status.
            var results = client.GetAllProjectItemsStatus(m_mergeMode == ItemsGetMode.MergeRequests);

            // Each status has its ClientName replaced with this proxy's tag name before it is
            // added to the output, whatever the client set there.
            results.ToList().ForEach(el =>
            {
                el.ClientName = ProxyClientTagName;
                OutputData.Add(el);
            });
        }

        [DataMember] private ItemsGetMode m_mergeMode;
    }

    [DataContract]
    public class ProjectItemStatusData : WorkElementData
    {
        /// <summary>
        /// Only ClientName has a public setter, which lets the status request restamp it; the other
        /// three are set here or by deserialization.
        /// </summary>
        public ProjectItemStatusData(string clientName, string itemName, ProjectItemType type, ModificationStatus status)
        {
            ClientName = clientName;
            ItemName = itemName;
            ModStatus = status;
            ItemType = type;
        }

        [DataMember] public string ClientName { get; set; }

        [DataMember] public string ItemName { get; private set; }

        [DataMember] public ProjectItemType ItemType { get; private set; }

        [DataMember] public ModificationStatus ModStatus { get; private set; }

        /// <summary>
        /// Client "A", item "B" gives "A : B =&gt; " followed by the status value.
        /// </summary>
        public override string ToString()
        {
            return ClientName + " : " + ItemName + " => " + ModStatus;
        }
    }

    [DataContract]
    public class ClientCommandModeWorkRequest : ClientWorkRequestEventArgs
    {
        public ClientCommandModeWorkRequest(string proxyTagName, CommandMode newMode)
            : base(proxyTagName)
        {
            m_newMode = newMode;
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            client.NotifyCommandModeChange(m_newMode);
        }

        [DataMember] private CommandMode m_newMode;
    }

    [DataContract]
    public class ClientLoadWorkRequest : ClientWorkRequestEventArgs
    {
        public ClientLoadWorkRequest(string proxyTagName) : base(proxyTagName)
        {
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            // Data Input CONTRACT: ProjectItemData item
            ProjectItemData item = InputData.FirstOrDefault() as ProjectItemData;

            // Nothing in this class adds input, so the caller must place a ProjectItemData first
            // in InputData; a missing or other-typed element leaves item null.
            try
            {
                client.LoadProjectItem(item.ItemName, item.Data);
            }
            catch (InvalidDataException ex)
            {
                throw new WorkRequestInvalidOperationException(ex.Message, ex);
            }
        }
    }

    [DataContract]
    public class ClientSaveWorkRequest : ClientWorkRequestEventArgs
    {
        /// <summary>
        /// Although readonly, the field carries [DataMember], so the serializer still restores the
        /// chosen mode.
        /// </summary>
        [DataMember] private readonly SaveRequestDataMode m_dataMode;

        public ClientSaveWorkRequest(string itemName, string proxyTagName, SaveRequestDataMode mode)
            : base(proxyTagName)
        {
            m_dataMode = mode;
            InputData.Add(new WorkElementStringData { StringData = itemName });
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            // Same precondition as the clear request: the item name must be the first input
            // element.
            var itemNameInput = InputData.FirstOrDefault() as WorkElementStringData;
            string itemName = itemNameInput.StringData;

            // Data Output CONTRACT: byte[] bytes	
            byte[] output = client.SaveProjectItem(itemName, m_dataMode);

            // only make an output if client made something
            if (output != null)
            {
                // A null result adds nothing, so an empty OutputData means the client returned no
                // data; the element is built from the proxy tag name and the bytes.
                OutputData.Add(new ProjectItemData(ProxyClientTagName, output));
            }
        }
    }

    [DataContract]
    public class ClientStatusEventArgs : DirectDataEventArgs
    {
        [DataMember] public ClientState State { get; set; }
    }

    [DataContract]
    public class ClientWaitForLoadCompletionWorkrequest : ClientWorkRequestEventArgs
    {
        public ClientWaitForLoadCompletionWorkrequest(string itemName, string proxyTagName) : base(proxyTagName)
        {
            InputData.Add(new WorkElementStringData { StringData = itemName });
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            var inputName = InputData.FirstOrDefault() as WorkElementStringData;
            string itemName = inputName.StringData;

            // The unsaved flag is cleared only after WaitForLoadCompletion returns; swapping the
            // two calls would clear it before the load has finished.
            client.WaitForLoadCompletion(itemName);
            client.ClearUnsavedStatusFlag(itemName);
        }
    }

    public class ClientWorkErrorEventArgs : DirectDataEventArgs
    {
        public int RequestId { get; set; }
        public string ErrorString { get; set; }
    }

    [DataContract]
    public class ProjectItemsNameData : WorkElementData
    {
        [DataMember] public List<string> ProjectItemNames { get; set; }

        public override string ToString()
        {
            // A null list prints "null", an empty list prints an empty string, and a list of "a"
            // and "b" prints "a,b".
            if (ProjectItemNames == null)
            {
                return "null";
            }
            return string.Join(",", ProjectItemNames);
        }
    }

    [DataContract]
    public class WorkElementStringData : WorkElementData
    {
        [DataMember] public string StringData { get; set; }

        public override string ToString()
        {
            // Returns StringData unchanged, which may be null.
            return StringData;
        }
    }
}
