/*
 * Registers a SYSTEMRESET command that takes a device name and a reset mode. It looks up an
 * already open device, parses the mode into a SystemResetMode value, logs the action and asks the
 * device to reset. If the lookup or the parse fails, it returns without sending anything.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Implements a diagnostic command to send a system reset command to a device.
	/// </summary>
	internal sealed class DeviceSystemResetCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
	{
		private static readonly SeverityTraceSource traceSource
			= new SeverityTraceSource("DeviceSystemResetCommand", SourceLevels.Information);

		/// <summary>
		/// The help text lists the SystemResetMode names joined with ", ", so a new enum member
		/// appears in the help without editing this string.
		/// </summary>
		private static readonly Argument ModeArg
			= new MandatoryArgument("mode", "System reset mode to undertake; options are: {0}.", Enum.GetNames(typeof(SystemResetMode)).AsString(false, false, ", "));

		public DeviceSystemResetCommand()
			: base() { }

		public override Cmd Cmd
			=> new Cmd("SYSTEMRESET", "Sends a system reset command to a device.", Execute, CommonDiagnostics.MandatoryDeviceNameArg,
			           ModeArg);

		private void Execute(UserArgumentValues args)
		{
			RoutingDevice device = GetExistingDeviceFromArg(args);
			if (device == null)
			{
				return;
			}

			SystemResetMode mode;
			// If the value cannot be parsed into a SystemResetMode, the command stops and no reset
			// is sent.
			if (!args.GetEnumValueForArgument(ModeArg.Name, out mode)) { return; }
			// This is traced at Warning level, which passes the source's Information threshold.
			traceSource.TraceEvent(TraceEventType.Warning, 0, "Sending system reset command to {0} with mode {1}.", device, mode);
			device.RequestSystemReset(mode, "CmdCallback");
		}
	}
}
