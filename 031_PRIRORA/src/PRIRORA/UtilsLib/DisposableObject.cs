using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Base class of disposable objects. Subclasses override <see cref="Dispose(bool)"/> and call
    /// the base member; Dispose runs that once, however often it is called.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        private volatile bool m_isDisposing;

        /// <summary>
        /// True once Dispose has been called.
        /// </summary>
        public bool IsDisposing => m_isDisposing;

        public void Dispose()
        {
            lock (this)
            {
                if (m_isDisposing) return;
                m_isDisposing = true;
            }
            Dispose(true);
        }

        /// <summary>
        /// Controls how the object is disposed.
        /// </summary>
        /// <param name="canDisposeManagedResources">true when called from Dispose; managed members
        /// may then be released.</param>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }
    }
}
