/*
 * Builds the "Parameter" console command, which shows one parameter chosen by its runtime UID.
 * When the command runs, FormatPciture looks the UID up with Parameter.LookupByRuntimeUId and
 * prints a message if nothing matches. Otherwise it prints the match with a ParametersPrinter
 * built on the NetManager given to the constructor. The verbose switch chooses between detailed
 * output and a summary.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Parameters;
using CmdNetCommand = PRIRORA.CmdInterp.Cmd;
using CmdBase = PRIRORA.CmdInterp.CmdBase;
using Argument = PRIRORA.CmdInterp.Argument;
using SwitchArgument = PRIRORA.CmdInterp.SwitchArgument;
using MandatoryArgument = PRIRORA.CmdInterp.MandatoryArgument;
using UserArgumentValues = PRIRORA.CmdInterp.UserArgumentValues;
using PRIRORA.SolraLor.Diagnostics.Parameters;

namespace SolraLor
{
    sealed class StubFactoryPluginEventArgs
    {
        private const string ParamUIdArg = "uid";
        private const string Verbose = "verbose";

        private readonly PRIRORA.SolraLor.NetManager generatorID;

        internal StubFactoryPluginEventArgs(PRIRORA.SolraLor.NetManager solralor)
        {
            generatorID = solralor;
        }

        /// <summary>
        /// Each read returns a new command object bound to FormatPciture. The UID argument is
        /// mandatory, while the switch is optional.
        /// </summary>
        public CmdBase PublishQueue
        {
            get
            {
                return new CmdNetCommand(
                    "Parameter",
                    "Displays information about parameters.",
                    FormatPciture,
                    new Argument[]
                    {
                        new MandatoryArgument
                        (
                            argName: ParamUIdArg,
                            Description: "Parameter UID to find."
                        ),
                        new SwitchArgument
                        (
                            switchLetter: 'v',
                            switchLongName: Verbose,
                            Description: "Print verbose information instead of a summary."
                        )
                    });
            }
        }

        /// <summary>
        /// Reads the mandatory UID as a uint. If that read fails, the method returns without
        /// printing anything itself.
        /// </summary>
        private void FormatPciture(UserArgumentValues args)
        {
            uint uid;
            if (!args.GetUInt32ValueForArgument(ParamUIdArg, out uid))
            {
                return;
            }

            Parameter p = Parameter.LookupByRuntimeUId(uid);
            if (p == null)
            {
                Console.WriteLine(string.Format("No parameter associated with UID {0}.", uid));
                return;
            }

            bool verbose = args.ArgumentIsPresent(Verbose);
            // The printer is created for this one call and disposed by the using block even if
            // Print throws. It receives a single-element array holding only the parameter that was
            // found.
            using (ParametersPrinter printer = new ParametersPrinter(generatorID))
            {
                printer.Print(new[] { p }, verbose);
            }
        }
    }
}
