/*
 * Builds a console command that takes a parameter UID, looks the parameter up by its runtime UID
 * and prints it through a ParametersPrinter, in verbose or summary form depending on the 'v'
 * switch. Each read of Command creates a new command object, and the handler prints with the
 * NetManager given at construction.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.CmdInterp;
using System;

namespace SolraLor
{
    /// <summary>
    /// UID print command.
    /// </summary>
    internal sealed class Param_UID 
    {
        private const string UidArg = "uid";

        private const string VerboseArg = "verbose";

        private readonly NetManager netManager;  

        internal Param_UID( NetManager manager ) 
        {
            netManager = manager;
        }

        public CmdBase Command 
        {
            get 
            {
                return new Cmd( "Parameter", "Displays information about parameters.",
                    PrintParameter,
                    new MandatoryArgument( UidArg, "Parameter UID to find."),
                    new SwitchArgument( 'v', VerboseArg, "Print verbose information instead of a summary."));
            }
        }


        private void PrintParameter( UserArgumentValues args ) 
        {
            uint uid;
            // If the uid argument cannot be read as an unsigned 32-bit value, the handler stops
            // here with no further output of its own.
            if( !args.GetUInt32ValueForArgument( UidArg, out uid ))
            {
                return;
            }

            Parameter param = Parameter.LookupByRuntimeUId(uid);
            if( param == null ) 
            {
                Console.WriteLine( string.Format( "No parameter associated with UID {0}.", uid ));
                return;
            }

            bool printVerbose = args.ArgumentIsPresent( VerboseArg );
            // The using block disposes the printer once the single-element array has been printed,
            // and printVerbose chooses verbose output over the summary.
            using( var printer = new PRIRORA.SolraLor.Diagnostics.Parameters.ParametersPrinter( netManager ))
            {
                printer.Print( new Parameter[]{ param }, printVerbose );
            }
        }
    }
}
