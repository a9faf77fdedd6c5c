/*
 * An immutable set of options for one device update. It resolves the target device by name and
 * produces a DanteProgrammingSpecification from a SerialProgrammingSpecificationBuilder, applying
 * the reload, interactive and optional page-size settings.
 */
using System.Diagnostics;
using PRIRORA.DanteUpdateServer;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Linq;

namespace PRIRORA.DanteUpdateServer
{
	public sealed class RunUpdateParams
	{
		static readonly TraceSource trace = new SeverityTraceSource("RunUpdateParams");

		readonly string targetDeviceName;
		readonly string updateFilesDirectoryPath;
		readonly uint? bytesPerProgramDataPage;
		readonly bool reloadDeviceAfterSuccess;
		readonly bool runInteractively;

		public RunUpdateParams(string targetDeviceName,
			string updateFilesDirectoryPath = null,
			uint? bytesPerProgramDataPage = null,
			bool reloadDeviceAfterSuccess = false,
			bool runInteractively = false)
		{
			// The device name is required; the other options may be left at their defaults.
			PriroraAssert.Assert(!string.IsNullOrEmpty(targetDeviceName));

			this.targetDeviceName = targetDeviceName;
			this.updateFilesDirectoryPath = updateFilesDirectoryPath;
			this.bytesPerProgramDataPage = bytesPerProgramDataPage;
			this.reloadDeviceAfterSuccess = reloadDeviceAfterSuccess;
			this.runInteractively = runInteractively;
		}

		public string TargetDeviceName => targetDeviceName;
		public string UpdateFilesDirectoryPath => updateFilesDirectoryPath;
		public uint? BytesPerProgramDataPage => bytesPerProgramDataPage;
		public bool ReloadDeviceAfterSuccess => reloadDeviceAfterSuccess;
		public bool RunInteractively => runInteractively;

		internal DanteProgrammingSpecification CreateSpecification(global::DanteUpdateServer.SerialProgrammingSpecificationBuilder specificationBuilder)
		{
			PriroraAssert.Assert(specificationBuilder != null);

			// Takes the first valid device whose name matches; later devices with the same name
			// are ignored.
			DanteFacade.Browsing.Device targetDevice = DanteFacade.Browsing.Device.GetAllValidDevices().FirstOrDefault(IsTargetDevice);
			if (targetDevice == null) {
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to specify update: no such device known.");
				// Callers must handle a null result when no valid device has the target name.
				return null;
			}

			// A null directory path is passed through unchanged to the builder.
			var specification = specificationBuilder.GetProgrammingSpecification(targetDevice, UpdateFilesDirectoryPath);
			specification.ReloadTargetOnSuccess = ReloadDeviceAfterSuccess;
			specification.RunInteractively = RunInteractively;

			// The page size is overridden only when one was given; otherwise the builder's value
			// stays.
			if (BytesPerProgramDataPage.HasValue) specification.BytesPerProgramDataPage = BytesPerProgramDataPage.Value;

			return specification;
		}

		public override string ToString()
		{
			return string.Format("Run update \"{0}\" from {1} (page size: {2}, reload: {3}, interactive: {4})",
				TargetDeviceName, UpdateFilesDirectoryPath,
				(BytesPerProgramDataPage.HasValue ? BytesPerProgramDataPage.Value : "unspecified"),
				ReloadDeviceAfterSuccess, RunInteractively);
		}

		bool IsTargetDevice(DanteFacade.Browsing.Device device)
		{
			// The comparison is ordinal and case-sensitive, so "Amp" does not match "amp".
			return (device.Name == TargetDeviceName);
		}
	}
}
