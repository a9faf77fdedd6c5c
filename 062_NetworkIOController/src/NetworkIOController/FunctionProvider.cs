/*
 * Environment configuration that NodeToken hands to the IODevice core components; it reports
 * metering enabled and heavyweight controller as constant true.
 */
using PRIRORA.TempestDante.IODevice;

namespace NetworkIOController
{
    internal sealed class FunctionProvider : ISpecifiesEnvironmentConfiguration
    {
        #region Properties: public

        bool ISpecifiesEnvironmentConfiguration.MeteringIsEnabled => true;

        bool ISpecifiesEnvironmentConfiguration.HeavyweightController => true;

        #endregion //Properties
    }
}
