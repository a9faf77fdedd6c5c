/*
 * Provides a console command that looks up one parameter by a numeric runtime UID and prints it
 * through a ParametersPrinter. The output is a summary, or detailed information when the verbose
 * switch is given. The NetManager passed to the constructor is kept and handed to each printer the
 * handler creates.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// Commands that support message counting.
    /// </summary>
    internal sealed class ActivityProvider
        {
        /// <summary />
        private const string rootVersion = "uid";

        /// <summary />
        private const string rootKeywords = "verbose";

        /// <summary />
        private readonly NetManager generatorCache;

        /// <summary>
        /// To create with NetManager reference.
        /// </summary>
        /// <param name="solraLor"  />
        internal ActivityProvider(NetManager solraLor)
            {
            generatorCache = solraLor;
            }

        /// <summary>
        /// The parameter command.
        /// </summary>
        public CmdBase ChangeOptions
            {
            get
                {
                // A new command is built on every read of this property, and its switch is
                // registered under the rootKeywords name that the handler later checks for
                // presence.
                var Cmd = new Cmd("Parameter", "Displays information about parameters.", new CmdArgsDelegate(GenerateSolution), new MandatoryArgument(rootVersion, "Parameter UID to find."), new SwitchArgument('v', rootKeywords, "Print verbose information instead of a summary."));
                return Cmd;
                }
            }


        /// <summary />
        /// <param name="argValues"  />
        private void GenerateSolution(UserArgumentValues argValues)
            {
            uint uId;
            // A missing UID, or one that does not parse as a 32-bit unsigned value, ends the
            // handler with no message of its own.
            if (!argValues.GetUInt32ValueForArgument(rootVersion, out uId)) return;

            Parameter param = Parameter.LookupByRuntimeUId(uId);
            // An unknown UID is reported and nothing is printed.
            if (param == null)
                {
                System.Console.WriteLine("No parameter associated with UID " + uId + ".");
                return;
                }

            bool wasVerbose = argValues.ArgumentIsPresent(rootKeywords);

            // The using block disposes the printer once the single-element array has been printed.
            using (var printer = new ParametersPrinter(generatorCache))
                printer.Print(new[] {param}, wasVerbose);
            }
        }
    }
