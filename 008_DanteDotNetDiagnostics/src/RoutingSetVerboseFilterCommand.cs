/*
 * Implements SetVerboseFilter. When a name filter is supplied, it prints the filter and passes it
 * to Device.SetVerboseTraceFilter. Without one, it does nothing and prints nothing.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using DanteFacade.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the SetVerboseFilter command.
    /// </summary>
    internal sealed class RoutingSetVerboseFilterCommand : Command
    {
        private static readonly Argument nameFilterArg = new OptionalArgument("name", "Partial name filter.");

        /// <inheritdoc />
        public override Cmd Cmd => new Cmd(
                                       "SetVerboseFilter",
                                       "Sets the trace source to verbose for devices whose names partially match the supplied string.",
                                       Execute,
                                       nameFilterArg);

        private void Execute(UserArgumentValues args)
        {
            // The argument is optional, so a false return is the normal no-argument case rather
            // than an error, and it leaves the current filter unchanged.
            if (args.GetValueForArgument(nameFilterArg.Name, out string filter))
            {
                Console.WriteLine("Setting routing device trace filter to : {0}.", filter);
                Device.SetVerboseTraceFilter(filter);
            }
        }
    }
}
