using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.IODevice.Control
{
    // Used by the ParameterRangeBuilder to build up the meta data for each entry of a parameter enumeration
    // This is where the meta information for a parameter's parameter factory and attributes are stored
    internal sealed class ParameterMetaDataProvider
    {
        /// <summary>
        /// Metadata is cached per enum field and shared by every build of the same enum.
        /// </summary>
        private readonly Dictionary<System.Reflection.FieldInfo, ParameterMetaData> parameterMetaDataByField = new Dictionary<System.Reflection.FieldInfo, ParameterMetaData>();

        public Dictionary<TEnum, ParameterMetaData> GetMetaData<TEnum>() where TEnum : struct
        {
            Type enumType = typeof(TEnum);
            // Names and values are paired by position, as both lists come in the same order; enum
            // entries with equal values make ToDictionary throw.
            var metaDataByEnumEntry = Enum.GetNames(enumType)
                .Select(enumType.GetField)
                .Select(GetOrCreateMetaData)
                .Zip(Enum.GetValues(enumType).Cast<TEnum>(),
                    (metaData, value) => new {MetaData = metaData, Value = value}
                )
                .ToDictionary
                (
                    entry => entry.Value,
                    entry => entry.MetaData
                );

            // AssignFactories writes into the cached metadata objects, so a lookup's choice stays
            // for later calls as well.
            ParameterFactoryRepository.Instance.AssignFactories(metaDataByEnumEntry);

            return metaDataByEnumEntry;
        }

        // Generates the meta data for a given parameter if not already done so
        private ParameterMetaData GetOrCreateMetaData(FieldInfo parameterField)
        {
            // The lock makes each field's metadata created only once when several threads build at
            // the same time.
            lock(parameterMetaDataByField)
            {
                if(parameterMetaDataByField.ContainsKey(parameterField))
                {
                    return parameterMetaDataByField[parameterField];
                }

                ParameterMetaData metaData = CreateMetaData(parameterField);
                parameterMetaDataByField[parameterField] = metaData;
                return metaData;
            }
        }

        // Generates the meta data for a given parameter
        private ParameterMetaData CreateMetaData(FieldInfo parameterField)
        {
            ParameterFactory parameterFactory = null;

            // Get the parameter's factory type
            var factoryAttributes = parameterField.GetCustomAttributes(typeof(FactoryAttribute), false);
            // Only the first Factory attribute is used; an unregistered factory type leaves the
            // factory null.
            if (factoryAttributes.Length != 0)
            {
                var factoryAttribute = (FactoryAttribute)factoryAttributes[0];
                parameterFactory = ParameterFactoryRepository.Instance.GetParameterFactory(factoryAttribute.FactoryType);
            }

            // Get the behavioural attributes
            var behaviours = parameterField.GetCustomAttributes(false).Except(factoryAttributes).ToArray();

            // Store the parameter factory and it's behaviours
            return new ParameterMetaData
            {
                Factory = parameterFactory,
                Behaviours = behaviours
            };
        }
    }
}
