/*
 * Supplies inert base implementations of the parameter-mapping and parameter-control interfaces,
 * so subclasses only provide Parameter for the mapper and UpdateParameterFamily for the control
 * provider. Every attach, detach and refresh hook reports false, and the control side never
 * exposes controllers or monitors.
 */
using PRIRORA.SolraLor.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    internal abstract class BitmapListDirectoryManager : IMapsToParameter
    {
        public abstract Parameter Parameter { get; }

        protected BitmapListDirectoryManager()
        {

        }

        /// <summary>
        /// Reading MappingKey always throws NotSupportedException, so callers must not rely on it
        /// for these mappers.
        /// </summary>
        public ParameterMappingKey MappingKey
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Each Begin/End hook ignores its argument, records no state and returns false.
        /// </summary>
        public bool BeginAttaching(Parameter attachingParameter)
        {
            return false;
        }

        public bool EndAttaching(Parameter attachingParameter)
        {
            return false;
        }

        public bool BeginDetaching(Parameter detachingParameter)
        {
            return false;
        }

        public bool EndDetaching(Parameter detachingParameter)
        {
            return false;
        }

        public bool BeginRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }

        public bool EndRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }
    }

    internal abstract class PcitureListDirectoryManager : IProvidesParameterControl
    {
        protected PcitureListDirectoryManager()
        {

        }

        public abstract void UpdateParameterFamily(int index, Families family);

        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        /// <summary>
        /// A new empty dictionary is built on every read, so anything added to a returned
        /// dictionary does not appear in later reads.
        /// </summary>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            get
            {
                return new Dictionary<int, IEnumerable<IMapsToParameter>>();
            }
        }
    }
}
