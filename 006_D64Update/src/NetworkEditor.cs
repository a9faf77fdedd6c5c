/*
 * Limits a Dante update tool to one device model and supplies what the serial update framework
 * needs for it. The node filter and the device handler both read the same supported model list, so
 * a node passes the filter, and the handler lists a model as supported, only when its model id is
 * in that list. The data path provider passes the handler on together with a firmware folder under
 * the host process directory. Sessions built by the handler wait ten times the base time for
 * download start, page confirmation and end of programming.
 */
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using System.Collections.Generic;
using System.Linq;

namespace D64.Update
{
	internal sealed class NodeFilterProvider : IProvidesNodeFilters
	{
		public NodeFilterProvider()
		{
		}

		public NodeFilter[] Filters
		{
			get
			{
				return new NodeFilter[]
				{
					new NodeFilter(IsSupportedDevice)
				};
			}
		}

		/// <summary>
		/// A node that is not a Device, or has a null model id, is rejected; otherwise its id is
		/// compared with Equals against each supported id.
		/// </summary>
		private bool IsSupportedDevice(NetworkNode node)
		{
			Id64 modelId = (node as Device)?.ModelId;
			if (modelId != null)
				return SupportedModels.ModelIds.Any(id => id.Equals(modelId));
			else
				return false;
		}
	}

	internal static class SupportedModels
	{
		private static readonly Id64 D64ModelId = new byte[] { 171, 23, 155 }.ConvertToId();

		public static IEnumerable<Id64> ModelIds
		{
			get
			{
				// This is the only supported model, so adding an id here widens both the node
				// filter and the handler's model list.
				yield return D64ModelId;
			}
		}
	}

	internal sealed class ProgramDataPathProvider : IProvidesProgramDataPath
	{
		public const string DirectoryName = "D64_Firmware";

		internal ProgramDataPathProvider(D64DeviceHandler deviceHandler)
		{
			this.deviceHandler = deviceHandler;
		}

		public PRIRORA.DanteSerialUpdate.DanteProgrammableDeviceHandler DeviceHandler => deviceHandler;

		public string DirectoryPath => PRIRORA.SerialUpdate.ProgramDataHelper.HostProcessDirectoryPath + "\\D64_Firmware";

		private readonly PRIRORA.DanteSerialUpdate.DanteProgrammableDeviceHandler deviceHandler;
	}

	internal sealed class D64DeviceHandler : PRIRORA.DanteSerialUpdate.DanteProgrammableDeviceHandler
	{
		public D64DeviceHandler()
		{
		}

		public override IEnumerable<PRIRORA.WelveZo.Version> SupportedDeviceContractVersions
		{
			get
			{
				yield return new PRIRORA.WelveZo.Version(2, 0);
				yield return new PRIRORA.WelveZo.Version(3, 0);
			}
		}

		protected override IEnumerable<Id64> SupportedModelIds
		{
			get { return SupportedModels.ModelIds; }
		}

		public override PRIRORA.SerialUpdate.ProgrammingSession BuildProgrammingSession(PRIRORA.SerialUpdate.MemoryBlockProgrammingSpecification memoryBlockSpecification)
		{
			return new D64ProgrammingSession(memoryBlockSpecification);
		}
	}

	internal sealed class D64ProgrammingSession : PRIRORA.DanteSerialUpdate.DanteProgrammingSession
	{
		private const int TimeoutMultiplier = 10;

		public D64ProgrammingSession(PRIRORA.SerialUpdate.MemoryBlockProgrammingSpecification specification)
			: base(specification)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(specification != null);
		}

		/// <summary>
		/// Multiplies the tick count, so a base timeout of 2 seconds becomes 20 seconds.
		/// </summary>
		private static System.TimeSpan ScaleTimeout(System.TimeSpan timeout)
		{ return new System.TimeSpan(timeout.Ticks * TimeoutMultiplier); }

		public override System.TimeSpan StartDownloadCommandTimeout { get { return ScaleTimeout(base.StartDownloadCommandTimeout); } }

		public override System.TimeSpan ConfirmPageTimeout { get { return ScaleTimeout(base.ConfirmPageTimeout); } }

		public override System.TimeSpan EndProgrammingResponseTimeout { get { return ScaleTimeout(base.EndProgrammingResponseTimeout); } }
	}
}
