/*
 * Groups a primary and a secondary network adapter settings view model under one container, so
 * they are registered as children, loaded into an assigner scope and have settings changes allowed
 * or blocked as a pair. Both children are named from the constructor's root name, so they sit side
 * by side under the same root.
 */
using PRIRORA.UIFramework.Assigner.ModalDialogs;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Container class contains both sets of Primary and Secondary network settings.
    /// </summary>
    public class DualNetworkAdaptersViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        ////////////////////////////////////////////////////////////////////
        #region >>>>>>>>>>>>>>>>>>>>>>>>>>> Members/ variables  >>>>>>>>>>>>>>>>>>>>>>>>
        ////////////////////////////////////////////////////////////////////
        NetworkAdapterSettingsViewModel m_PrimarySettings;
        NetworkAdapterSettingsViewModel m_SecondarySettings;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DualNetworkAdaptersViewModel(string rootName)
        {
            // Each property is assigned inside the AddChildren argument list, so every child is
            // stored and registered in one step. For a rootName of "Net", the names become
            // "NetPrimary." and "NetSecondary.", and both children get true as their second
            // argument.
            AddChildren
            (
                PrimarySettings = new NetworkAdapterSettingsViewModel($"{rootName}Primary.",true),

                SecondarySettings = new NetworkAdapterSettingsViewModel($"{rootName}Secondary.",true)
            );
        }

        /// <summary>
        /// Set/ Get Primary network settings
        /// </summary>
        public NetworkAdapterSettingsViewModel PrimarySettings { get { return m_PrimarySettings; } private set { m_PrimarySettings = value; } }

        /// <summary>
        /// Set/ Get Secondary network settings
        /// </summary>
        public NetworkAdapterSettingsViewModel SecondarySettings { get { return m_SecondarySettings; } private set { m_SecondarySettings = value; } }

        /// <summary>
        /// Scope creation
        /// </summary>
        /// <param name="assignerScope"></param>
        public void LoadInScope(AssignerScope assignerScope) { LoadAllScopedChildren(assignerScope); }

        /// <summary>
        /// Passes the same flag to both adapters, primary first, so each receives the value given
        /// here.
        /// </summary>
        public void UpdateSettingsChangesAllowed(bool allowed)
        {
            PrimarySettings.UpdateSettingsChangesAllowed(allowed);
            SecondarySettings.UpdateSettingsChangesAllowed(allowed);
        }
    }
}
