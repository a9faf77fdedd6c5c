/*
 * Declares one assembly-internal enumeration with three members.
 */
using Utils;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Utils.Log;
using System.Windows.Controls;
using Microsoft.Win32;

using TempestDante.IODevice.ViewModels;
using UIFramework.Assigner;
using UIFramework;
using UIFramework.UsrControls;
using VirtualKeyboard;
using System.Windows.Controls.Primitives;
using DanteStageBoxGUI.ViewModels;
using SB_16_12.ViewModels;

using SB_32_24.ViewModels;

namespace DanteStageboxGUI {
    enum PackageList {
        /// <summary>
        /// Implicit numbering starts at 0, so an unassigned PackageList reads as OwnAll.
        /// </summary>
        OwnAll,
        TakeAll,
        /// <summary>
        /// ReleaseAll gets 2 and TakeAll 1, and reordering members changes these values.
        /// </summary>
        ReleaseAll
    }
}
