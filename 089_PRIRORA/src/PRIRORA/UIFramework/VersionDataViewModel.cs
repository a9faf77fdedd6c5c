/*
 * Read-only presentation of one VersionData entry, plus a category supplied by the caller, for
 * display bindings.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework
{
    public class VersionDataViewModel : ViewModel
    {
        private readonly string name;
        private readonly string currentVersion;
        private readonly string requiredVersion;
        private readonly string status;
        private readonly bool updateRequired;
        private readonly int connector;
        private readonly int card;
        private readonly string category;

        /// <summary>
        /// Each VersionData property is read once, and this view model raises no change
        /// notifications, so a new VersionData needs a new instance. Category comes from the
        /// caller, not from versionData, and a null versionData throws NullReferenceException on
        /// the first read.
        /// </summary>
        public VersionDataViewModel(VersionData versionData, string category)
        {
            name = versionData.Name;
            currentVersion = versionData.CurrentVersion;
            requiredVersion = versionData.RequiredVersion;
            status = versionData.Status;
            updateRequired = versionData.UpdateRequired;
            connector = versionData.Connector;
            card = versionData.Card;
            this.category = category;
        }

        public string Name
        {
            get { return name; }
        }

        public string CurrentVersion
        {
            get { return currentVersion; }
        }

        public string RequiredVersion
        {
            get { return requiredVersion; }
        }

        public string Status
        {
            get { return status; }
        }

        public bool UpdateRequired
        {
            get { return updateRequired; }
        }

        public int Connector
        {
            get { return connector; }
        }

        public int Card
        {
            get { return card; }
        }

        public string Category
        {
            get { return category; }
        }
    }
}
