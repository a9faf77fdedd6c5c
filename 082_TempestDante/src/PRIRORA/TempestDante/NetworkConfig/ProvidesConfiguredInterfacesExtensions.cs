/*
 * Two predicates read a provider's initialisation mode: one reports that configuration is switched
 * off, the other that a specification is expected but no interfaces exist yet.
 */
namespace PRIRORA.TempestDante.NetworkConfig
{
    public static class ProvidesConfiguredInterfacesExtensions
    {
        public static bool DoNotConfigure(this IProvidesConfiguredInterfaces provider)
        {
            var mode = provider.InitialisationMode;
            // An unset mode counts as neither case.
            return mode.HasValue && mode.Value == ConfigurationMode.None;
        }

        public static bool IsStillWaitingForSpecification(this IProvidesConfiguredInterfaces provider)
        {
            var mode = provider.InitialisationMode;

            return mode.HasValue &&
                   mode.Value == ConfigurationMode.ToSpecification &&
                   provider.ConfiguredInterfaces == null;
        }
    }
}
