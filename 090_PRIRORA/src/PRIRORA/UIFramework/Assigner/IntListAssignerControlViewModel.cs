using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

using System;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// IntListAssignerControl
    /// </summary>
    public class IntListAssignerControlViewModel : AssignerControlViewModel
    {
        #region Member Variables
        /// <summary>
        /// The current_ integer list_ value
        /// </summary>
        List<int> currentIntListValue = new List<int>();
        #endregion

        #region EventHandler DisplayChanged
        /// <summary>
        /// The display changed event
        /// </summary>
        public event EventHandler DisplayChanged;
        #endregion

        #region IntListAssignerControlViewModel
        /// <summary>
        /// Initializes a new instance of the <see cref="IntListAssignerControlViewModel"/> class.
        /// </summary>
        public IntListAssignerControlViewModel()
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public List<int> CurrentValue
        {
            // The list itself is returned, so callers that change it change the shown value
            // without raising DisplayChanged.
            get { return currentIntListValue; }
            private set { currentIntListValue = value; }
        }

        /// <summary>
        /// Requests the set values.
        /// </summary>
        /// <param name="values">The values.</param>
        public void RequestSetValue(List<int> values)
        {
            // A null request is dropped silently; an empty list is still sent.
            if (values != null)
            {
                IntListValueEventArgs args = new IntListValueEventArgs(values);
                // Nothing is stored here; CurrentValue changes only when the assigned control
                // reports back through HandleDisplay.
                EventAssignerControl.Send(args);
            }
        }

        /// <summary>
        /// handle display as an override virtual method
        /// </summary>
        /// <param name="valueEventArgs"></param>
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            base.HandleDisplay(valueEventArgs);
            // Arguments of any other type leave CurrentValue unchanged and raise no
            // DisplayChanged.
            IntListValueEventArgs intListArgs = valueEventArgs as IntListValueEventArgs;
            if (intListArgs != null)
            {
                // The list from the event arguments is kept as is, so later changes to it show up
                // here.
                CurrentValue = intListArgs.IntListValue;
                // The value is stored before listeners run, so handlers reading CurrentValue see
                // the new list.
                OnDisplayChanged(this, intListArgs);
            }
        }

        /// <summary>
        /// when the assigned control has changed its values call this method to handle the update notifications
        /// call from a method that handles ValueEventArg's for the EventsAssignerControls with IntList data type
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="IntListValueEventArgs"/> instance containing the event data.</param>
        public void OnDisplayChanged(object sender, IntListValueEventArgs args)
        {
            // Reading the delegate twice can race with a listener unsubscribing on another thread.
            if (DisplayChanged != null)
            {
                DisplayChanged(sender, args);
            }
        }

        #endregion
    }
}
