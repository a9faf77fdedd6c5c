/*
 * Base for the diagnostic command providers that MEF collects: each subclass supplies one Cmd and
 * reuses the argument definitions declared here. The imported ClientBuilder gives subclasses the
 * ConMon client they send messages through.
 */
namespace WelveZo.Diagnostics
{
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.DanteDotNet.Diagnostics.ConMon;
    using PRIRORA.CmdInterp;
    using System.ComponentModel.Composition;

    internal abstract class CommandProvider
    {
        public const string OperationArgumentName = "operation";
        public const string OperationArgumentDescription = "Name of the operation to be performed";
        public const string DestinationArgumentName = "destination";
        public const string DestinationArgumentDescription = "Name of the destination device";

        /// <summary>
        /// The name literals match the constants above, so lookups by OperationArgumentName and
        /// DestinationArgumentName find these arguments.
        /// </summary>
        public static readonly MandatoryArgument OperationArgument = new MandatoryArgument("operation", "Name of the operation to be performed");
        public static MandatoryArgument DestinationArgument = new MandatoryArgument("destination", "Name of the destination device");
        public static SwitchArgument DestinationSwitch = new SwitchArgument('d', "destination", "Name of the destination device");

        /// <summary>
        /// MEF sets this field during composition, after the constructor runs, so ConMonClient only
        /// works once the part is composed.
        /// </summary>
        [Import]
        private ClientBuilder clientBuilder;

        public abstract Cmd Command
        {
            get;
        }

        protected Client ConMonClient => clientBuilder.Client;
    }
}
