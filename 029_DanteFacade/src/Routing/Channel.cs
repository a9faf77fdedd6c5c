/*
 * Abstract base for routing channels whose subclasses read name, formats, mute and staleness from
 * the native layer. Index is the only state held here: a plain settable int with no range check.
 */
using System;
using System.Runtime.InteropServices;

namespace DanteFacade.Routing
{
    public abstract class Channel
    {
        int m_index;

        public abstract String Name { get; }

        public abstract ValueType Formats { get; }

        public abstract bool MuteStatus { [return: MarshalAs(UnmanagedType.U1)] get; }

        public abstract void RefreshProperties();

        public abstract String ToVerboseString();

        public abstract String DebugName { get; }

        /// <summary>
        /// RxChannel returns true here once its handle is zero, and it checks this before each
        /// native call.
        /// </summary>
        internal abstract bool Invalidated { [return: MarshalAs(UnmanagedType.U1)] get; }

        internal abstract UInt16 DanteId { get; }

        internal abstract bool IsStale { [return: MarshalAs(UnmanagedType.U1)] get; }

        public abstract void MarkChannelAsStale();

        public int Index { get => m_index; set => m_index = value; }

        public Channel()
        {
        }

    };
}
