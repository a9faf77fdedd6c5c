/*
 * Turns a collection of enumerated device parameters into IxsaRioParameter objects, one for each
 * distinct parameter ID read from ParameterIdAttribute on the enum entries. Attribute and
 * versioned-history lookups are built once per TDeviceParamId type in static dictionaries. Entries
 * whose attribute is null are dropped. Entries that share an ID are grouped so that one
 * IxsaRioParameter receives all of their drivers. Dispose clears the reference to the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction {
    // ReSharper disable once CheckNamespace
    public sealed class IxsaRioParametersBuilder<TDeviceParamId> : IBuildsIxsaRioParameters, IDisposable
        where TDeviceParamId : struct {
        private static readonly Dictionary<TDeviceParamId, ParameterIdAttribute> s_parameterIdAttributes = AttributeHelpers.GetFromEnumEntries<TDeviceParamId, ParameterIdAttribute>();
        private static readonly Dictionary<TDeviceParamId, VersionedActionHistory> s_versionedActionHistories = VersioningExtensions.GetVersionedActionHistories<TDeviceParamId>();
        public IxsaRioParametersBuilder(EnumeratedParametersCollection<TDeviceParamId> enumeratedParameters) {
            m_enumeratedParameters = enumeratedParameters;
        }
        private EnumeratedParametersCollection<TDeviceParamId> m_enumeratedParameters;
        /// <summary>
        /// This is an iterator, so the collection is read only when the result is enumerated, not
        /// when this method is called.
        /// </summary>
        public IEnumerable<IxsaRioParameter> BuildIxsaRioParameters() {
            // The dictionary indexer throws KeyNotFoundException if a parameter key has no entry
            // in s_parameterIdAttributes.
            var groupings = m_enumeratedParameters
                .Select(paramIdAndParamDriver => new {
                    deviceParamIdAndParamDriver = paramIdAndParamDriver,
                    priroraConMonParamIdAttribute = s_parameterIdAttributes[paramIdAndParamDriver.Key]
                })
                .Where(combinedData => combinedData.priroraConMonParamIdAttribute != null)
                .GroupBy(combinedData => combinedData.priroraConMonParamIdAttribute.ParameterId, combinedData => combinedData.deviceParamIdAndParamDriver);

            foreach (var grouping in groupings) {
                var parameterComponentId = ComponentId.Build(grouping.Key, 0, DomainId.Device);
                var deviceParamId = grouping.ToArray();
                // Only the first entry's history is used; for example, two enum entries sharing
                // one ID give one parameter with two drivers and the first entry's history.
                var parameterHistory = s_versionedActionHistories[deviceParamId[0].Key];

                yield return new IxsaRioParameter(
                    parameterComponentId,
                    deviceParamId.Select(paramIdDriverPair => paramIdDriverPair.Value),
                    parameterHistory);
            }
        }

        public void Dispose() {
            Dispose( true );
        }
        private void Dispose( bool disposing ) {
            if( !disposing ) {
                return;
            }
            m_enumeratedParameters = null;
        }
    }
}
