using System.IO;
using System.Text;

namespace PRIRORA.Telnet
{
    /// <summary>
    /// Writes to every client of the <see cref="TelnetListener"/>; each line break goes out as
    /// carriage return and line feed, as telnet terminals expect.
    /// </summary>
    public class TelnetWriter : TextWriter
    {
        private static readonly Encoding encoding = new UTF8Encoding(false);
        private char previous;

        public override Encoding Encoding
        {
            get { return encoding; }
        }

        public override void Write(char value)
        {
            Write(new[] { value }, 0, 1);
        }

        public override void Write(string value)
        {
            if (value != null)
            {
                Write(value.ToCharArray(), 0, value.Length);
            }
        }

        public override void Write(char[] buffer, int index, int count)
        {
            var text = new StringBuilder(count + 8);
            for (int i = index; i < index + count; i++)
            {
                var c = buffer[i];
                if (c == '\n' && previous != '\r')
                {
                    text.Append('\r');
                }
                text.Append(c);
                previous = c;
            }
            TelnetListener.SendToAllClients(encoding.GetBytes(text.ToString()));
        }
    }
}
