/*
 * Provides a do-nothing implementation of IServesMetering and IDisposable. Start, Stop,
 * RemoveDevice and Dispose have empty bodies and are explicit interface members, so they can only
 * be reached through those interfaces.
 */
using System;
using PRIRORA.DanteDotNet.ConMon;

namespace TempestDante
{
    abstract class MeteringServerBase : IDisposable, PRIRORA.TempestDante.IServesMetering
    {
        protected MeteringServerBase()
        {
        }

        void IDisposable.Dispose()
        {
        }

        #region IServesMetering Implementation

        void PRIRORA.TempestDante.IServesMetering.Start(Client client)
        {
        }

        void PRIRORA.TempestDante.IServesMetering.Stop()
        {
        }

        void PRIRORA.TempestDante.IServesMetering.RemoveDevice(DanteFacade.DeviceId deviceId)
        {
        }

        #endregion
    }
}
