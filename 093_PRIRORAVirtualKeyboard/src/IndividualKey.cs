/*
 * Declares two enums: Position, with Bottom, Right and Last, and CapsLockState, with its three
 * casing modes.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
	public enum Position
    {
        Bottom,
        Right,
        Last
    }

    public enum CapsLockState
    {
        Lowercase,
        UppercaseOnce,
        UppercaseLock
    }
}
