using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace PRIRORA.TermMan
{
    /// <summary>
    /// A writer that passes all it is given on to several writers (the console, the severity log,
    /// telnet clients). Text is queued and written by a background thread, so a slow writer does
    /// not hold up the writing thread; <see cref="WaitForOutputToBeWritten"/> waits for the queue
    /// to empty. A writer that throws is removed.
    /// </summary>
    public class MultiWriter : TextWriter
    {
        private static TraceSource ts;

        private readonly string name;
        private readonly List<TextWriter> writers;
        private readonly object sync = new object();
        private readonly StringBuilder pending = new StringBuilder();
        private bool writing;

        /// <param name="name">Names this writer in trace messages.</param>
        /// <param name="writers">The writers to write to first; more can be added.</param>
        public MultiWriter(string name, params TextWriter[] writers)
        {
            this.name = name;
            this.writers = new List<TextWriter>(writers);
            var outputThread = new Thread(WriteOutput) { Name = name, IsBackground = true };
            outputThread.Start();
        }

        /// <summary>Sets the source that all multi-writers trace through.</summary>
        public static void SetTraceSource(TraceSource traceSource)
        {
            ts = traceSource;
        }

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        /// <summary>Adds a writer; it gets the output written from now on.</summary>
        public void AddWriter(TextWriter writer)
        {
            lock (sync)
            {
                writers.Add(writer);
            }
            Trace(TraceEventType.Information, "added writer {1}", writer);
        }

        /// <summary>Removes a writer; it gets no more output.</summary>
        public void RemoveWriter(TextWriter writer)
        {
            lock (sync)
            {
                writers.Remove(writer);
            }
            Trace(TraceEventType.Information, "removed writer {1}", writer);
        }

        /// <summary>
        /// Waits until all output written so far has gone to the writers.
        /// </summary>
        /// <returns>False if that took longer than <paramref name="timeoutMs"/>.</returns>
        public bool WaitForOutputToBeWritten(int timeoutMs)
        {
            var stopwatch = Stopwatch.StartNew();
            lock (sync)
            {
                while (pending.Length > 0 || writing)
                {
                    var remaining = timeoutMs - (int)stopwatch.ElapsedMilliseconds;
                    if (remaining <= 0)
                    {
                        return false;
                    }
                    Monitor.Wait(sync, remaining);
                }
            }
            return true;
        }

        public override void Write(char value)
        {
            lock (sync)
            {
                pending.Append(value);
                Monitor.PulseAll(sync);
            }
        }

        public override void Write(string value)
        {
            lock (sync)
            {
                pending.Append(value);
                Monitor.PulseAll(sync);
            }
        }

        public override void Write(char[] buffer, int index, int count)
        {
            lock (sync)
            {
                pending.Append(buffer, index, count);
                Monitor.PulseAll(sync);
            }
        }

        private void WriteOutput()
        {
            while (true)
            {
                string text;
                TextWriter[] targets;
                lock (sync)
                {
                    writing = false;
                    Monitor.PulseAll(sync);
                    while (pending.Length == 0)
                    {
                        Monitor.Wait(sync);
                    }
                    text = pending.ToString();
                    pending.Clear();
                    writing = true;
                    targets = writers.ToArray();
                }

                foreach (var writer in targets)
                {
                    try
                    {
                        writer.Write(text);
                        writer.Flush();
                    }
                    catch (Exception e)
                    {
                        lock (sync)
                        {
                            writers.Remove(writer);
                        }
                        Trace(TraceEventType.Warning, "removed writer {1} after it failed: {2}", writer, e.Message);
                    }
                }
            }
        }

        private void Trace(TraceEventType eventType, string format, params object[] args)
        {
            var traceSource = ts;
            if (traceSource != null)
            {
                var allArgs = new object[args.Length + 1];
                allArgs[0] = name;
                args.CopyTo(allArgs, 1);
                traceSource.TraceEvent(eventType, 0, "{0}: " + format, allArgs);
            }
        }
    }
}
