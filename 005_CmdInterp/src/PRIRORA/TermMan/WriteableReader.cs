using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PRIRORA.TermMan
{
    /// <summary>
    /// A reader fed from code: each line given to <see cref="WriteLine"/> is read back, in
    /// order, by whoever reads this reader (the command interpreter, when it is Console.In).
    /// Reading waits until a line is there.
    /// </summary>
    public class WriteableReader : TextReader
    {
        private readonly object sync = new object();
        private readonly Queue<string> lines = new Queue<string>();
        private string currentLine;
        private int position;
        private bool ended;

        /// <summary>Adds a line for the reader to read.</summary>
        public void WriteLine(string line)
        {
            lock (sync)
            {
                lines.Enqueue(line ?? string.Empty);
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>Marks the end of input: once the lines are read, reading gives null.</summary>
        internal void End()
        {
            lock (sync)
            {
                ended = true;
                Monitor.PulseAll(sync);
            }
        }

        public override string ReadLine()
        {
            lock (sync)
            {
                if (currentLine != null)
                {
                    // The rest of a line partly read with Read, without its line break.
                    var rest = currentLine.Substring(position, currentLine.Length - position - 1);
                    currentLine = null;
                    return rest;
                }
                while (lines.Count == 0 && !ended)
                {
                    Monitor.Wait(sync);
                }
                return lines.Count > 0 ? lines.Dequeue() : null;
            }
        }

        public override int Read()
        {
            lock (sync)
            {
                if (!HasCurrentLine(true))
                {
                    return -1;
                }
                int c = currentLine[position++];
                if (position == currentLine.Length)
                {
                    currentLine = null;
                }
                return c;
            }
        }

        /// <summary>The next character, or -1 when none has been written yet.</summary>
        public override int Peek()
        {
            lock (sync)
            {
                return HasCurrentLine(false) ? currentLine[position] : -1;
            }
        }

        private bool HasCurrentLine(bool wait)
        {
            if (currentLine == null)
            {
                while (wait && lines.Count == 0 && !ended)
                {
                    Monitor.Wait(sync);
                }
                if (lines.Count == 0)
                {
                    return false;
                }
                currentLine = lines.Dequeue() + "\n";
                position = 0;
            }
            return true;
        }
    }
}
