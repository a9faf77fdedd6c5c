/*
 * Singleton that turns an enum type into a collection of device parameters for one host. It gets
 * per-entry metadata from ParameterMetaDataProvider. For each entry that has a factory, it builds
 * a ParameterContext named after the enum's full type name and the entry, then calls the factory's
 * Create.
 */
using System;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Control
{
    public sealed class ParameterRangeBuilder
    {
        private readonly ParameterMetaDataProvider parameterMetaDataProvider;

        private ParameterRangeBuilder()
        {
            parameterMetaDataProvider = new ParameterMetaDataProvider();
        }

        static readonly Lazy<ParameterRangeBuilder> instance = new Lazy<ParameterRangeBuilder>(() => new ParameterRangeBuilder());

        public static ParameterRangeBuilder Instance
        {
            get { return instance.Value; }
        }

        public EnumeratedParametersCollection<TEnum> BuildParameters<TEnum>(IHostsDeviceParameters host) where TEnum : struct
        {
            PriroraAssert.Assert(host != null);

            if(parameterMetaDataProvider == null)
            {
                throw new InvalidOperationException(@"Parameter profiler is unavailable");
            }

            var enumType = typeof(TEnum);
            PriroraAssert.Assert(enumType.IsEnum);
            // For an enum Ns.Params with entry Gain, the parameter name becomes "Ns.Params.Gain".
            string parameterNamePrefix = enumType + @".";

            Func<TEnum, ParameterMetaData, DeviceParameter> createParameter = (parameterEnum, metaData) =>
            {
                // Entries without a factory get a null value instead of being left out, so the
                // collection still has a key for every entry.
                if(metaData.Factory == null)
                {
                    return null;
                }

                var context = new ParameterContext
                {
                    Host = host,
                    Name = parameterNamePrefix + parameterEnum
                };

                // The behaviours array is shallow-copied because the metadata is cached and shared
                // across calls, so a factory that changes its array cannot affect later builds.
                return metaData.Factory.Create(context, (object[])metaData.Behaviours.Clone());
            };

            var enumEntries = parameterMetaDataProvider.GetMetaData<TEnum>();
            var parameters = enumEntries.ToDictionary
            (
                entry => entry.Key,
                entry => createParameter(entry.Key, entry.Value)
            );

            return new EnumeratedParametersCollection<TEnum>(parameters);
        }
    }
}
