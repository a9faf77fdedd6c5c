using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.UtilsLib;

namespace NetworkIO.Tests.Programs
{
    /// <summary>
    /// A program (062 Controller, 063 Updater) started in an application domain of its own, whose base
    /// is the program's output folder: MEF scans that folder only, and the domain's name gives the
    /// product family. A process holds one assigner, local host and interpreter per domain, so a
    /// program's start cannot share the tests' domain. The domain is left to run with its socket
    /// threads until the process ends.
    /// </summary>
    public static class ProgramDomain
    {
        /// <summary>
        /// Creates the domain for a part's output folder (built in the tests' configuration) and the
        /// runner in it.
        /// </summary>
        public static T Create<T>(string name, string partFolder) where T : ProgramRunner
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string folder = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", partFolder, "bin", Path.GetFileName(bin)));
            var domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = folder });
            return (T)domain.CreateInstanceFromAndUnwrap(typeof(T).Assembly.Location, typeof(T).FullName);
        }

        /// <summary>Connects to a program's telnet console on this machine, trying until it listens.</summary>
        public static TcpClient Connect(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                var client = new TcpClient();
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                    return client;
                }
                catch (SocketException) when (attempt < 50)
                {
                    client.Close();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Types a line and reads what the console sends back until it holds expected, or 5 s have
        /// passed. The listener registers a client on its own thread, so the line is typed again each
        /// second until the answer comes. Returns all text received.
        /// </summary>
        public static string Type(TcpClient client, string line, string expected)
        {
            var received = new StringBuilder();
            var buffer = new byte[4096];
            for (int attempt = 0; attempt < 50 && !received.ToString().Contains(expected); attempt++)
            {
                if (attempt % 10 == 0)
                {
                    Send(client, line);
                }
                Thread.Sleep(100);
                while (client.Available > 0)
                {
                    received.Append(Encoding.UTF8.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length)));
                }
            }
            return received.ToString();
        }

        /// <summary>Types a line once.</summary>
        public static void Send(TcpClient client, string line)
        {
            var typed = Encoding.ASCII.GetBytes(line + "\r\n");
            client.GetStream().Write(typed, 0, typed.Length);
        }
    }

    /// <summary>
    /// Runs a program's start inside its domain. Derived runners live in the test assembly and use no
    /// xunit types; they reach the program's internal classes by reflection.
    /// </summary>
    public abstract class ProgramRunner : MarshalByRefObject
    {
        private readonly StringWriter output = new StringWriter();
        private Thread interpreter;

        /// <summary>The program's start, its calls in the order the program makes them.</summary>
        protected abstract void Run();

        /// <summary>
        /// Runs the start on a new thread (a start names its thread "Main?", and a name is set once),
        /// with the console's output kept here, then takes the "Command Interpreter" thread (ended
        /// threads leave ThreadManager's list). Returns the start's failure, or null.
        /// </summary>
        public string Start()
        {
            Console.SetOut(TextWriter.Synchronized(output));
            Exception failure = null;
            var main = new Thread(() =>
            {
                try { Run(); }
                catch (Exception e) { failure = e; }
            });
            main.Start();
            if (!main.Join(30000)) return "the start did not end";
            interpreter = ThreadManager.Threads.Select(t => t.ManagedThread).FirstOrDefault(t => t.Name == "Command Interpreter");
            return failure?.ToString() ?? (interpreter == null ? "no Command Interpreter thread" : null);
        }

        /// <summary>Whether the interpreter thread ends within the time.</summary>
        public bool InterpreterEnds(int milliseconds) => interpreter.Join(milliseconds);

        /// <summary>What the program wrote to its console (traces of a failed start).</summary>
        public string Output => output.ToString();

        /// <summary>Runs a static method of an internal class of the program's assembly.</summary>
        protected static object Call(string assembly, string type, string method, params object[] arguments) =>
            System.Reflection.Assembly.Load(assembly).GetType(type, true)
                .GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Invoke(null, arguments);
    }
}
