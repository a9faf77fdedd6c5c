/*
 * Turns an instance identifier into an OwnerId by reversing its device ID bytes and reading the
 * first eight as a UInt64. A null anywhere in the chain yields null.
 */
using System;
using System.Linq;
using DanteFacade;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public static class OwnerIdExtensions
    {
        public static OwnerId ToOwnerId(this InstanceId instanceId)
        {
            byte[] bytes = instanceId?.DanteDeviceId?.Bytes?.Reverse().ToArray();

            if (bytes != null) return new OwnerId(BitConverter.ToUInt64(bytes, 0));

            return null;
        }
    }
}
