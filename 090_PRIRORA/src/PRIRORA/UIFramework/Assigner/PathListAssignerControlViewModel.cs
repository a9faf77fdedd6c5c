/*
 * Holds the list of path ids last delivered to this control and raises PropertyChanged and
 * PathIdsValueChanged when a new list arrives. Incoming values reach it through HandleDisplay,
 * which accepts only PathListValueEventArgs; prepare requests are ignored.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A model corresponding to the PathListAssignerControl WPF control.
    /// </summary>
    public class PathListAssignerControlViewModel : AssignerControlViewModel
    {
        #region Construction / Initialization

        public PathListAssignerControlViewModel()
        {
        }
        #endregion


        #region Public Properties

        public List<PathListValueEventArgs.PathId> PathIds
        {
            get { return m_pathIds; }
            private set
            {
                // Compares references, so handing over the same list instance, even after changing
                // its contents, raises no notification.
                if (value == m_pathIds)
                    return;

                m_pathIds = value;

                // The PropertyChanged notification goes out before PathIdsValueChanged.
                OnPropertyChanged("PathIds");
                OnPathIdsValueChanged();
            }
        }

        protected virtual void OnPathIdsValueChanged()
        {
            var handler = PathIdsValueChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler PathIdsValueChanged;
        #endregion


        #region Private Methods

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var pathListValueEventArgs = e as PathListValueEventArgs;

            // Arguments of any other type are ignored and the current list stays.
            if (pathListValueEventArgs != null)
                PathIds = pathListValueEventArgs.PathIds;
        }

        /// <summary>
        /// Empty: this control does nothing in the prepare step.
        /// </summary>
        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
        }
        #endregion


        #region Private Members

        /// <summary>
        /// Null until the first PathListValueEventArgs is displayed.
        /// </summary>
        private List<PathListValueEventArgs.PathId> m_pathIds;
        #endregion
    }
}
