using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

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

        /// <summary>The build type that ends the log file names ("...Release.log"), as LogFileArchiver looks for them.</summary>
#if DEBUG
        private const string BuildType = "Debug";
#else
        private const string BuildType = "Release";
#endif

        private LogFileWriter m_logFileWriter;

        /// <summary>The listener that writes the log file, once <see cref="EarlyInit"/> has made it.</summary>
        public TraceListener FileListener { get; private set; }

        /// <summary>The log file being written now (null before <see cref="EarlyInit"/>).</summary>
        public string LogFilePath => m_logFileWriter?.Path;

        /// <summary>
        /// Size at which the log file is closed and the log goes on in a new "..._Cont.log" file.
        /// </summary>
        public long MaxLogFileSizeBytes { get; set; } = 16L * 1024 * 1024;

        /// <summary>Raised once a log file is closed for good (rolled over), with its path.</summary>
        public event EventHandler<FileCanBeArchivedEventArgs> FileAvailableForArchiving;

        /// <summary>
        /// Opens the log file in <paramref name="currentLogFileDir"/> (none when it is null). The name holds the
        /// process, the extra identifier, the start time and the build type, so each run writes its own file and
        /// the files of earlier runs are free to be archived.
        /// </summary>
        public void EarlyInit(string baseLogFileDir = null, string currentLogFileDir = null, string extraLogIdentifier = null)
        {
            var dir = currentLogFileDir ?? baseLogFileDir;
            if (dir == null || FileListener != null)
            {
                return;
            }
            Directory.CreateDirectory(dir);
            var stem = Process.GetCurrentProcess().ProcessName + (extraLogIdentifier ?? string.Empty) + "_" +
                DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture);
            m_logFileWriter = new LogFileWriter(this, dir, stem);
            FileListener = new global::Severity.SeverityTraceListener { Writer = m_logFileWriter, Name = "SeverityFile" };
            AddListener(FileListener);
        }

        /// <summary>Sends every source's events to <paramref name="consoleWriter"/> too.</summary>
        public void LateInit(TextWriter consoleWriter)
        {
            AddListener(new global::Severity.SeverityTraceListener { Writer = consoleWriter, Name = "SeverityConsole" });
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

        private void OnFileAvailableForArchiving(string path)
        {
            FileAvailableForArchiving?.Invoke(this, new FileCanBeArchivedEventArgs(path));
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
            /// <summary>
        /// Writes the log file; once a line takes it to <see cref="MaxLogFileSizeBytes"/>, closes it, reports it
        /// for archiving and goes on in the next "..._Cont.log" file.
        /// </summary>
        private sealed class LogFileWriter : TextWriter
        {
            private readonly SeveritySetter m_setter;
            private readonly string m_dir;
            private readonly string m_stem;
            private int m_continuation;
            private StreamWriter m_writer;

            public LogFileWriter(SeveritySetter setter, string dir, string stem)
            {
                m_setter = setter;
                m_dir = dir;
                m_stem = stem;
                Open(stem + "_" + BuildType + ".log");
            }

            public string Path { get; private set; }

            public override Encoding Encoding => m_writer.Encoding;

            public override void Write(char value)
            {
                lock (this)
                {
                    m_writer.Write(value);
                }
            }

            public override void Write(string value)
            {
                lock (this)
                {
                    m_writer.Write(value);
                }
            }

            public override void Write(char[] buffer, int index, int count)
            {
                lock (this)
                {
                    m_writer.Write(buffer, index, count);
                }
            }

            public override void WriteLine(string value)
            {
                string finished = null;
                lock (this)
                {
                    m_writer.WriteLine(value);
                    if (m_writer.BaseStream.Length >= m_setter.MaxLogFileSizeBytes)
                    {
                        finished = Path;
                        m_writer.Dispose();
                        m_continuation++;
                        Open(m_stem + "_" + m_continuation + "_" + BuildType + "_Cont.log");
                    }
                }
                if (finished != null)
                {
                    m_setter.OnFileAvailableForArchiving(finished);
                }
            }

            public override void Flush()
            {
                lock (this)
                {
                    m_writer.Flush();
                }
            }

            private void Open(string name)
            {
                Path = System.IO.Path.Combine(m_dir, name);
                m_writer = new StreamWriter(Path, true) { AutoFlush = true };
            }
        }
    }
}
