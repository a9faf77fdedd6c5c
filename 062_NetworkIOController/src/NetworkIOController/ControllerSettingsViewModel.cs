/*
 * Backs the controller settings page: it hosts the Dante domain settings as a child view model,
 * reports the product version from the assembly and exports the bundled licence texts zip to a
 * removable drive. The export copies from a LicenceTexts folder next to the executable and reports
 * success or failure to the user through a local-machine user prompt dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace NetworkIOController
{
    internal class ControllerSettingsViewModel : ContainerViewModel
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("ExportLicenceZipFunction");

        private const string LicenceZipFileName = "LicenceTexts.zip";

        private readonly ModalDialogManager dialogManager;
        private readonly DanteDomainsSettingsViewModel danteDomainsViewModel;

        public ControllerSettingsViewModel()
        {
            AddChildren(new ViewModel[]
            {
                danteDomainsViewModel = new DanteDomainsSettingsViewModel(),
            });

            dialogManager = Singleton<ModalDialog>.Instance.DialogManager;
        }

        public string ProductVersion
        {
            get { return typeof(ControllerSettingsViewModel).Assembly.GetName().Version.ToString(); }
        }

        public DanteDomainsSettingsViewModel DanteDomainsViewModel
        {
            get { return danteDomainsViewModel; }
        }

        public void ExportLicenceTexts()
        {
            try
            {
                //Retrieving removable drives.
                DriveInfo removableDrive = DriveInfo.GetDrives()
                    .FirstOrDefault(drive => drive.DriveType == DriveType.Removable && drive.IsReady);

                //Diagnostic message if no removable drives are available.
                if (removableDrive == null)
                {
                    // With no ready removable drive nothing is written; the user is told and an
                    // error is logged before returning.
                    Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(new RequestData(DialogType.UserPrompt,
                        "Licence Texts Export", "No removable drives found", NetworkDisplayScope.LocalMachine,
                        RequestData.SetupMenuAppComponents()));
                    trace.TraceEvent(TraceEventType.Error, 0, "No removable drives found.");
                    return;
                }

                // Only the first ready removable drive in DriveInfo order is used; for a drive
                // named E:\ the target becomes E:\, then the export root folder, then Licences,
                // then LicenceTexts.zip.
                string destinationDir = Path.Combine(removableDrive.Name,
                    SystemFilePaths.ProductExportRootDirName, "Licences");

                if (!Directory.Exists(destinationDir))
                {
                    Directory.CreateDirectory(destinationDir);
                }

                string sourcePath = Path.Combine(ProcessUtil.ExecutableDirectory, "LicenceTexts", LicenceZipFileName);
                string fullDestinationPath = Path.Combine(destinationDir, LicenceZipFileName);
                
                // File.Copy without an overwrite flag throws if the target exists, so an earlier
                // export is deleted first.
                if (File.Exists(fullDestinationPath))
                {
                    File.Delete(fullDestinationPath);
                }

                File.Copy(sourcePath, fullDestinationPath);
                
                Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(new RequestData(DialogType.UserPrompt,
                    "Licence Texts Export", "License texts export finished.", NetworkDisplayScope.LocalMachine,
                    RequestData.SetupMenuAppComponents()));
            }
            catch (Exception ex)
            {
                // Any exception from drive lookup, directory creation, delete or copy ends here;
                // the user gets a failure prompt and the exception is logged in full.
                Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(new RequestData(DialogType.UserPrompt,
                    "Licence Texts Export", "License texts export failed: device not ready.", NetworkDisplayScope.LocalMachine,
                    RequestData.SetupMenuAppComponents()));
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to export licence texts information with {0}",
                    ex);
            }
        }
    }
}
