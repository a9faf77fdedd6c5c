/*
 * Adds update support for one device model to a Dante programming framework. ComposeDriver
 * registers three pieces: a node filter, a device handler, and a firmware path provider that holds
 * that same handler instance. The filter and the handler both read their model list from
 * SupportedModels, so discovery and programming accept the same devices. Programming sessions
 * built by the handler report three timeouts at ten times the base values.
 */
using D64.Update;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Version = PRIRORA.WelveZo.Version;

namespace D64.Update
{
	internal sealed class ModelNodeFilterProvider : IProvidesNodeFilters
	{
		public NodeFilter[] Filters
		{
			get
			{
				return new NodeFilter[]
				{
					new NodeFilter(new Func<NetworkNode, bool>(this.IsSupportedDevice))
				};
			}
		}

		/// <summary>
		/// Rejects nodes that are not Device instances and devices with a null model id. Otherwise
		/// the node passes when its model id Equals one of SupportedModels.Ids.
		/// </summary>
		private bool IsSupportedDevice(NetworkNode node)
		{
			Device device = node as Device;
			Id64 modelId = device != null ? device.ModelId : null;
			return modelId != null && Enumerable.Any<Id64>(SupportedModels.Ids, (Id64 id) => id.Equals(modelId));
		}
	}

	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}

namespace PRIRORA.D64.Update
{
	public static class DriverComposer
	{
		public static void ComposeDriver()
		{
			// ComposeDriver must run before the framework can list or program these devices. The
			// handler created below is registered and also passed to the path provider.
			NodeFilterProvidersImporter.Instance.RegisterProvider(new ModelNodeFilterProvider());
			D64DeviceHandler deviceHandler = new D64DeviceHandler();
			ProgrammableDeviceHandlerRegistry.Instance.Register(deviceHandler);
			ProgramDataPathProvidersRegistry.Instance.Register(new FirmwareDataPathProvider(deviceHandler));
		}
	}
}

namespace D64.Update
{
	internal static class SupportedModels
	{
		/// <summary>
		/// Holds the only model id yielded by Ids. It is built once from these three bytes.
		/// </summary>
		private static readonly Id64 ModelId = IdExtensions.ConvertToId(new byte[]
		{
			171,
			23,
			155
		});

		public static IEnumerable<Id64> Ids
		{
			get
			{
				yield return SupportedModels.ModelId;
				yield break;
			}
		}
	}

	internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath
	{
		public const string FirmwareDirectoryName = "D64_Firmware";

		private readonly DanteProgrammableDeviceHandler deviceHandler;

		public string DirectoryPath
		{
			get
			{
				// Joins the host process folder and the firmware folder name with a backslash, so
				// "C:\App" yields "C:\App\D64_Firmware".
				return ProgramDataHelper.HostProcessDirectoryPath + "\\D64_Firmware";
			}
		}

		internal FirmwareDataPathProvider(D64DeviceHandler deviceHandler)
		{
			this.deviceHandler = deviceHandler;
		}

		public DanteProgrammableDeviceHandler DeviceHandler
		{
			get
			{
				return this.deviceHandler;
			}
		}
	}

	internal sealed class D64DeviceHandler : DanteProgrammableDeviceHandler
	{
		public override IEnumerable<Version> SupportedDeviceContractVersions
		{
			get
			{
				// Lists 2.0 and 3.0 as the device contract versions this handler reports as
				// supported.
				yield return new Version(2, 0);
				yield return new Version(3, 0);
				yield break;
			}
		}

		protected override IEnumerable<Id64> SupportedModelIds
		{
			get
			{
				return SupportedModels.Ids;
			}
		}

		/// <summary>
		/// Each session built here uses the scaled timeouts of D64ProgrammingSession.
		/// </summary>
		public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
		{
			return new D64ProgrammingSession(memoryBlockSpecification);
		}
	}

	internal sealed class D64ProgrammingSession : DanteProgrammingSession
	{
		/// <summary>
		/// ScaleTimeout multiplies every overridden timeout by this factor.
		/// </summary>
		private const int TimeoutMultiplier = 10;

		public D64ProgrammingSession(MemoryBlockProgrammingSpecification specification) : base(specification)
		{
			PriroraAssert.Assert(specification != null);
		}

		/// <summary>
		/// Multiplies the tick count, so a 5 second base timeout becomes 50 seconds.
		/// </summary>
		private static TimeSpan ScaleTimeout(TimeSpan timeout)
		{
			return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
		}

		public override TimeSpan StartDownloadCommandTimeout
		{
			get
			{
				return D64ProgrammingSession.ScaleTimeout(base.StartDownloadCommandTimeout);
			}
		}

		public override TimeSpan ConfirmPageTimeout
		{
			get
			{
				return D64ProgrammingSession.ScaleTimeout(base.ConfirmPageTimeout);
			}
		}

		public override TimeSpan EndProgrammingResponseTimeout
		{
			get
			{
				return D64ProgrammingSession.ScaleTimeout(base.EndProgrammingResponseTimeout);
			}
		}
	}
}
