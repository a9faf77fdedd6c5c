/*
 * A contract for objects that expose a readable and writable Boolean Checked state.
 */
using System;

namespace PRIRORA.GUIUtils {
    public interface ICheckable {
        Boolean Checked { get; set; }
    }
}
