/*
 * Lets a fader control expose its current control law and raise an event when that law changes.
 */
using System;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.GUIUtils
{
    public interface IFaderControl
    {
        ILaw GetControlLaw();
        event EventHandler ControlLawChanged;
    }
}
