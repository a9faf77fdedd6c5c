/*
 * Walks from a memory-block programming specification through its serial port, the port's device
 * proxy and that proxy's connection to reach the comms driver, and returns it as a
 * DanteCommsDriver. Each link is checked in turn, so a null port, proxy or driver, or a driver of
 * another type, ends in an ArgumentException naming the specification parameter.
 */
using System;
using PRIRORA.SerialFramework;
using PRIRORA.SerialUpdate;

namespace DanteSerialUpdate
{
    /// <summary>
    /// DanteProgrammingSession calls this from its constructor, so a specification that fails any
    /// check here stops a session from being built.
    /// </summary>
    internal static class MemoryBlockProgrammingSpecificationExtensions
    {
        /// <summary>
        /// Retrieves the target's comms driver from the specified specification.
        /// </summary>
        public static DanteCommsDriver GetDanteCommsDriver(this MemoryBlockProgrammingSpecification targetProgrammingSpecification)
        {
            var targetSerialPort = targetProgrammingSpecification.SerialPort;
            if (targetSerialPort == null)
            {
                throw new ArgumentException("Null serial port specified.", nameof(targetProgrammingSpecification));
            }

            var targetProxy = targetSerialPort.DeviceProxy;
            if (targetProxy == null)
            {
                throw new ArgumentException("Null device on specified serial port.", nameof(targetProgrammingSpecification));
            }

            var targetCommsDriver = targetProxy.Connection.CommsDriver;
            if (targetCommsDriver == null)
            {
                throw new ArgumentException("Null comms driver exposed by device on specified serial port.", nameof(targetProgrammingSpecification));
            }

            // Any driver type other than DanteCommsDriver is rejected, even when it is not null.
            if (!(targetCommsDriver is DanteCommsDriver danteCommsDriver))
            {
                throw new ArgumentException("Dante comms driver is required.", nameof(targetProgrammingSpecification));
            }

            return danteCommsDriver;
        }
    }
}
