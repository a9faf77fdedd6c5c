/*
 * Produces a flag device parameter bound to the shared overload listener registry, and gives it a
 * reset callback so that clearing a latched overload goes to the shared slot updater.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.Metering;
using TempestDante.IODevice;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    /// <summary>
    /// Builds the device parameter for a signal overload flag.
    /// </summary>
    public sealed class SignalOverloadFlagParameterFactory : ParameterFactory
    {
        public SignalOverloadFlagParameterFactory()
        {
            
        }
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // The callback passes on only the handler's meter slot number.
            return new SignalOverloadListenerFlagDeviceParameter(context, SignalOverloadListenerRegistry.Instance){
                ResetLatchedOverloadCallback = handler => SlotUpdater.Instance.ResetLatchedOverload(handler.MeterSlotNumber)
            };
        }
    }
}
