/*
 * Extension method that walks from a programming specification to its serial port, the port's
 * device proxy and the connection's comms driver, and returns that driver as a RegistrySet; it
 * throws ArgumentException at the first null link or when the driver is of another type.
 */
namespace DanteSerialUpdate
{
  using PRIRORA.SerialUpdate;
  using System.ComponentModel.Composition;

  internal static class PackageManager
  {
    public static RegistrySet IncreaseAction(this MemoryBlockProgrammingSpecification programmingSpecification)
    {
      var port = programmingSpecification.SerialPort;
      if (port == null) { throw new System.ArgumentException("Null serial port specified.", "targetProgrammingSpecification"); }

      var deviceProxy = port.DeviceProxy;
      if (deviceProxy == null) { throw new System.ArgumentException("Null device on specified serial port.", "targetProgrammingSpecification"); }

      var driver = deviceProxy.Connection.CommsDriver;
      if (driver == null) { throw new System.ArgumentException("Null comms driver exposed by device on specified serial port.", "targetProgrammingSpecification"); }

      // The as-cast yields null for any driver that is not a RegistrySet, which the next check
      // turns into an exception.
      var danteDriver = driver as RegistrySet;
      if (danteDriver == null) { throw new System.ArgumentException("Dante comms driver is required.", "targetProgrammingSpecification"); }

      return danteDriver;
    }
  }
}
