/*
 * Adds every exported IDeviceCommand to the device diagnostics command level when the server
 * starts. MEF calls OnImportsSatisfied only after both imports are filled, so the level is
 * available when each command's BuildCmd result is added. Commands are added in the order MEF
 * enumerates them.
 */
#region Using Directives

using System.Collections.Generic;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.TempestDante.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Composition;

#endregion // Using Directives

namespace TempestDante.IODevice
{
    [  Export(typeof(IServerBootstrapComponent))
    ]
    sealed class ToolboxDictionary
      : IServerBootstrapComponent
      , IPartImportsSatisfiedNotification
    {
        [  Import
        ]
        private DeviceCommandLevel deviceCommandLevel;
        
        [  ImportMany
        ]
        private IEnumerable<IDeviceCommand> deviceCommands;
        
        #region IPartImportsSatisfiedNotification Interface

        public void OnImportsSatisfied()
        {
            var level = this.deviceCommandLevel.UpdateWindow;
            foreach ( var cmd in deviceCommands )
            {
                level.AddCmd( cmd.BuildCmd() );
            }
        }

        #endregion // IPartImportsSatisfiedNotification Interface
    }
}
