using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// The typed-command interpreter of the console (and of the telnet console that shares it),
    /// used as Singleton&lt;Interp&gt;.Instance. Parts register their commands and levels; the
    /// loop reads one command per line, and the prompt shows the level the user is in, e.g.
    /// "Controller>DANTE>". ".." goes up one level; "?" (or "help") lists the level's commands and
    /// "command ?" prints a command's usage. A name is looked up in the current level and then in
    /// the levels above it.
    /// </summary>
    public class Interp : Singleton<Interp>
    {
        private const string UpLevel = "..";
        private const string Help = "?";

        private readonly CmdLevel root = new CmdLevel(string.Empty, "Top level");
        private List<CmdLevel> path = new List<CmdLevel>();
        private CommandLine line = CommandLine.Empty;
        private TextWriter writer;
        private bool exitTyped;

        public Interp()
        {
            RootPrompt = string.Empty;
            Trace = new SeverityTraceSource("CmdInterp");
        }

        /// <summary>The start of the prompt, before the path of levels entered.</summary>
        public string RootPrompt { get; set; }

        public SeverityTraceSource Trace { get; }

        /// <summary>Where prompts, usage and messages go; Console.Out until set.</summary>
        public void SetWriter(TextWriter textWriter)
        {
            writer = textWriter;
        }

        /// <summary>Adds a command or level at the top level.</summary>
        public void AddCmd(CmdBase cmd)
        {
            root.AddCmd(cmd);
        }

        /// <summary>
        /// The top-level level called <paramref name="name"/> (ignoring case), added if there is
        /// none yet, so that parts share it.
        /// </summary>
        public CmdLevel FindOrAddLevel(string name, string description = null)
        {
            lock (root)
            {
                var level = root.FindLevel(name);
                if (level == null)
                {
                    level = new CmdLevel(name, description);
                    root.AddCmd(level);
                }
                return level;
            }
        }

        /// <summary>Adds the top-level EXIT command, which ends the interpreter loop.</summary>
        public void AddExitCommand()
        {
            lock (root)
            {
                if (root.Find("EXIT") is Cmd)
                {
                    return;
                }
                root.AddCmd(new Cmd("EXIT", "Leave the command interpreter.", Exit));
            }
        }

        /// <summary>
        /// Reads and runs commands from Console.In, one per line, until the input ends or EXIT is typed. When
        /// <paramref name="args"/> holds <paramref name="batchSwitch"/> followed by a file name
        /// ("-B commands.txt"), the file's lines run first.
        /// </summary>
        public void CmdInterpLoop(string[] args = null, string batchSwitch = null)
        {
            path = new List<CmdLevel>();
            exitTyped = false;
            RunBatchFile(args, batchSwitch);
            while (!exitTyped)
            {
                Output.Write(Prompt);
                Output.Flush();
                string text = Console.In.ReadLine();
                if (text == null)
                {
                    return;
                }
                Execute(text);
            }
        }

        /// <summary>The next token of the line being run; an empty string at its end.</summary>
        public string GetToken()
        {
            return line.Next();
        }

        /// <summary>The rest of the line being run, as typed.</summary>
        public string RestOfLine()
        {
            return line.Rest();
        }

        public bool EndOfLine()
        {
            return line.AtEnd;
        }

        /// <summary>The next token as a boolean (see <see cref="TryParseBoolean"/>); false if it is none.</summary>
        public bool GetBoolean()
        {
            bool value;
            TryParseBoolean(line.Next(), out value);
            return value;
        }

        /// <summary>The next token as an integer; 0 if it is none.</summary>
        public int GetInt()
        {
            int value;
            GetInt(out value);
            return value;
        }

        public bool GetInt(out int value)
        {
            return int.TryParse(line.Next(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>true/false, on/off, yes/no or 1/0, ignoring case.</summary>
        internal static bool TryParseBoolean(string text, out bool value)
        {
            switch ((text ?? string.Empty).ToLowerInvariant())
            {
                case "true":
                case "on":
                case "yes":
                case "1":
                    value = true;
                    return true;
                case "false":
                case "off":
                case "no":
                case "0":
                    value = false;
                    return true;
                default:
                    value = false;
                    return false;
            }
        }

        private TextWriter Output
        {
            get { return writer ?? Console.Out; }
        }

        private string Prompt
        {
            get { return RootPrompt + ">" + string.Concat(path.ConvertAll(level => level.Name + ">")); }
        }

        /// <summary>
        /// Runs one line: enters a level, or runs a command (after the levels named before it).
        /// A failing command is reported and the loop goes on.
        /// </summary>
        private void Execute(string text)
        {
            line = new CommandLine(text);
            if (line.AtEnd)
            {
                return;
            }
            Trace.TraceEvent(TraceEventType.Verbose, 0, "Command: {0}", text);
            string token = line.Next();
            var newPath = new List<CmdLevel>(path);
            if (token == UpLevel)
            {
                if (path.Count > 0)
                {
                    path.RemoveAt(path.Count - 1);
                }
                return;
            }
            if (token == Help || string.Equals(token, "help", StringComparison.OrdinalIgnoreCase))
            {
                CurrentLevel(newPath).WriteHelp(Output);
                return;
            }

            CmdBase found = CurrentLevel(newPath).Find(token);
            while (found == null && newPath.Count > 0)
            {
                newPath.RemoveAt(newPath.Count - 1);
                found = CurrentLevel(newPath).Find(token);
            }
            while (found is CmdLevel level)
            {
                newPath.Add(level);
                if (line.AtEnd)
                {
                    path = newPath;
                    return;
                }
                token = line.Next();
                if (token == Help)
                {
                    level.WriteHelp(Output);
                    return;
                }
                found = level.Find(token);
            }
            if (found == null)
            {
                Output.WriteLine("Unknown command '{0}'; type ? for the commands.", token);
                return;
            }

            try
            {
                ((Cmd)found).Run(line, Output);
            }
            catch (Exception e)
            {
                Output.WriteLine("{0} failed: {1}", found.Name, e.Message);
                Trace.TraceEvent(TraceEventType.Error, 0, "Command \"{0}\" failed with {1}", text, e);
            }
        }

        private CmdLevel CurrentLevel(List<CmdLevel> levels)
        {
            return levels.Count == 0 ? root : levels[levels.Count - 1];
        }

        /// <summary>
        /// Runs the lines of the file named after <paramref name="batchSwitch"/> in the program's
        /// arguments, read as switch groups by <see cref="SwitchLines"/>.
        /// </summary>
        private void RunBatchFile(string[] args, string batchSwitch)
        {
            if (args == null || string.IsNullOrEmpty(batchSwitch))
            {
                return;
            }
            var groups = new List<string>();
            foreach (var arg in args)
            {
                if (arg.Length > 1 && arg[0] == '-')
                {
                    groups.Add(arg.Substring(1));
                }
                else if (groups.Count > 0)
                {
                    groups[groups.Count - 1] += " " + arg;
                }
            }
            string fileName;
            if (!groups.TryGetSwitchValue(batchSwitch.TrimStart('-')[0], out fileName))
            {
                return;
            }
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                Output.WriteLine("Cannot read batch file {0}: {1}", fileName, e.Message);
                return;
            }
            foreach (var text in lines)
            {
                Output.WriteLine(Prompt + text);
                Execute(text);
            }
        }

        private void Exit()
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "EXIT typed at the console");
            exitTyped = true;
        }
    }
}
