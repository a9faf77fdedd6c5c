/*
 * Provides the Parameter console command, which looks up a parameter by its runtime UID and prints
 * it through a ParametersPrinter bound to the NetManager given at construction. The -v switch
 * chooses verbose output over a summary.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using CmdInterp;
    using Diagnostics.Parameters;
    using Parameters;

    internal sealed class XmlFileConverter
    {
        private readonly NetManager _solraLor;
        private const string Uid = "uid";
        private const string Verbose = "verbose";

        internal XmlFileConverter(NetManager solraLor)
        {
            _solraLor = solraLor;
        }

        public CmdBase PrintEditor { get {
            return new Cmd("Parameter", "Displays information about parameters.",
                PerformParameter,
                new MandatoryArgument(Uid, "Parameter UID to find."),
                new SwitchArgument('v', Verbose, "Print verbose information instead of a summary."));

        }}

        private void PerformParameter(UserArgumentValues prompts)
        {
            uint puid;
            // A UID that cannot be parsed returns silently, with no console message, unlike a UID
            // that parses but matches no parameter.
            if (!prompts.GetUInt32ValueForArgument(Uid, out puid))
            {
                return;
            }

            var parameter = Parameter.LookupByRuntimeUId(puid);
            if (parameter == null)
            {
                Console.WriteLine(String.Format("No parameter associated with UID {0}.", puid));
                return;
            }

            var printVerbose = prompts.ArgumentIsPresent(Verbose);
            // The using block disposes the printer after this single print. The parameter is
            // wrapped in a one-element array to fit Print's signature.
            using (var printer = new ParametersPrinter(_solraLor))
            {
                printer.Print(new[] {parameter}, printVerbose);
            }
        }
    }
}
