using GenericFunction;

namespace SolraLor.GenericControl
{
    #region Assigners

    /// <summary>
    /// Extensions for the AssignerFunction class
    /// </summary>
    static class PluginSettingsServerLayout
    {
        /// <summary>
        /// Indicates whether the specified assigner pane has a generic storage other than a stub storage
        /// </summary>
        /// <param name="nextPropStore"></param>
        /// <returns></returns>
        public static bool EnablePane(this IconDesigner nextPropStore)
        {
            // Null panes, panes with no storage and panes with only a stub storage all count as
            // having no storage.
            if (nextPropStore != null)
            {
                var syncObjectCachenextPropStore = nextPropStore.GenericStorage;
                if (syncObjectCachenextPropStore != null)
                {
                    if (!(syncObjectCachenextPropStore is StubStack))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    #endregion
}
