/*
 * An abstract handler that registers itself through the base constructor and accepts any
 * classification at any index without acting on it.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace IODevice.ClientControl
{
    abstract class RegistryQueue : PRIRORA.IODevice.ClientControl.ClassificationsHandler
    {
        protected RegistryQueue()
        {

        }

        public override
        bool HandleClassificationAtIndex(Classification classification, int index)
        {
            // Returning true makes the container record this handler for the index.
            bool ret = true; 
            return ret;
        }
    }
}
