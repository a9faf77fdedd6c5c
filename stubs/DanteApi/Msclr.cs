// Stand-in for the C++/CLI support library (msclr) that the native Dante API wrapper 029 was built
// with: msclr::lock and msclr::interop::marshal_context / marshal_as.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>msclr::lock: holds the monitor of an object until disposed.</summary>
public sealed class Lock : IDisposable
{
    readonly object m_object;

    public Lock(object obj)
    {
        m_object = obj;
        Monitor.Enter(m_object);
    }

    public void Dispose()
    {
        Monitor.Exit(m_object);
    }
}

namespace msclr.interop
{
    /// <summary>msclr::interop::marshal_context: native copies of managed strings, freed with the context.</summary>
    public sealed unsafe class marshal_context : IDisposable
    {
        readonly List<IntPtr> m_blocks = new List<IntPtr>();

        public sbyte* marshal_as(string value)
        {
            IntPtr block = Marshal.StringToHGlobalAnsi(value);
            m_blocks.Add(block);
            return (sbyte*)block;
        }

        public void Dispose()
        {
            foreach (IntPtr block in m_blocks) Marshal.FreeHGlobal(block);
            m_blocks.Clear();
        }
    }
}
