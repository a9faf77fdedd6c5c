using PRIRORA.A16_D16.Driver;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.A16_D16.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // A fresh classification is paired with the factory that will create the drivers.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new DeviceDriver.Factory(new DeviceClassification()));
        }
    }
}
