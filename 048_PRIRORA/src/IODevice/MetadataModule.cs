/*
 * Builds, for any enum type, a map from each enum value to the factory and other attributes
 * declared on its field, read by reflection and cached per field. ActionType drives this:
 * ProcessContext walks the enum's fields, GetEntry returns a cached DeploymentTree or has
 * CreateEntry build one, and the finished map is handed to the parameter factory repository. The
 * abstract classes above it fill in base members with fixed results: an empty array or a
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IODevice
{
    internal abstract class DiskInvoker : PRIRORA.IODevice.DeviceIOBuilder
    {
        /// <summary>
        /// Returns an empty array for any profile. Being sealed, subclasses cannot change this.
        /// </summary>
        public sealed override PRIRORA.IODevice.DeviceIO[] BuildDeviceIO(PRIRORA.SolraLor.IoFamilyProfile ioFamilyProfile)
        {
            return new PRIRORA.IODevice.DeviceIO[0];
        }
    }

    internal abstract class MethodProvider : PRIRORA.IODevice.ISpecifiesLocalHostEnvironment
    {
        /// <summary>
        /// Explicit interface implementation, so the member is reachable only through the
        /// interface, and reading it there throws.
        /// </summary>
        PRIRORA.SolraLor.HostID PRIRORA.IODevice.ISpecifiesLocalHostEnvironment.LocalHostId
        {
            get { throw new NotSupportedException(); }
        }

        PRIRORA.IODevice.SampleRateStatus PRIRORA.IODevice.ISpecifiesLocalHostEnvironment.SampleRateStatus
        {
            get { throw new NotSupportedException(); }
        }
    }

    internal abstract class DialogConverter : PRIRORA.IODevice.IHasDeviceIO
    {
        public IEnumerable<PRIRORA.IODevice.DeviceIOCollection> DeviceIOCollections
        {
            get { throw new NotSupportedException(); }
        }
    }

    internal abstract class BitmapLayout : PRIRORA.IODevice.Control.ParameterFactory
    {
        protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(PRIRORA.IODevice.Control.ParameterContext context, object[] behaviours)
        {
            throw new NotSupportedException();
        }
    }

    internal abstract class ProcessOptions : PRIRORA.IODevice.Control.ParameterFactoryLookup
    {
        internal override Type ProcessContext
        {
            get { throw new NotSupportedException(); }
        }

        internal override Type ReplaceMemory(string name)
        {
            throw new NotSupportedException();
        }
    }

    internal abstract class BitmapHelper<TEnum> : PRIRORA.IODevice.Control.ParameterFactoryLookup<TEnum>
        where TEnum : struct
    {
        protected internal override Dictionary<TEnum, Type> ParameterFactories
        {
            get { throw new NotSupportedException(); }
        }
    }

    internal sealed class DeploymentTree
    {
        /// <summary>
        /// One shared instance whose Factory and Behaviours can be set, so a change made through it
        /// is seen by every holder of this field.
        /// </summary>
        public static readonly DeploymentTree currentKeywords = new DeploymentTree();
        private PRIRORA.IODevice.Control.ParameterFactory factory;
        private object[] behaviours;

        public PRIRORA.IODevice.Control.ParameterFactory Factory
        {
            get
            {
                return factory;
            }

            set
            {
                factory = value;
            }
        }

        public object[] Behaviours
        {
            get
            {
                return behaviours;
            }

            set
            {
                behaviours = value;
            }
        }
    }

    internal sealed class ActionType
    {
        /// <summary>
        /// Keyed by reflected enum field. All reads and writes go through GetEntry under a lock on
        /// this dictionary.
        /// </summary>
        private readonly Dictionary<System.Reflection.FieldInfo, DeploymentTree> cache = new Dictionary<System.Reflection.FieldInfo, DeploymentTree>();

        public Dictionary<TEnum, DeploymentTree> ProcessContext<TEnum>() where TEnum : struct
        {
            Type e = typeof(TEnum);
            // Names become fields, fields become entries, and each entry is zipped by position
            // with its value. GetNames and GetValues list members in the same order, which keeps
            // each pair aligned. If two names share a value (A = 1, B = 1), ToDictionary meets key
            // 1 twice and throws ArgumentException.
            var y = Enum.GetNames(e)
                .Select(e.GetField)
                .Select(GetEntry)
                .Zip(Enum.GetValues(e).Cast<TEnum>(), (entry, enumValue) => new EmulatorCollection<DeploymentTree, TEnum>(entry, enumValue))
                .ToDictionary(pair => pair.value, pair => pair.behaviour);
            PRIRORA.IODevice.Control.ParameterFactoryRepository.Instance.FreeAssembly(y);
            return y;
        }

        private DeploymentTree GetEntry(System.Reflection.FieldInfo field)
        {
            // The check and the insert happen under one lock. Concurrent callers for the same
            // field therefore get the same DeploymentTree, and CreateEntry runs once per field for
            // this instance.
            lock (this.cache)
            {
                if (this.cache.ContainsKey(field))
                {
                    return this.cache[field];
                }
                else
                {
                    DeploymentTree z = CreateEntry(field);
                    this.cache[field] = z;
                    return z;
                }
            }
        }

        private DeploymentTree CreateEntry(System.Reflection.FieldInfo field)
        {
            PRIRORA.IODevice.Control.ParameterFactory factory = null;
            // Only the first FactoryAttribute is used. With none, Factory stays null.
            var factoryAttributes = field.GetCustomAttributes(typeof(PRIRORA.IODevice.Behaviours.FactoryAttribute), false);
            if (factoryAttributes.Length != 0)
            {
                PRIRORA.IODevice.Behaviours.FactoryAttribute attribute = (PRIRORA.IODevice.Behaviours.FactoryAttribute)factoryAttributes[0];
                factory = PRIRORA.IODevice.Control.ParameterFactoryRepository.Instance.ExtractAssembly(attribute.FactoryType);
            }

            // Every non-inherited attribute except the factory ones becomes a behaviour. Except
            // also collapses attributes that compare equal.
            object[] behaviours = field.GetCustomAttributes(false).Except(factoryAttributes).ToArray();
            return new DeploymentTree()
            {
                Factory = factory,
                Behaviours = behaviours
            };
        }
    }
}
