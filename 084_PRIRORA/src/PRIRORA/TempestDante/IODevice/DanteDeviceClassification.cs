/*
 * Describes one family of Dante devices by a manufacturer id and a set of model ids, and tests
 * whether a device found by browsing belongs to it. Each instance registers itself with the shared
 * devices host from its constructor, so creating a classification is what makes it supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DanteFacade;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    public abstract class DanteDeviceClassification : Classification
    {
        protected DanteDeviceClassification(string name) : base(name, false)
        {
            DanteDevicesHost.Instance.RegisterSupportedClassification(this);
        }

        public virtual string ManufacturerId => String.Empty;

        /// <summary>The name a device of this classification is given when it has none; each model overrides it.</summary>
        public virtual string DefaultName => Name;

        public virtual IEnumerable<Id64> ModelIds
        {
            get { yield break; }
        }

        public virtual bool IsGeneric => !ModelIds.Any();

        protected internal virtual bool CheckBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null);

            string manufacturerId = browsedDeviceProperties.ManufacturerId;
            Id64 modelId = browsedDeviceProperties.ModelId;

            // A browsed device missing either id never matches; otherwise the manufacturer must be
            // equal and the model must be listed, so with the default empty ModelIds nothing
            // matches.
            if (manufacturerId == null || modelId == null)
            {
                return false;
            }

            return ManufacturerId.Equals(browsedDeviceProperties.ManufacturerId)
                && ModelIds.Contains(modelId);
        }

    }
}
