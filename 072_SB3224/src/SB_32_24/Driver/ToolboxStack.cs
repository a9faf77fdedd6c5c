/*
 * Extension method that connects the driver's SIGNAL_OVERLOAD logical-OR parameter to the signal
 * overload flag of each meterable input and output on the DANTE sub-host.
 */
using System.Linq;

using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    static class ToolboxStack
    {
        /// <summary>
        /// this method configures the device tracking of Signal Overloading
        /// </summary>
        public static void ConnectConfig( this DanteDeviceDriver< DeviceParameterId > driver )
        {
            PriroraAssert.Assert( driver != null );

            var collection = driver.GetDeviceIOCollection( SubHostId.DANTE );

            // Inputs come before outputs, and OfType skips any IO that is not IMeterable. The
            // flags are copied into an array at call time, so IO added afterwards is not part of
            // this registration.
            driver.GetDeviceParameter< LogicalOrDeviceParameter >( DeviceParameterId.SIGNAL_OVERLOAD )
                            .RegisterSwitchParameters( collection.Inputs.Concat( collection.Outputs ).OfType< IMeterable >().Select( meterable => meterable.SignalOverloadFlagParameter ).ToArray() );
        }
    }
}
