/*
 * Abstract base for the ConMon diagnostic console commands. Each subclass supplies a Cmd with its
 * name, help and handler, and reuses the shared argument definitions and parsing helpers defined
 * here. The helpers turn raw UserArgumentValues into channel types, directions, device names and
 * byte payloads. They report failures on the console or through the shared Trace source, and
 * signal them by a false or null result instead of an exception.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.Diagnostics.ConMon
{
	/// <summary>
	/// Diag Cmds based in CmdInterp
	/// </summary>
	public
		abstract
		class Command
	{
		#region Self Initializing

		protected Command()
		{
		}

		#endregion

		#region Command

		/// <summary>
		/// One TraceSource is shared by all commands; ManagerCommand temporarily changes its Switch
		/// level, which affects every user of it during that call.
		/// </summary>
		public static readonly TraceSource Trace = new SeverityTraceSource("DanteDotNet.Diagnostics.ConMon");
		public static readonly VendorId PriroraVendorId = new VendorId(new byte[] { 0x53 /*'S'*/
			, 0x53 /*'S'*/
			, 0x4C /*'L'*/
		});

		private const string ChannelTypeArgName = "channel";
		private const string ChannelTypeArgDescription = @"ConMon channel type (see PCHannels)";

		/// <summary>
		/// The mandatory and optional variants share one name, so the parsing helpers look up
		/// "channel" whichever of the two a command declared.
		/// </summary>
		protected static readonly MandatoryArgument MandatoryChannelTypeArg = new MandatoryArgument(ChannelTypeArgName,
			ChannelTypeArgDescription);

		protected static readonly OptionalArgument OptionalChannelTypeArg = new OptionalArgument(ChannelTypeArgName,
			ChannelTypeArgDescription);

		private const string ChannelDirectionArgName = "direction";
		private const string ChannelDirectionArgDescription = @"ConMon channel direction (see PDIRections)";

		protected static readonly MandatoryArgument MandatoryChannelDirectionArg = new MandatoryArgument(ChannelDirectionArgName,
			ChannelDirectionArgDescription);

		private const string DataArgName = "data";
		private const string DataArgDescription = @"Data to be sent";

		protected static readonly OptionalArgument OptionalDataArgument = new OptionalArgument(DataArgName,
			DataArgDescription);

		/// <summary>
		/// Built by each subclass; the shown implementations create a new Cmd on every read.
		/// </summary>
		public abstract CmdBase Cmd { get; }
		#endregion

		#region Utils

		public static void StandardPrintResult(string preamble, bool result)
		{
			if (result)
			{
				Trace.TraceEvent(TraceEventType.Information, 0, preamble + @" accepted");
			}
			else
			{
				Trace.TraceEvent(TraceEventType.Error, 0, preamble + @" rejected");
			}
		}

		#endregion

		#region Base Commands

		/// <summary>
		/// Any exception from enum parsing, for example an unknown name, is caught here; the user
		/// sees the valid names and the method returns false. The out value must still be assigned
		/// on that path, so it gets a cast of UInt16.MaxValue, which callers should not use.
		/// </summary>
		public static bool ExtractChannelType(UserArgumentValues args, out ChannelType channelType)
		{
			try
			{
				return args.GetEnumValueForArgument(ChannelTypeArgName, out channelType);
			}
			catch
			{
				Console.WriteLine(@"Invalid channel type.");
				global::DanteDotNet.Diagnostics.ChannelsCommand.PrintChannelTypes();
				channelType = (ChannelType)UInt16.MaxValue;
				return false;
			}
		}

		public static bool ExtractChannelDirection(UserArgumentValues args,
			out ChannelDirection channelDirection)
		{
			try
			{
				return args.GetEnumValueForArgument(ChannelDirectionArgName, out channelDirection);
			}
			catch
			{
				Console.WriteLine(@"Invalid channel direction.");
				global::DanteDotNet.Diagnostics.DirectionsCommand.PrintChannelDirections();
				// Inbound is only a placeholder on failure; the false return is what matters.
				channelDirection = ChannelDirection.Inbound;
				return false;
			}
		}

		/// <summary>
		/// Reads the "device name" argument, which this class does not declare, so a command
		/// calling this needs an argument with that exact name. It returns the Name of the device
		/// found by lookup rather than the typed text. It returns null after tracing a warning when
		/// the argument is missing, or an error when no device matches.
		/// </summary>
		public static string ExtractMandatoryDeviceName(UserArgumentValues args)
		{
			if (!args.GetValueForArgument(@"device name", out string deviceName))
			{
				Trace.TraceEvent(TraceEventType.Warning, 0, @"Usage error");
				return null;
			}

			DanteFacade.Browsing.Device device = deviceName.GetDevice();
			if (device == null)
			{
				Trace.TraceEvent(TraceEventType.Error, 0, @"Unknown device.");
				return null;
			}

			return device.Name;
		}

		/// <summary>
		/// Each char is cast to byte, keeping only its low 8 bits: "AB" gives {0x41, 0x42}, and
		/// U+0141 also gives 0x41. With no data argument the result is an empty array, not null.
		/// </summary>
		public static byte[] ExtractOptionalData(UserArgumentValues args)
		{
			return args.GetValueForArgument(DataArgName, out string data) 
				? data.Select(c => (byte)c).ToArray() 
				: new byte[0];
		}
		#endregion
	}
}
