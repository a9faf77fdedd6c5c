/*
 * Abstract base for device lookup whose explicit ILooksUpDevices members, the device list and
 * lookup by id, always throw NotSupportedException.
 */
using System;
using DanteFacade;

namespace PRIRORA.WelveZo.Device
{
    internal abstract class Form : ILooksUpDevices
    {
        IxsaRio[] ILooksUpDevices.AllDevices
        {
            get { throw new NotSupportedException(); }
        }

        IxsaRio[] ILooksUpDevices.GetDevices(DeviceId deviceId)
        {
            throw new NotSupportedException();
        }
    }
}
