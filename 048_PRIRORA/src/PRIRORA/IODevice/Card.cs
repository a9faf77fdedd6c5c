namespace PRIRORA.IODevice
{
    using System;
    using System.Diagnostics;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    ///<summary>Basic audio device, base class for all devices. A device is anything that has
    ///inputs and/or outputs.</summary>
    public abstract class Card : HardwareObject
    {
        /// <summary>
        /// Backing field for <c>GlobalIndex</c> property.
        /// </summary>
        private int GlobalIndexBackingField;

        ///<summary>Global index of the device, to be used by the software in case
        ///there are multiple devices with the same name.</summary>
        public int GlobalIndex
        {
            get => GlobalIndexBackingField;
            set => GlobalIndexBackingField = value;
        }

        /// <summary>
        /// Backing field for <c>Name</c> property.
        /// </summary>
        private string NameBackingField = string.Empty;

        /// <summary>
        /// Setting null fails the assertion; setting an equal value raises no event, so NameChanged
        /// fires only on a real change.
        /// </summary>
        public virtual string Name
        {
            get => NameBackingField;
            set
            {
                PriroraAssert.Assert(value != null, "value != null");

                // The old name is captured before the field is overwritten, so the handler
                // receives both the old and the new value.
                if (NameBackingField != value)
                {
                    var oldName = NameBackingField;
                    NameBackingField = value;
                    HandleNameChanged(oldName);
                }
            }
        }

        /// <summary>
        /// NOTE: Called *after* the property was modified.
        /// </summary>
        protected virtual void HandleNameChanged(string oldName)
        {
            OnNameChanged(new NameChangedEventArgs(oldName, Name));
        }

        /// <summary>
        /// Backing field and syncrhonization object for <c>IsActive</c> property.
        /// </summary>
        private readonly object isActiveSyncObject = new object();
        private bool isActiveBackingField;

        public virtual bool IsActive
        {
            get => isActiveBackingField;
            // The compare-and-set happens under the lock, so only one of two concurrent writers of
            // the same value sees a change.
            set
            {
                /* ensure consistency in case value is changed concurrently */
                lock (isActiveSyncObject)
                {
                    if (isActiveBackingField == value)
                    {
                        /* same value, no action */
                        return;
                    }

                    isActiveBackingField = value;
                }

                // The handler runs outside the lock, so subscribers never execute while the lock
                // is held, but the order of events from concurrent writers is not fixed.
                HandleIsActiveChanged();
            }
        }

        protected virtual void HandleIsActiveChanged()
        {
            OnIsActiveChanged();
        }

        public event EventHandler<NameChangedEventArgs> NameChanged;

        protected void OnNameChanged(NameChangedEventArgs args)
        {
            NameChanged?.Invoke(this, args);
        }

        public event EventHandler IsActiveChanged;

        protected void OnIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            // For example "Mic 2 [GID: 3][active]".
            return string.Format("{0} [GID: {1}][{2}]", Name, GlobalIndex, IsActive ? "active" : "inactive");
        }

        /// <summary>
        /// Only NameChanged subscribers are dropped here; IsActiveChanged keeps its subscribers
        /// after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    NameChanged = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Tracing device/point.
        /// </summary>
        public abstract SeverityTraceSource Trace
        {
            get;
        }
    }
}
