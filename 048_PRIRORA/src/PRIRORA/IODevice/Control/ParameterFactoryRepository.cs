/*
 * Process-wide registry, created on first use of Instance. It keeps parameter factories keyed by
 * their concrete type and factory lookups keyed by the enum type each serves. Factories and
 * lookups have to be registered before metadata for an enum is built, because
 * ParameterMetaDataProvider resolves factory types here and then calls AssignFactories.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Control
{
    public sealed class ParameterFactoryRepository
    {
        private readonly Dictionary<Type, ParameterFactory> parameterFactoriesByType;
        private readonly Dictionary<Type, ParameterFactoryLookup> parameterFactoryLookupsByType;

        ParameterFactoryRepository()
        {
            parameterFactoriesByType = new Dictionary<Type, ParameterFactory>();
            parameterFactoryLookupsByType = new Dictionary<Type, ParameterFactoryLookup>();
        }

        static readonly Lazy<ParameterFactoryRepository> instance = new Lazy<ParameterFactoryRepository>(() => new ParameterFactoryRepository());

        public static ParameterFactoryRepository Instance
        {
            get { return instance.Value; }
        }

        // Registers a device parameter factory to be used in generating parameters
        public void RegisterParameterFactory(ParameterFactory parameterFactory)
        {
            PriroraAssert.Assert(parameterFactory != null);
            // Add throws ArgumentException if a factory of the same concrete type is already
            // registered, so each type has at most one instance.
            parameterFactoriesByType.Add(parameterFactory.GetType(), parameterFactory);
        }

        public void RegisterParameterFactories(params ParameterFactory[] parameterFactories)
        {
            parameterFactories.ForEach(RegisterParameterFactory);
        }

        public void RegisterParameterFactoryLookup(ParameterFactoryLookup parameterFactoryLookup)
        {
            PriroraAssert.Assert(parameterFactoryLookup != null);
            // Keyed by EnumType, so registering a second lookup for the same enum throws
            // ArgumentException.
            parameterFactoryLookupsByType.Add(parameterFactoryLookup.EnumType, parameterFactoryLookup);
        }

        public void RegisterParameterFactoryLookups(params ParameterFactoryLookup[] parameterFactoryLookups)
        {
            parameterFactoryLookups.ForEach(RegisterParameterFactoryLookup);
        }

        // Selects a ParameterFactory corresponding to the passed type
        internal ParameterFactory GetParameterFactory(Type factoryType)
        {
            ParameterFactory parameterFactory;
            // An unregistered type gives null rather than an exception.
            return parameterFactoriesByType.TryGetValue(factoryType, out parameterFactory) ? parameterFactory : null;
        }

        // Assigns the parameter factories found by the lookup registered for the enum type
        internal void AssignFactories<TEnum>(Dictionary<TEnum, ParameterMetaData> parameterMetaData)
        {
            ParameterFactoryLookup parameterFactoryLookup;
            // With no lookup registered for the enum, each entry keeps the factory its
            // FactoryAttribute gave, if any.
            if(!parameterFactoryLookupsByType.TryGetValue(typeof(TEnum), out parameterFactoryLookup))
            {
                return;
            }
            foreach(var entry in parameterMetaData)
            {
                // Entries are matched by their ToString name. When the lookup names a factory
                // type, it replaces any factory from a FactoryAttribute, with null if that type
                // was never registered. The metadata objects are cached per field, so this change
                // persists for later builds.
                Type factoryType = parameterFactoryLookup.GetFactoryType(entry.Key.ToString());
                if(factoryType != null)
                {
                    entry.Value.Factory = GetParameterFactory(factoryType);
                }
            }
        }
    }
}
