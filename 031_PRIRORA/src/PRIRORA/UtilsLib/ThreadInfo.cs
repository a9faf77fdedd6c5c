using System;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// This Class provides Diagnostic info for each of our managed threads
    /// </summary>
    public class ThreadInfo
    {
        // The Thread object
        private Thread _ManagedThread;
        /// <summary>
        /// Every member here is a plain field with no checks, so callers must keep the values
        /// consistent.
        /// </summary>
        public Thread ManagedThread
        {
            get => _ManagedThread;
            set => _ManagedThread = value;
        }

        // The native thread handle - WinBase.h
        private IntPtr _NativeThread;
        public IntPtr NativeThread
        {
            get => _NativeThread;
            set => _NativeThread = value;
        }

        // The native thread id - for locating the thread in a debug session
        private int _NativeId;
        public int NativeId
        {
            get => _NativeId;
            set => _NativeId = value;
        }

        // Flag saying we managed to get a native thread id
        private bool _GotNative;
        /// <summary>
        /// NativeThread and NativeId are only meaningful when this is true.
        /// </summary>
        public bool GotNative
        {
            get => _GotNative;
            set => _GotNative = value;
        }

        // Any other info the user wants to pass when creating a thread
        private object _Info;

        public object Info
        {
            get => _Info;
            set => _Info = value;
        }

        // Name passed when creating thread
        private string _DebugName;
        public string DebugName
        {
            get => _DebugName;
            set => _DebugName = value;
        }

        // And the final name if changed while running.
        private string _LastDebugName;
        /// <summary>
        /// Holds the name at the end of the run, which can differ from DebugName if the thread was
        /// renamed.
        /// </summary>
        public string LastDebugName
        {
            get => _LastDebugName;
            set => _LastDebugName = value;
        }
    }
}
