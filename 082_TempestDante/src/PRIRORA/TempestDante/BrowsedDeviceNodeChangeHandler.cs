using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using DanteBrowsedDevice = DanteFacade.Browsing.Device;
using Channel = DanteFacade.Browsing.Channel;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// Batches changes to the nodes of remote Dante network devices and signals observers on batch completion.
    /// </summary>
    public sealed class BrowsedDeviceNodeChangeHandler : IDisposable
    {
        #region Construction and Tear-down

        /// <summary>
        /// Instances of this type are default constructible.
        /// </summary>
        public BrowsedDeviceNodeChangeHandler()
        {
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the name of this instance.
        /// Used for trace logging.
        /// </summary>
        public string
            Name
        {
            get { return m_name; }

            set
            {
                // Skipping equal names avoids renaming the batcher needlessly.
                if (m_name == value) return;

                m_name = value;

                // The batcher is read from the field, not the property, so setting a name never
                // creates a batcher; a batcher created later picks up the name at construction.
                var nodeChangeBatcher = m_nodeChangeBatcher;

                if (null != nodeChangeBatcher)
                    nodeChangeBatcher.Name = Name;
            }
        }

        /// <summary>
        /// Gets or sets the trace source for this instance.
        /// </summary>
        public SeverityTraceSource Trace { get { return m_trace; } set { m_trace = value; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Created lazily on first node change so it uses the Name and Trace set before then;
        /// changes to Trace afterwards do not reach an existing batcher.
        /// </summary>
        private Batcher<NodeSpecification>
            NodeChangeBatcher
        {
            get
            {
                // Changes are grouped over a window of 250 before HandleBatch runs, so a burst of
                // node events yields one set of notifications. Creation is not locked, so
                // concurrent first calls could each build a batcher.
                return
                    m_nodeChangeBatcher ??
                    (m_nodeChangeBatcher = new Batcher<NodeSpecification>(Name, Trace, HandleBatch, 250));
            }
        }

        /// <summary>
        /// Notifies this class of the detection of a new node.
        /// </summary>
        /// <param name="node">Updated information for the new node.</param>
        public void HandleNodeDetected(NodeSpecification node)
        {
            // Detected and modified nodes share one batch; HandleBatch treats them alike.
            NodeChangeBatcher.AddData(node);
        }

        /// <summary>
        /// Notifies this class of changes to a detected node.
        /// </summary>
        /// <param name="node">Updated information for the detected node.</param>
        public void HandleNodeModified(NodeSpecification node)
        {
            NodeChangeBatcher.AddData(node);
        }

        /// <summary>
        /// Notifies this class of a node that has been removed.
        /// </summary>
        /// <param name="node">Last known information for the removed node.</param>
        public void HandleNodeRemoved(NodeSpecification node)
        {
            // Removals bypass the batcher and notify at once. A removed node with no channel
            // describes a device, so it raises DeviceChanged.
            if (null == node.Channel)
            {
                OnDevicesChanged();
                return;
            }
            // If the node is/was a device or an ethernet port of the specified channel, it
            // has been removed and the channel now has fewer connections.
            // If not a device then it is a device channel and has not just been removed.
            // It may be being moved from one device to another so may no longer exist.
            if (null != node.Label) OnChannelsLabelsChanged(node.Channel);
            else OnChannelLabelsChanged();
        }

        /// <summary>
        /// One batch can raise all three kinds of event; each check looks at the whole batch
        /// independently.
        /// </summary>
        private void HandleBatch(NodeSpecification[] batch)
        {
            // A node without a channel describes a device, so any such node means the device set
            // changed.
            if (batch.Any(HasNoChannel))
                OnDevicesChanged();

            // A node without a label is a channel-level change, raised once however many such
            // nodes the batch holds.
            if (batch.Any(HasNoLabel))
                OnChannelLabelsChanged();

            // Grouping by channel raises one event per channel, e.g. three labelled nodes on two
            // channels give two events. Labelled nodes with a null channel group under a null key
            // and raise an event with a null channel.
            var channelsWithModifiedLabels =
                batch.Where(HasLabel).GroupBy(GetChannel)
                                   .Select(GetGroupChannel).ToArray();

            // Empty result means no labelled nodes in the batch.
            if (channelsWithModifiedLabels.Length <= 0) return;

            foreach (var channel in channelsWithModifiedLabels)
                OnChannelsLabelsChanged(channel);
        }

        #endregion Methods

        #region Events
        /// <summary>
        /// Notify that information for any device has changed.
        /// This event will be called when a device is added or removed.
        /// </summary>
        public event EventHandler
            DeviceChanged;

        private void
            OnDevicesChanged()
        {
            EventHandler handler = DeviceChanged;

            if (null != handler)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notify that a device channel count has changed.
        /// </summary>
        public event EventHandler
            ChannelsChanged;

        private void
            OnChannelLabelsChanged()
        {
            EventHandler handler = ChannelsChanged;

            if (null != handler)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notifies that a device channel's, or any valid subset thereof, connections may have changed.
        /// For example, if a connections label or type has changed.
        /// </summary>
        public event EventHandler
            <BrowsedChannelEventArgs>
            LabelsOfChannelChanged;

        private void
            OnChannelsLabelsChanged(Channel channel)
        {
            EventHandler<BrowsedChannelEventArgs> handler = LabelsOfChannelChanged;

            if (null != handler)
                handler(this, new BrowsedChannelEventArgs(channel));
        }

        #endregion Events

        #region Interface: IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <exception name="Exception">Other derived exceptions may be thrown.</exception>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clearing the events drops all subscribers so they are not kept alive by this instance;
        /// the batcher is not disposed here.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                DeviceChanged = null;
                ChannelsChanged = null;
                LabelsOfChannelChanged = null;
            }
        }

        #endregion Interface: IDisposable

        #region Lambdas

        private static bool HasNoChannel(NodeSpecification entry)
        {
            return entry.Channel == null;
        }

        private static bool HasNoLabel(NodeSpecification entry)
        {
            return entry.Label == null;
        }

        private static bool HasLabel(NodeSpecification entry)
        {
            return entry.Label != null;
        }

        private static Channel GetChannel(NodeSpecification entry)
        {
            return entry.Channel;
        }

        private static Channel GetGroupChannel(
                System.Linq.IGrouping<Channel, NodeSpecification> channel
            )
        {
            return channel.Key;
        }

        #endregion Lambdas

        #region Private Fields

        private Batcher<NodeSpecification> m_nodeChangeBatcher = null;

        private string m_name = string.Empty;

        private SeverityTraceSource m_trace = null;
        #endregion Private Fields
    }
}
