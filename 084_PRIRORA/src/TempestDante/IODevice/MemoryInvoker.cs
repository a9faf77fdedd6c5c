#region Using Directives

using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;

using PRIRORA.CmdInterp;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Diagnostics;

#endregion // Using Directives

namespace TempestDante.IODevice
{
    /// <summary>
    /// Shared, so every importer sees the same index-to-level map and the menu tree gets one branch
    /// per device.
    /// </summary>
    [  Export
    ,  PartCreationPolicy( CreationPolicy.Shared )
    ]
    sealed class MemoryInvoker
    {
        [  Import
        ]
        private DeviceCommandLevel deviceCommandLevel;

        /// <summary>
        /// Keyed by the driver's index on its host, so two drivers with the same index share one
        /// branch.
        /// </summary>
        private readonly Dictionary<int, CmdLevel> deviceLevels =
            new Dictionary<int, CmdLevel>();

        /// <summary>
        /// For example, index 3 gives the menu item "D3".
        /// </summary>
        private static string FormatMenuItem(
          int index)
        {
            return "D"
                 + index.ToString(
                     CultureInfo.InvariantCulture
                   );
        }

        private static string FormatMenuDescription(
          int index )
        {
            return string.Format(
                     "Diagnostics for the device at index {0}.",
                     index
                   );
        }

        private static CmdLevel BuildDeviceLevel( int index )
        {
            var level =
                  new CmdLevel(
                    FormatMenuItem( index ),
                    FormatMenuDescription( index )
                  );

            return level;
        }

        private static void AddDeviceCommands(
          CmdLevel level,
          DanteDeviceDriver driver )
        {
            new PRIRORA.IODevice.Diagnostics.IndexedDeviceNameCommand(
              driver.Host,
              driver.IndexOnHost,
              level
            );

            PRIRORA.IODevice.Diagnostics.Extensions.AddCommands(
              driver,
              level
            );
        }

        /// <summary>
        /// Create a new diagnostic branch for a newly discovered device.
        /// </summary>
        /// <param name="driver">
        /// Newly-discovered device to add diagnostic menus for.
        /// </param>
        /// <returns>
        /// True if a new diagnostic branch was created (i.e. that the device
        /// wasn't already known).  False otherwise.
        /// </returns>
        public bool PublishDirectory(
          DanteDeviceDriver
          driver )
        {
            // The lookup, insert and menu add run under one lock so that concurrent discovery of
            // the same index cannot add two branches.
            lock( this.deviceLevels )
            {
                var index = driver.IndexOnHost;
                if ( this.deviceLevels.ContainsKey( index ) )
                {
                    return false;
                }

                // The branch is filled with commands before it goes into the map and the menu, so
                // it is never shown half built.
                var node = BuildDeviceLevel( index );
                AddDeviceCommands( node, driver );
                this.deviceLevels.Add( index, node );
                deviceCommandLevel.UpdateWindow.AddCmd( node );

                return true;
            }
        }

        /// <summary>
        /// Remove a diagnostic branch for a newly discontinued device.
        /// </summary>
        /// <param name="driver">
        /// Newly-discontinued device to remove diagnostic menus for.
        /// </param>
        /// <returns>
        /// True if a diagnostic branch was removed (i.e. that the device
        /// was previously known and inserted in the menu tree).  False
        /// otherwise.
        /// </returns>
        public bool ReduceStore(
          DanteDeviceDriver
          driver )
        {
            // Uses the same lock as PublishDirectory, so adding and removing a branch for one
            // index never interleave.
            lock( this.deviceLevels )
            {
                var index = driver.IndexOnHost;
                CmdLevel node;
                if ( !this.deviceLevels.TryGetValue( index, out node ) )
                {
                    return false;
                }

                // The node must be taken from the map before the entry is removed, because it is
                // needed to detach the menu entry.
                deviceCommandLevel.UpdateWindow.RemoveCmd( node );
                this.deviceLevels.Remove( index );

                return true;
            }
        }
    }
}
