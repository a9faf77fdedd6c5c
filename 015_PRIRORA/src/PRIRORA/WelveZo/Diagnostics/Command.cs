/*
 * Defines the shared base for diagnostic console commands: each subclass supplies its console
 * command through BuildCmd. The constant names and shared argument objects let every command
 * declare, and later look up, the operation and destination arguments under one name.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Diagnostics
{
    /// <summary>
    /// Base for each diagnostic console command; every exported subclass is imported by
    /// PriroraConmon and its BuildCmd is added under the PRIRORA level.
    /// </summary>
    public abstract class Command
    {
        public const string OperationNameArgumentName = "operation";
        public const string OperationNameArgumentHelp = "Name of the operation to be performed";
        public const string DestinationDeviceNameArgumentName = "destination";
        public const string DestinationDeviceNameArgumentHelp = "Name of the destination device";

        public static readonly MandatoryArgument MandatoryOperationNameArgument = new MandatoryArgument(OperationNameArgumentName, OperationNameArgumentHelp);
        public static MandatoryArgument MandatoryDeviceNameArgument = new MandatoryArgument(DestinationDeviceNameArgumentName, DestinationDeviceNameArgumentHelp);
        /// <summary>
        /// Uses the same destination name as the mandatory form, given with the 'd' switch, so a
        /// lookup by DestinationDeviceNameArgumentName works for either form.
        /// </summary>
        public static SwitchArgument SwitchedDeviceNameArgument = new SwitchArgument('d', DestinationDeviceNameArgumentName, DestinationDeviceNameArgumentHelp);

        public abstract CmdBase BuildCmd { get; }
    }
}
