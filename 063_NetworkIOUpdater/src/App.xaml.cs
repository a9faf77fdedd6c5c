/*
 * Supplies the process's local host identity: one Host named "Updater" with DeviceID "None" and
 * the "Network I/O Updater" classification, plus a newly created GroupingID. Bootstrapper
 * registers an instance with LocalHostProviderManager before any core components are imported.
 */
using System.Windows;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Platform.Cryptography;
using PRIRORA.TempestDante.Construction;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.TempestUtils;
using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.VirtualKeyboard;

namespace NetworkIOUpdater
{
    public class ContextEventArgs : IProvidesLocalHost {
        private readonly Host _localHost;
        private readonly GroupingID _hostGroupingId;

        public ContextEventArgs() {
            _hostGroupingId = new GroupingID();
            // Both values are built once here and the fields are readonly, so each read of
            // LocalHost or HostGroupingId on one instance returns the same objects.
            _localHost = new Host("Updater", new DeviceID("None"), new Classification("Network I/O Updater"));
        }

        public Host LocalHost {
            get { return _localHost; }
        }
        public GroupingID HostGroupingId {
            get {
                return _hostGroupingId;
            }
        }
    }
}
