/*
 * Abstract bases with default interface answers. Hosts throw NotSupportedException when asked for
 * their I/O, and checkers reject every detected device by returning false.
 */
using System;
using System.Collections.Generic;

using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
    internal abstract class DanteDeviceIOHost : IHostsDanteDeviceIO
    {
        IEnumerable<DanteDeviceIO> IHostsDanteDeviceIO.DanteDeviceIO { get { throw new NotSupportedException(); } }
    }

    internal abstract class DetectedDeviceChecker : IChecksDetectedDevices
    {
        bool IChecksDetectedDevices.CheckDevice(DanteDeviceDriver device)
        {
            return false;
        }
    }
}
