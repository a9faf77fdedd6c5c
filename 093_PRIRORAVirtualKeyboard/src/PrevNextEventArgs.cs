/*
 * Carries the IHasPrevNext element that a previous or next navigation event refers to. The
 * parameterless constructor leaves it null until the property is set.
 */
using System;

namespace PRIRORA.VirtualKeyboard
{
    public class PrevNextEventArgs : EventArgs
    {
        #region Constructor
        public PrevNextEventArgs()
        {
        }
        #endregion

        #region Private members
        private IHasPrevNext _previousOrNextTextBox;
        #endregion

        #region Public properties

        public IHasPrevNext PreviousOrNextTextBox
        {
            get { return _previousOrNextTextBox; }
            set { _previousOrNextTextBox = value; }
        }
        #endregion
    }
}
