using System.IO;
using System.Linq;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A command: a name, its help text and the handler that runs it, with the arguments the
    /// interpreter reads for it.
    /// </summary>
    public class Cmd : CmdBase
    {
        private readonly CmdDelegate handler;
        private readonly CmdArgsDelegate argsHandler;
        private readonly Argument[] arguments;

        /// <summary>A command whose handler reads the rest of the line itself.</summary>
        public Cmd(string name, string description, CmdDelegate action)
            : base(name, description)
        {
            handler = action;
            arguments = new Argument[0];
        }

        /// <summary>
        /// A command whose arguments the interpreter reads: mandatory and optional ones by position,
        /// in the order given, switches as "-x" (a switch with a value as "-x value").
        /// </summary>
        public Cmd(string name, string description, CmdArgsDelegate action, params Argument[] args)
            : base(name, description)
        {
            argsHandler = action;
            arguments = args ?? new Argument[0];
        }

        /// <summary>
        /// Runs the command on the rest of <paramref name="line"/>. "?" prints the usage; so does a
        /// line whose arguments do not fit, after saying why, and the handler is not called.
        /// </summary>
        internal void Run(CommandLine line, TextWriter output)
        {
            if (line.Peek() == "?")
            {
                WriteUsage(output);
                return;
            }
            if (handler != null)
            {
                handler();
                return;
            }
            string error;
            var values = UserArgumentValues.Parse(arguments, line.TakeRest(), out error);
            if (values == null)
            {
                output.WriteLine(error);
                WriteUsage(output);
                return;
            }
            argsHandler(values);
        }

        internal void WriteUsage(TextWriter output)
        {
            output.WriteLine("Usage: {0}{1}", Name, string.Concat(arguments.Select(arg => " " + arg.Usage)));
            output.WriteLine("  {0}", Description);
            foreach (var arg in arguments)
            {
                output.WriteLine("  {0,-24} {1}", arg.Usage, arg.Description);
            }
        }
    }
}
