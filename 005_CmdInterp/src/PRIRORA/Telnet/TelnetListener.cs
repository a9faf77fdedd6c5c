using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.TermMan;

namespace PRIRORA.Telnet
{
    /// <summary>
    /// The telnet console: accepts telnet connections on a port, sends every client what a
    /// <see cref="TelnetWriter"/> writes, and gives each line a client types to the reader set
    /// with <see cref="SetReader"/>. One server runs at a time; constructing a listener starts it.
    /// </summary>
    public class TelnetListener
    {
        private const byte Iac = 255;
        private const byte Sb = 250;
        private const byte Se = 240;
        private const byte Will = 251;

        private static readonly SeverityTraceSource ts = new SeverityTraceSource("TelnetListener");
        private static readonly object sync = new object();
        private static readonly List<TcpClient> clients = new List<TcpClient>();
        private static TcpListener server;
        private static WriteableReader reader;

        /// <summary>Starts listening on <paramref name="port"/>, stopping any server before it.</summary>
        public TelnetListener(int port)
        {
            var listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            lock (sync)
            {
                if (server != null)
                {
                    server.Stop();
                }
                server = listener;
            }
            ts.TraceInformation("listening for telnet connections on port {0}", port);
            new Thread(() => AcceptClients(listener)) { Name = "Telnet listener", IsBackground = true }.Start();
        }

        /// <summary>Sets the reader that gets the lines clients type; null drops them.</summary>
        public static void SetReader(WriteableReader writeableReader)
        {
            lock (sync)
            {
                reader = writeableReader;
            }
        }

        /// <summary>Stops accepting connections; connected clients stay.</summary>
        public static void StopServer()
        {
            lock (sync)
            {
                if (server != null)
                {
                    server.Stop();
                    server = null;
                }
            }
        }

        /// <summary>Disconnects every client.</summary>
        public static void RemoveAllClients()
        {
            TcpClient[] all;
            lock (sync)
            {
                all = clients.ToArray();
                clients.Clear();
            }
            foreach (var client in all)
            {
                client.Close();
            }
        }

        /// <summary>Sends <paramref name="data"/> to every client; a client that fails is dropped.</summary>
        internal static void SendToAllClients(byte[] data)
        {
            TcpClient[] all;
            lock (sync)
            {
                all = clients.ToArray();
            }
            foreach (var client in all)
            {
                try
                {
                    lock (client)
                    {
                        client.GetStream().Write(data, 0, data.Length);
                    }
                }
                catch (Exception e)
                {
                    ts.TraceEvent(TraceEventType.Information, 0, "dropping telnet client: {0}", e.Message);
                    RemoveClient(client);
                }
            }
        }

        private static void AcceptClients(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (sync)
                    {
                        clients.Add(client);
                    }
                    ts.TraceInformation("telnet client connected from {0}", client.Client.RemoteEndPoint);
                    new Thread(() => ReadLines(client)) { Name = "Telnet client", IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop ends the accept with an exception; the listener is closed.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Gathers what a client types into lines, leaving out telnet commands; a line ends at a
        /// carriage return or line feed, and backspace takes back a character.
        /// </summary>
        private static void ReadLines(TcpClient client)
        {
            var decoder = Encoding.UTF8.GetDecoder();
            var line = new StringBuilder();
            var buffer = new byte[1024];
            var chars = new char[1024];
            var command = 0;
            var inSubnegotiation = false;
            var lastWasReturn = false;
            try
            {
                var stream = client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        var b = buffer[i];
                        if (command == Iac)
                        {
                            // IAC IAC stands for the data byte 255; otherwise IAC starts a
                            // command, and WILL, WONT, DO and DONT take an option byte.
                            command = b >= Will && b != Iac ? b : 0;
                            if (b != Iac)
                            {
                                inSubnegotiation = inSubnegotiation ? b != Se : b == Sb;
                                continue;
                            }
                        }
                        else if (command != 0)
                        {
                            command = 0;
                            continue;
                        }
                        else if (b == Iac)
                        {
                            command = Iac;
                            continue;
                        }
                        if (inSubnegotiation)
                        {
                            continue;
                        }

                        int charCount = decoder.GetChars(buffer, i, 1, chars, 0);
                        for (int c = 0; c < charCount; c++)
                        {
                            var ch = chars[c];
                            if (ch == '\r' || ch == '\n' || ch == '\0')
                            {
                                // CR LF and CR NUL end one line, not two.
                                if (ch == '\r' || (ch == '\n' && !lastWasReturn))
                                {
                                    GiveLine(line.ToString());
                                    line.Clear();
                                }
                                lastWasReturn = ch == '\r';
                                continue;
                            }
                            lastWasReturn = false;
                            if (ch == '\b' || ch == '\x7f')
                            {
                                if (line.Length > 0)
                                {
                                    line.Length--;
                                }
                            }
                            else
                            {
                                line.Append(ch);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ts.TraceEvent(TraceEventType.Information, 0, "telnet client read failed: {0}", e.Message);
            }
            ts.TraceInformation("telnet client disconnected");
            RemoveClient(client);
        }

        private static void GiveLine(string line)
        {
            WriteableReader target;
            lock (sync)
            {
                target = reader;
            }
            if (target != null)
            {
                target.WriteLine(line);
            }
        }

        private static void RemoveClient(TcpClient client)
        {
            lock (sync)
            {
                clients.Remove(client);
            }
            client.Close();
        }
    }
}
