/*
 * Extends NetEntity with a typed network ID and raises one typed event for each kind of change.
 * Each Handle*Changed override first calls the base handler, which raises SerializedDataChanged,
 * and then raises NetworkStatusChanged, TagsChanged or LayersChanged. Each event carries NetID and
 * the current value. Dispose clears these three subscriptions before the base clears
 * SerializedDataChanged.
 */
using System;
using System.Runtime.Serialization;

using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;


namespace PRIRORA.SolraLor
{
    [DataContract]
    public abstract class NetEntity<TId> : NetEntity where TId : struct
    {
        protected NetEntity()
        {
        }

        protected NetEntity(NetEntity<TId> other) : base(other)
        {
            PriroraAssert.Assert(other != null);
        }

        /// <summary>
        /// Read again each time an event is raised, so every event carries the ID at the moment it
        /// fires.
        /// </summary>
        public abstract TId NetID { get; }

        #region Handling of events

        protected override void HandleNetStatusChanged()
        {
            base.HandleNetStatusChanged();

            OnNetStatusChanged();
        }

        public event EventHandler<NetworkStatusEventArgs<TId>> NetworkStatusChanged;

        void OnNetStatusChanged()
        {
            // Copying the delegate first means an unsubscribe after the null check cannot leave a
            // null delegate to invoke.
            var handler = this.NetworkStatusChanged;

            if (handler != null)
            {
                handler(this, new NetworkStatusEventArgs<TId>(this.NetID, this.NetStatus));
            }
        }

        protected override void HandleTagsChanged()
        {
            base.HandleTagsChanged();

            OnTagsChanged();
        }

        public event EventHandler<TagsEventArgs<TId>> TagsChanged;

        void OnTagsChanged()
        {
            var handler = this.TagsChanged;

            if (handler != null)
            {
                // Tags returns a fresh array copy, or null once the entity has no tags left.
                handler(this, new TagsEventArgs<TId>(this.NetID, this.Tags));
            }
        }

        protected override void HandleLayersChanged()
        {
            base.HandleLayersChanged();

            OnLayersChanged();
        }

        public event EventHandler<LayersEventArgs<TId>> LayersChanged;

        void OnLayersChanged()
        {
            var handler = this.LayersChanged;

            if (handler != null)
            {
                handler(this, new LayersEventArgs<TId>(this.NetID, this.Layers));
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Clear all event subscriptions
                    NetworkStatusChanged = null;
                    TagsChanged = null;
                    LayersChanged = null;
                }
            }
            finally
            {
                // Runs in finally, so SerializedDataChanged is still cleared even if clearing the
                // typed events throws.
                base.Dispose(disposing);
            }

        }
    }
}
