using System;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace UIFramework.Assigner
{
    /// <summary>
    /// Updater :
    /// </summary>
    internal abstract class GroupInvoker
        :
        Updater
    {
        #region Protected Data
        protected GroupInvoker(VersionDataCache settingsCache)
            : base(settingsCache)
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Not supported; accessing this property throws a <see cref="NotSupportedException"/>.
        /// </summary>
        public override Type VersionedComponentType
        {
            get
            {
                // Code that asks a derived invoker for its versioned component type fails here
                // unless a subclass overrides it.
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
