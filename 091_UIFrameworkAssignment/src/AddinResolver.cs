using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace UIFramework.Assignment
{
    /// <summary>
    /// A minimal addin implementation which is based upon 
    /// UtilsLib::DisposableObject.
    /// </summary>
    internal abstract class AddinResolver : DisposableObject
    {
        /// <summary>
        /// Initialize the base addin object.
        /// </summary>
        protected AddinResolver()
        {
        }

        /// <summary>
        /// Retrieve the (non-null) empty list of children from the addin.
        /// </summary>
        public virtual IEnumerable<AddinResolver> JoinStream
        {
            // An iterator block gives a fresh empty sequence, so leaf addins never return null.
            get { yield break; }
        }
    }
}
