/*
 * Command-line command that changes the switch VLAN configuration of one named device. It resolves
 * the device, parses the id as a SwitchVlanId name, traces the attempt and passes the change to
 * the device's switch VLAN handler.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.Severity;
using DanteFacade.ConMon;
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
	using static System.Console;

	/// <summary>
	/// Configures the switch VLAN of a given device.
	/// </summary>
	internal sealed class RoutingConfigSwitchVlanCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RoutingConfigSwitchVlanCommand"/> class.
		/// </summary>
		public RoutingConfigSwitchVlanCommand()
		{}

		private static readonly SeverityTraceSource traceSource =
			new SeverityTraceSource("ConfigureDeviceSwitchVlanCommand",
				SourceLevels.Information);

		// Argument definitions
		private static readonly Argument deviceNameArg =
			new MandatoryArgument("device name",
				"Exact name of the device whose switch VLAN config is to be changed.");
		/// <summary>
		/// The help text lists every SwitchVlanId name, so the options it shows always match the
		/// enum.
		/// </summary>
		private static readonly Argument switchVlanIdArg =
			new MandatoryArgument("id",
				"Switch VLAN config to switch to; options are: {0}.",
				System.Enum.GetNames(typeof(SwitchVlanId)).AsString(false, false, ","));

		/// <summary>Gets the command interpreter command instance for this command.</summary>
		public override Cmd Cmd
		{
			get
			{
				return new Cmd("CONFIGSWITCHVLAN",
					"Configure switch VLAN at a given device.",
					Execute, deviceNameArg, switchVlanIdArg);
			}
		}

		private void Execute ( UserArgumentValues args )
		{
			// A null device ends the command before any request is made.
			var device = GetExistingDeviceFromArg(args);
			if ( device == null )
				return ;

			// An id that is not a SwitchVlanId name also ends the command, before anything is
			// traced.
			if (!args.GetEnumValueForArgument<SwitchVlanId>(switchVlanIdArg.Name, out SwitchVlanId vlanId ) )
				return ;

			traceSource.TraceEvent ( TraceEventType.Information , 0 ,
				"Attempting to change the switch VLAN config of {0} to {1} via the command line." , device , vlanId ) ;

			// Only the request is made here; this command prints no outcome.
			device.SwitchVlanConfigHandler.RequestSetSwitchVlanConfig ( vlanId ) ;
		}
	}
}
