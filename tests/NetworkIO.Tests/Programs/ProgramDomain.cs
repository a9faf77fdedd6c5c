using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Reflection;
using System.Threading;
using Xunit;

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
            // Mono shares an assembly loaded from one file between domains, together with every
            // assembly it has bound there (the tests' copies of the parts): the runner's assembly is
            // loaded in the program's domain from a file of its own, outside the program's folder.
            string runner = Path.Combine(Path.GetTempPath(), $"{name}.{System.Diagnostics.Process.GetCurrentProcess().Id}", Path.GetFileName(typeof(T).Assembly.Location));
            Directory.CreateDirectory(Path.GetDirectoryName(runner));
            File.Copy(typeof(T).Assembly.Location, runner, true);
            return (T)domain.CreateInstanceFromAndUnwrap(runner, typeof(T).FullName);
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
        /// Types a line and reads what the console sends back until it holds expected, or the seconds have
        /// passed. The listener registers a client on its own thread, so the line is typed again each
        /// second until the answer comes. Returns all text received.
        /// </summary>
        public static string Type(TcpClient client, string line, string expected, int seconds = 5)
        {
            var received = new StringBuilder();
            var buffer = new byte[4096];
            for (int attempt = 0; attempt < seconds * 10 && !received.ToString().Contains(expected); attempt++)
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
    /// A program's start loads and composes every part of its folder: its tests run on their own,
    /// after the others, so that they do not take the time of tests that wait on timeouts.
    /// </summary>
    [CollectionDefinition("Programs", DisableParallelization = true)]
    public class ProgramsCollection
    {
    }

    /// <summary>
    /// Runs a program's start inside its domain. Derived runners live in the test assembly, use no
    /// xunit types and reach the program's classes (its parts included) by name, through the helpers
    /// below, so that each binds to the program's own copy of a part.
    /// </summary>
    public abstract class ProgramRunner : MarshalByRefObject
    {
        private const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly StringWriter output = new StringWriter();
        private Thread interpreter;

        /// <summary>The program's start, its calls in the order the program makes them.</summary>
        protected abstract void Run();

        /// <summary>
        /// Runs the start on a new thread (a start names its thread "Main?", and a name is set once),
        /// with the console's output kept here, then takes the "Command Interpreter" thread from
        /// ThreadManager (ended threads leave its list). Returns the start's failure, or null.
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
            interpreter = ((Array)Get("UtilsLib", "PRIRORA.UtilsLib.ThreadManager", "Threads")).Cast<object>()
                .Select(info => (Thread)info.GetType().GetProperty("ManagedThread").GetValue(info))
                .FirstOrDefault(thread => thread.Name == "Command Interpreter");
            return failure?.ToString() ?? (interpreter == null ? "no Command Interpreter thread" : null);
        }

        /// <summary>
        /// Removes the user values stored under the program's family: DanteDomainsTests stores a DDM
        /// address there, and with one the start waits its 20 s for that DDM.
        /// </summary>
        public void ForgetStoredUserValues() =>
            File.Delete(Path.Combine((string)Get("UtilsLib", "PRIRORA.UtilsLib.SystemFilePaths", "ProductUserDataDir"),
                (string)Get("UtilsLib", "PRIRORA.UtilsLib.ProcessUtil", "ExecutableName") + "UserStorage.cfg"));

        /// <summary>Whether the interpreter thread ends within the time.</summary>
        public bool InterpreterEnds(int milliseconds) => interpreter.Join(milliseconds);

        /// <summary>What the program wrote to its console (traces of a failed start).</summary>
        public string Output => output.ToString();

        /// <summary>A class of an assembly of the program's folder.</summary>
        protected static Type TypeOf(string assembly, string type) => Assembly.Load(assembly).GetType(type, true);

        /// <summary>Runs a static method (even internal, or generic with the type arguments given).</summary>
        protected static object Call(string assembly, string type, string method, params object[] arguments) =>
            TypeOf(assembly, type).InvokeMember(method, Static | BindingFlags.InvokeMethod, null, null, arguments);

        /// <summary>Runs a generic static method with one type argument.</summary>
        protected static object Call(Type typeArgument, string assembly, string type, string method, params object[] arguments) =>
            TypeOf(assembly, type).GetMethod(method, Static).MakeGenericMethod(typeArgument).Invoke(null, arguments);

        /// <summary>Reads a static property.</summary>
        protected static object Get(string assembly, string type, string property) =>
            TypeOf(assembly, type).InvokeMember(property, Static | BindingFlags.GetProperty, null, null, null);

        /// <summary>Creates an object.</summary>
        protected static object New(string assembly, string type, params object[] arguments) =>
            Activator.CreateInstance(TypeOf(assembly, type), arguments);
    }
}
