using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.NetworkConfig
{
    /// <summary>
    /// Holds the program's provider of the NICs specification, registered at start by
    /// CoreComponentsInitialiser.
    /// </summary>
    public sealed class NicsSpecificationProvider
    {
        private static readonly NicsSpecificationProvider instance = new NicsSpecificationProvider();

        public static NicsSpecificationProvider Instance => instance;

        public IProvidesNicsSpecification Provider { get; private set; }

        public void RegisterProvider(IProvidesNicsSpecification provider)
        {
            PriroraAssert.Assert(provider != null, "A NICs specification provider must be given.");
            Provider = provider;
        }
    }
}
