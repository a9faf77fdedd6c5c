using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PRIRORA.Severity
{
    /// <summary>
    /// Joins every trace source to the program's listeners: the log file (<see cref="EarlyInit"/>)
    /// and the console (<see cref="LateInit"/>). Used as Singleton&lt;SeveritySetter&gt;.Instance.
    /// </summary>
    public class SeveritySetter
    {
        private static readonly object s_lock = new object();
        private static readonly List<TraceSource> s_sources = new List<TraceSource>();
        private static readonly List<TraceListener> s_listeners = new List<TraceListener>();

        /// <summary>The listener that writes the log file, once <see cref="EarlyInit"/> has made it.</summary>
        public TraceListener FileListener { get; private set; }

        /// <summary>Opens the log file in <paramref name="currentLogFileDir"/> (none when it is null).</summary>
        public void EarlyInit(string baseLogFileDir = null, string currentLogFileDir = null, string extraLogIdentifier = null)
        {
            var dir = currentLogFileDir ?? baseLogFileDir;
            if (dir == null || FileListener != null)
            {
                return;
            }
            Directory.CreateDirectory(dir);
            var name = Process.GetCurrentProcess().ProcessName + (extraLogIdentifier ?? string.Empty) + ".log";
            var writer = new StreamWriter(Path.Combine(dir, name), true) { AutoFlush = true };
            FileListener = new global::Severity.PaneService { Writer = writer, Name = "SeverityFile" };
            AddListener(FileListener);
        }

        /// <summary>Sends every source's events to <paramref name="consoleWriter"/> too.</summary>
        public void LateInit(TextWriter consoleWriter)
        {
            AddListener(new global::Severity.PaneService { Writer = consoleWriter, Name = "SeverityConsole" });
        }

        /// <summary>Joins a source that is not a <see cref="SeverityTraceSource"/> to the listeners.</summary>
        public void Add(TraceSource source)
        {
            Register(source);
        }

        internal static void Register(TraceSource source)
        {
            lock (s_lock)
            {
                if (s_sources.Contains(source))
                {
                    return;
                }
                s_sources.Add(source);
                foreach (var listener in s_listeners)
                {
                    source.Listeners.Add(listener);
                }
            }
        }

        private static void AddListener(TraceListener listener)
        {
            lock (s_lock)
            {
                s_listeners.Add(listener);
                foreach (var source in s_sources)
                {
                    source.Listeners.Add(listener);
                }
            }
        }
    }
}
