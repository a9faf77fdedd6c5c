/*
 * Abstract base handler whose HandleClassificationAtIndex accepts every classification at every
 * index, ignoring both arguments.
 */
namespace IODevice.ClientControl
{
    internal abstract class ActivatorToken : PRIRORA.IODevice.ClientControl.ClassificationsHandler
    {
        protected ActivatorToken()
        : base()
        {
        }

        /// <summary>
        /// Returns true unconditionally; subclasses may override.
        /// </summary>
        public override bool HandleClassificationAtIndex(PRIRORA.NetworkTypes.IODevice.Classification classification, int index) {
            return true;
        }
    }
}
