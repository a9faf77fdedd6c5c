using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks a parameter id as a switch macro; MacroFireState is the switch state that fires it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SwitchMacroAttribute : Attribute
    {
        public SwitchMacroAttribute(bool macroFireState)
        {
            MacroFireState = macroFireState;
        }

        public bool MacroFireState { get; }
    }
}
