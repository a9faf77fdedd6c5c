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

/// <summary>
/// The C++/CLI runtime's module start-up support (namespace &lt;CrtImplementationDetails&gt;, which the
/// decompiler names <c>b</c>): the types 029's Module1 start-up code names.
/// </summary>
namespace b
{
    /// <summary>How far a start-up stage has gone.</summary>
    public enum Progress
    {
        NotStarted,
    }

    /// <summary>Thrown when a C++/CLI module fails to load.</summary>
    public class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message) { }
        public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>Thrown when cleaning up after a failed load fails as well.</summary>
    public class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException { get; }
    }

    /// <summary>Runs the handlers registered for the module's unload when the app domain goes down.</summary>
    public sealed class ModuleUninitializer
    {
        public static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        public void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }

    /// <summary>The native start-up state of the module (its load-error message slot).</summary>
    public struct LanguageSupport
    {
        public long ErrorMessageHandle;
    }

    /// <summary>A type of this module, for its module handle.</summary>
    public sealed class ThisModule
    {
    }
}

/// <summary>The holder of a GC handle (gcroot) in native memory, as the decompiler names it.</summary>
public struct av
{
    public long Handle;
}

namespace msclr.interop.details
{
    /// <summary>msclr::interop::details char buffer: a pointer to a native block.</summary>
    public unsafe struct o
    {
        public void* Block;
    }
}

/// <summary>The native CRT start-up state of a mixed module (vcstartup's __scrt_native_startup_state).</summary>
public enum __scrt_native_startup_state
{
    uninitialized,
    initializing,
    initialized,
}

/// <summary>
/// The C++/CLI runtime's module start-up and exit plumbing that 029's Module1 start-up code calls
/// (the CRT's per-module state, at-exit lists and fiber-local value, as the decompiler names them).
/// A managed assembly has no native CRT to start: the counters and flags hold their state, the
/// steps that would start or stop the native CRT do nothing.
/// </summary>
public abstract unsafe partial class NativeMethods
{
    /// <summary>How many clients use the module (the count OnUnloadEvent takes to zero).</summary>
    public static int es;
    /// <summary>The module's exit steps have been registered (er), the native CRT was started by it (eu),
    /// the native CRT is being initialized (ey), an unload is pending (ep).</summary>
    public static bool er, eu, ey, ep;
    /// <summary>The module's at-exit list: its encoded begin and end, its size in 8-byte slots.
    /// Held as void* (not delegate*&lt;void&gt;*): Mono aborts on reflecting a field typed as a
    /// pointer to a function pointer.</summary>
    public static void* fk, fo;
    public static ulong fl;
    /// <summary>DllMain's reason of the native start-up (DLL_PROCESS_ATTACH = 1).</summary>
    public static uint __scrt_native_dllmain_reason;
    public static __scrt_native_startup_state __scrt_current_native_startup_state;

    static object s_fiberValue;

    /// <summary>Runs when the last client of the module goes: no native CRT to stop.</summary>
    public static void ip() { }
    /// <summary>Whether the module's managed/native start-up ran in the default app domain (hr) or in this one (hs).</summary>
    public static bool hr() { return false; }
    public static bool hs() { return false; }
    /// <summary>Initializes the default app domain's part of the module: nothing to do.</summary>
    public static void hv() { }
    /// <summary>Initializes the module's language support: nothing to do.</summary>
    public static void il(b.LanguageSupport* languageSupport) { }
    /// <summary>The fiber-local value: set (jd), read (je), freed (jf).</summary>
    public static void jd(object value) { s_fiberValue = value; }
    public static object je() { return s_fiberValue; }
    public static void jf() { s_fiberValue = null; }
    /// <summary>The module's at-exit callbacks: none registered.</summary>
    public static void _exit_callback() { }
    public static void _app_exit_callback() { }
}
