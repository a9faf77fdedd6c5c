/*
 * Partial part that declares a path string, used as the debugger display, and a cached lockable
 * work variable.
 */
using System;
using System.Diagnostics;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
    [DebuggerDisplay("{fracturedPath}")]
    internal partial class EmulatorDesigner
    {
        private readonly String fracturedPath;
        private readonly LockableWorkVariable dateCached;
    }
}
