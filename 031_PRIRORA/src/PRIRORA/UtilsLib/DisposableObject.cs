using System;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Base class of disposable objects. Subclasses override <see cref="Dispose(bool)"/> and call
    /// the base member; Dispose runs that once, however often it is called.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        private int m_isDisposing;

        /// <summary>
        /// True once Dispose has been called.
        /// </summary>
        public bool IsDisposing => Volatile.Read(ref m_isDisposing) != 0;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref m_isDisposing, 1) != 0) return;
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
