namespace SolraLor
{
    using System;
    using System.Threading;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    /// <summary>
    /// Wraps the mapping store with a shared reader/writer lock and re-raises the store's mapping
    /// events as this object's own. The lock is passed in, so other owners of it are serialized
    /// with this instance.
    /// </summary>
    internal sealed class DialogInvoker : IRegistersAffinities
    {
        /// <summary>
        /// Underlying <see cref="EditorList"/> used to store
        /// <see cref="Address"/> relationship mappings.
        /// </summary>
        private readonly EditorList childHandler;

        /// <summary>
        /// Reader/Writer lock.
        /// </summary>
        private readonly ReaderWriterLockSlim sessionPosition;

        /// <summary>
        /// See the event <see cref="RegisteredAffinity"/>.
        /// </summary>
        private EventHandler<MappingEventArgs > idInstance;

        /// <summary>
        /// See the event <see cref="DeregisteredAffinity"/>.
        /// </summary>
        private EventHandler<MappingEventArgs> userDataAvailable;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogInvoker"/> class.
        /// </summary>
        /// <param name="childHandler">
        /// See <see cref="NetworkOptions"/>.
        /// </param>
        /// <param name="sessionPosition">
        /// Reader/Writer lock.
        /// </param>
        public DialogInvoker(NetworkOptions childHandler, ReaderWriterLockSlim sessionPosition)
            : this(new EditorList(childHandler), sessionPosition)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogInvoker"/> class.
        /// </summary>
        /// <param name="childHandler">
        /// See <see cref="DialogInvoker"/>.
        /// </param>
        /// <param name="sessionPosition">
        /// Reader/Writer lock.
        /// </param>
        public DialogInvoker(DialogInvoker childHandler, ReaderWriterLockSlim sessionPosition)
            : this(new EditorList(childHandler.childHandler), sessionPosition)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogInvoker"/> class.
        /// </summary>
        /// <param name="childHandler">
        /// See <see cref="EditorList"/>.
        /// </param>
        /// <param name="sessionPosition">
        /// Reader/Writer lock.
        /// </param>
        private DialogInvoker(EditorList childHandler, ReaderWriterLockSlim sessionPosition)
        {
            this.sessionPosition = sessionPosition;
            this.childHandler = childHandler;
            // Store events are forwarded through these handlers. They may run while the write lock
            // is held, because they are raised from store changes made inside Register or
            // Deregister.
            this.childHandler.containerInstance += this.DisableNode;
            this.childHandler.nameHandle += this.ChangeMethod;
        }

        /// <summary>
        /// See the method <see cref="AttachAssistant"/>.
        /// </summary>
        bool IRegistersAffinities.Register(Address childHandler, Address sessionPosition)
        {
            this.sessionPosition.EnterWriteLock();
            try
            {
                return this.AttachAssistant(childHandler, sessionPosition);
            }
            finally
            {
                this.sessionPosition.ExitWriteLock();
            }
        }

        /// <summary>
        /// Registers the <see cref="Address"/> pair supplied.
        /// </summary>
        /// <param name="childHandler">
        /// <see cref="Address"/> to map.
        /// </param>
        /// <param name="sessionPosition">
        /// <see cref="Address"/> to map.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if the mapping was created or updated;
        /// otherwise <c>false</c> indicating it has already registered exactly
        /// with that relationship.
        /// </returns>
        internal bool AttachAssistant(Address childHandler, Address sessionPosition)
        {
            // Does no locking of its own, so callers must already hold the write lock.
            return this.childHandler.AttachContext(childHandler, sessionPosition);
        }

        /// <summary>
        /// See the method <see cref="DisconnectServer"/>.
        /// </summary>
        bool IRegistersAffinities.Deregister(Address childHandler)
        {
            this.sessionPosition.EnterWriteLock();
            try
            {
                return this.DisconnectServer(childHandler);
            }
            finally
            {
                this.sessionPosition.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes the <see cref="Address"/> parameter's
        /// all associations with other <see cref="Address"/> in the
        /// collection.
        /// </summary>
        /// <param name="childHandler">
        /// See the <see cref="Address"/> to remove.
        /// </param>
        /// <returns>
        /// <c>true</c> if it is successfully removed; otherwise, <c>false</c>.
        /// This method also returns <c>false</c> if item is not found in the
        /// collection.
        /// </returns>
        internal bool DisconnectServer(Address childHandler)
        {
            // Does no locking of its own, so callers must already hold the write lock.
            return this.childHandler.FindDockingPane(childHandler);
        }

        /// <summary>
        /// Looks up the <see cref="Domain"/> mapped to the <see cref="Address"/>.
        /// </summary>
        public Domain Lookup(Address address)
        {
            this.sessionPosition.EnterReadLock();
            try
            {
                // First look for Address-as-From
                var relationship = this.childHandler.DisableNode(address);
                if (relationship != null && relationship.Address != address)
                {
                    return relationship;
                }

                // next look for Address-as-To
                relationship = this.childHandler.ChangeMethod(address);
                if (relationship != null && relationship.Address != address)
                {
                    return relationship;
                }

                // No mappings found
                return null;
            }
            finally
            {
                this.sessionPosition.ExitReadLock();
            }
        }

        /// <summary>
        /// New <see cref="MappingEventArgs"/>.
        /// </summary>
        public event EventHandler<MappingEventArgs> RegisteredAffinity
        {
            add
            {
                // Lock-free subscribe: the combined delegate is stored only if the field still
                // holds the value it was built from. If another thread changed it in between, the
                // loop retries with the newer value.
                var oldHandler = this.idInstance;
                EventHandler<MappingEventArgs> assumedValue;
                do
                {
                    assumedValue = oldHandler;
                    var newHandler =
                        (EventHandler<MappingEventArgs>)Delegate.Combine(assumedValue, value);
                    oldHandler = Interlocked.CompareExchange(ref this.idInstance, newHandler, assumedValue);
                } while (oldHandler != assumedValue);
            }

            remove
            {
                // Same compare-and-swap retry as add. Removing a handler that is not subscribed
                // leaves the list unchanged.
                var oldHandler = this.idInstance;
                EventHandler<MappingEventArgs> assumedValue;
                do
                {
                    assumedValue = oldHandler;
                    var newHandler =
                       (EventHandler<MappingEventArgs>)Delegate.Remove(assumedValue, value);
                    oldHandler = Interlocked.CompareExchange(ref this.idInstance, newHandler, assumedValue);
                } while (oldHandler != assumedValue);
            }
        }

        /// <summary>
        /// New <see cref="Address"/> has been mapped to an existing
        /// <see cref="Address"/> with a registered
        /// domain association.
        /// </summary>
        /// <param name="e">
        /// See <see cref="MappingEventArgs"/>.
        /// </param>
        private void AttachContext(MappingEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            var handler = this.idInstance;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Previously mapped <see cref="Address"/> has been 
        /// unmapped from all exiting <see cref="Address"/>es.
        /// </summary>
        public event EventHandler<MappingEventArgs> DeregisteredAffinity
        {
            add
            {
                var oldHandler = this.userDataAvailable;
                EventHandler<MappingEventArgs> assumedValue;
                do
                {
                    assumedValue = oldHandler;
                    var newHandler =
                        (EventHandler<MappingEventArgs>)Delegate.Combine(assumedValue, value);
                    oldHandler = Interlocked.CompareExchange(ref this.userDataAvailable, newHandler, assumedValue);
                } while (oldHandler != assumedValue);
            }

            remove
            {
                var oldHandler = this.userDataAvailable;
                EventHandler<MappingEventArgs> assumedValue;
                do
                {
                    assumedValue = oldHandler;
                    var newHandler =
                       (EventHandler<MappingEventArgs>)Delegate.Remove(assumedValue, value);
                    oldHandler = Interlocked.CompareExchange(ref this.userDataAvailable, newHandler, assumedValue);
                } while (oldHandler != assumedValue);
            }
        }

        /// <summary>
        /// Mapped <see cref="Address"/> has been removed from the
        /// mapping collection.
        /// </summary>
        /// <param name="e">
        /// See <see cref="MappingEventArgs"/>.
        /// </param>
        private void CloseConfig(MappingEventArgs e)
        {
            // The handler is copied to a local first, for the same reason as in AttachContext.
            var handler = this.userDataAvailable;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void DisableNode(object childHandler, MappingEventArgs sessionPosition)
        {
            this.AttachContext(sessionPosition);
        }

        private void ChangeMethod(object childHandler, MappingEventArgs sessionPosition)
        {
            this.CloseConfig(sessionPosition);
        }
    }
}
