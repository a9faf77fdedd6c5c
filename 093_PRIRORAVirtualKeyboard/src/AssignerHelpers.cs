namespace PRIRORA.VirtualKeyboard
{
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Static class containing helpers to make working with <see cref="AssignedButton"/> and <see cref="FigureButton"/> easier.
    /// </summary>
    public static class AssignerHelpers
    {
        #region Public Methods (2) 

        /// <summary>
        /// Assigns the control to the function represented by <paramref name="functionSpecifier"/>.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="functionSpecifier">The function specifier.</param>
        public static void AssignControlToFunction(AssignableControl control, AssignerFunctionSpecifier functionSpecifier)
        {
            // A null specifier leaves the control's existing assignment untouched rather than
            // clearing it.
            if (functionSpecifier == null)
            {
                return;
            }

            NetworkFunctionId id = functionSpecifier.ToNetworkFunctionId();
            // The location passed is the one carried by the converted id, so the two cannot
            // disagree.
            Assigner.TheAssigner.AssignById(control, id, id.Location);
        }

        /// <summary>
        /// Cheats to send the assigner control a switch press/release to act like the button has been pushed on the TP.
        /// </summary>
        /// <param name="assignerControl">The assigner control.</param>
        public static void InjectSwitchPressInputToAssignerControl(AssignerControl assignerControl)
        {
            // Press must go before Release so the control sees one complete push; sending only the
            // press could leave it held.
            assignerControl.Send(SwitchValueEventArgs.Press);
            assignerControl.Send(SwitchValueEventArgs.Release);
        }

        #endregion Public Methods 
    }
}
