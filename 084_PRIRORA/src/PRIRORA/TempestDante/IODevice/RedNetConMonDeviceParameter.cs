/*
 * An empty parameter type for RedNet ConMon devices, with no fields or behaviour.
 */
namespace PRIRORA.TempestDante.IODevice
{
    public class RedNetConMonDeviceParameter
    {
        public RedNetConMonDeviceParameter()
        {
        }
    }
}
