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
