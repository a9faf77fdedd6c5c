using System.Globalization;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// An argument a <see cref="Cmd"/> declares. The description is a format string filled with
    /// the format arguments given, e.g. ("Net status to filter by: {0}.", names).
    /// </summary>
    public abstract class Argument
    {
        protected Argument(string name, string description, object[] formatArgs)
        {
            Name = name;
            Description = formatArgs == null || formatArgs.Length == 0
                ? description
                : string.Format(CultureInfo.InvariantCulture, description, formatArgs);
        }

        /// <summary>The name the handler asks <see cref="UserArgumentValues"/> for.</summary>
        public string Name { get; }

        internal string Description { get; }

        /// <summary>The switch letter; '\0' for an argument given by position.</summary>
        internal virtual char Letter
        {
            get { return '\0'; }
        }

        /// <summary>How the argument is written in the usage line.</summary>
        internal abstract string Usage { get; }
    }

    /// <summary>A positional argument that must be given.</summary>
    public class MandatoryArgument : Argument
    {
        public MandatoryArgument(string argName, string description, params object[] formatArgs)
            : base(argName, description, formatArgs)
        {
        }

        internal override string Usage
        {
            get { return "<" + Name + ">"; }
        }
    }

    /// <summary>A positional argument that may be left out; it follows the mandatory ones.</summary>
    public class OptionalArgument : Argument
    {
        public OptionalArgument(string argName, string description, params object[] formatArgs)
            : base(argName, description, formatArgs)
        {
        }

        internal override string Usage
        {
            get { return "[" + Name + "]"; }
        }
    }

    /// <summary>A switch "-x" that is present or not; letters may be grouped, as in "-av".</summary>
    public class SwitchArgument : Argument
    {
        private readonly char letter;

        public SwitchArgument(char switchLetter, string name, string description, params object[] formatArgs)
            : base(name, description, formatArgs)
        {
            letter = switchLetter;
        }

        internal override char Letter
        {
            get { return letter; }
        }

        internal override string Usage
        {
            get { return "[-" + letter + "]"; }
        }
    }

    /// <summary>A switch followed by its value: "-x value".</summary>
    public class SwitchValueArgument : SwitchArgument
    {
        public SwitchValueArgument(char switchLetter, string name, string description, params object[] formatArgs)
            : base(switchLetter, name, description, formatArgs)
        {
        }

        internal override string Usage
        {
            get { return "[-" + Letter + " <" + Name + ">]"; }
        }
    }
}
