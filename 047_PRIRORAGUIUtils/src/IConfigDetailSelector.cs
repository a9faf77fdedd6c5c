/*
 * A contract offering Select and two Scroll overloads: one takes a Boolean up flag and the other
 * an integer position.
 */
using System;

namespace PRIRORA.GUIUtils {
    public interface IConfigDetailSelector {
        void Scroll(Boolean up);
        void Scroll(int position);
        void Select();
    }
}
