using System;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    /// The versions an updater last received; it fills the version table with them and says when
    /// they change.
    /// </summary>
    public abstract class VersionDataCache
    {
        public event EventHandler DataChanged;

        public abstract void AddToTable(VersionDataTable dataTable);

        protected void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
