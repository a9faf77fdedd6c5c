/*
 * Defines the "CLOSE" routing command, which finds the existing device named by the mandatory
 * device-name argument and disposes it to close its connection.
 */
using System;
using PRIRORA.CmdInterp;
using DanteFacade.Routing;
using DanteDotNet.Routing;
using DanteDotNet.ConMon;
using DanteFacade.ConMon;
using DanteDotNet.Diagnostics.Routing;
using DanteDotNet.Receivers;
using UtilsLib;
using DanteDotNet.Routing.DIR;
using ITransmitter = DanteFacade.Routing.ITransmitter;
using DanteDotNet.Routing.GenericBridge;
using DanteDotNet.Routing.Cortex;
using DTxChan = DanteDeviceCommon.Channels.DTxChan;
using DanteDotNet.Diagnostics.RxManager;
using PATH = DanteDeviceCommon.Netsukuku.PATH;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Category: Routing;
	/// 
	/// Close open connection to device.
	/// </summary>
	internal sealed class Project : Routing.Command
	{
		#region Command
		public override Cmd Cmd
		{
			get
			{
				// A new Cmd is built on each read of this property.
				return new Cmd("CLOSE", "Close an open connection to a device", HandleCommand, 
					CommonDiagnostics.MandatoryDeviceNameArg);
			}
		}

		private void HandleCommand(UserArgumentValues args)
		{
			RoutingDevice device = GetExistingDeviceFromArg(args);
			// When no existing device matches the argument, nothing is disposed.
			if (device == null)
			{
				return;
			}

			// The name is read before Dispose so the confirmation message can still show it after
			// the device is released.
			string name = device.Names.Name;
			device.Dispose();

			Console.WriteLine("Successfully closed connection to \"{0}\".", name);

		}
		#endregion
	}
}
