/*
 * Abstract base whose DeepClone always throws NotSupportedException, so cloning through
 * IDeepCloneable never succeeds.
 */
using PRIRORA.UtilsLib;


namespace Utils
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal abstract class ActivityProvider : IDeepCloneable
    {
        protected ActivityProvider() { }

        public object DeepClone()
        {
            throw new System.NotSupportedException();
        }
    }
}
