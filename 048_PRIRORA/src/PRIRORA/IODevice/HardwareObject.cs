using System;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// A HardwareObject encapsulates hardware that may be present on a device.
    /// </summary>
    public abstract class HardwareObject : IDisposable
    {
        private readonly object hardwareExclusionLock = new object();

        #region IsFitted & IsFittedChanged

        private bool _isFitted;

        protected HardwareObject()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="HardwareObject"/> is fitted.
        /// </summary>
        /// <value><c>true</c> if fitted; otherwise, <c>false</c>.</value>
        public bool IsFitted
        {
            get { return _isFitted; }
            set
            {
                // The lock covers only the compare-and-set; the change event is raised outside it,
                // so handlers run without holding the lock.
                lock (hardwareExclusionLock)
                {
                    if (_isFitted == value)
                        return;
                    _isFitted = value;
                }
                // Derived classes may override HandleIsFittedChanged and must call the base for
                // the event to fire.
                HandleIsFittedChanged();
            }
        }

        protected virtual void HandleIsFittedChanged()
        {
            OnIsFittedChanged();
        }

        public event EventHandler IsFittedChanged;

        private void OnIsFittedChanged()
        {
            if (IsFittedChanged != null)
                IsFittedChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Dispose

        private bool disposed;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="HardwareObject"/> is disposed.
        /// </summary>
        /// <value><c>true</c> if disposed; otherwise, <c>false</c>.</value>
        protected bool Disposed
        {
            get { return disposed; }
            private set { disposed = value; }
        }

        /// <summary>
        /// Disposes the hardware object.  Calls Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // Repeated calls leave the event handlers cleared and do nothing further.
                if (!Disposed)
                {
                    if (disposing)
                    {
                        IsFittedChanged = null;
                    }
                }
            }
            finally
            {
                // Set in a finally block so the object counts as disposed even if a derived
                // override throws.
                Disposed = true;
            }
        }
        #endregion
    }
}
