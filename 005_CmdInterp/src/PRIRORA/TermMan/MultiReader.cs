using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace PRIRORA.TermMan
{
    /// <summary>
    /// A reader that takes its lines from several readers (the console and telnet), in the
    /// order they arrive. It ends when all of them have ended.
    /// </summary>
    public class MultiReader : TextReader
    {
        private static TraceSource ts;

        private readonly WriteableReader lines = new WriteableReader();
        private readonly object sync = new object();
        private int openReaders;

        public MultiReader(params TextReader[] readers)
        {
            openReaders = readers.Length;
            if (openReaders == 0)
            {
                lines.End();
            }
            foreach (var reader in readers)
            {
                var source = reader;
                new Thread(() => ReadLines(source)) { Name = "MultiReader", IsBackground = true }.Start();
            }
        }

        /// <summary>Sets the source that all multi-readers trace through.</summary>
        public static void SetTraceSource(TraceSource traceSource)
        {
            ts = traceSource;
        }

        public override string ReadLine()
        {
            return lines.ReadLine();
        }

        public override int Read()
        {
            return lines.Read();
        }

        public override int Peek()
        {
            return lines.Peek();
        }

        private void ReadLines(TextReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lines.WriteLine(line);
                }
            }
            catch (Exception e)
            {
                var traceSource = ts;
                if (traceSource != null)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "stopped reading {0}: {1}", reader, e.Message);
                }
            }

            lock (sync)
            {
                if (--openReaders == 0)
                {
                    lines.End();
                }
            }
        }
    }
}
