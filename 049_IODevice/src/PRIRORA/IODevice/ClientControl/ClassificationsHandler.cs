/*
 * The base for per-classification device handlers. It registers each instance with the shared
 * container as part of construction. By default, its handled classifications come from
 * DeviceClassificationAttribute instances on the runtime type.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.ClientControl
{
    public abstract class ClassificationsHandler
    {
        public abstract bool HandleClassificationAtIndex(Classification classification, int index);
        public abstract void ClearDeviceAtIndex(int index);

        protected ClassificationsHandler()
        {
            // This runs before the derived constructor body, so an overriding
            // HandledClassifications is read while the derived fields are still unset.
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(this);
        }

        public virtual IEnumerable<Classification> HandledClassifications => from a in GetType().GetAttributes<DeviceClassificationAttribute>(false).ToArray()
                                                                             select a.Classification;
    }
}
