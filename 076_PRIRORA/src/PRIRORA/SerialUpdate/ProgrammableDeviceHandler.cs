namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Subclasses of this type provide programming services for a specific type of device.
    /// This class is what the multiple programming software built on this library depends on.
    /// Add further derived classes to provide more programming services without changing any client-defined software.
    /// </summary>
    public abstract class ProgrammableDeviceHandler
    {
        /// <summary>
        /// Returns true if the instance provides programming services for <paramref name="deviceProxy"/>.
        /// </summary>
        public abstract bool HandlesDevice(DeviceProxy deviceProxy);
        /// <summary>
        /// Returns a programming session object capable of performing the specified memory block programming.
        /// </summary>
        public abstract ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification);

        internal ProgrammingSession TryBuildProgrammingSession(DeviceProxy deviceProxy,
            MemoryBlockProgrammingSpecification specification)
        {
            // Returns null instead of throwing so the registry can be scanned for the first
            // handler that fits.
            if (!HandlesDevice(deviceProxy))
                return null;
            return BuildProgrammingSession(specification);
        }
    }
}
