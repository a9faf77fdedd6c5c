/*
 * Declares two settable Action properties, one for a single touch-up and one for a double
 * touch-up.
 */
using System;

namespace GUIUtils {
    internal interface ConnectionConverter {
        Action ActionToPerformOnDoubleTouchUp { get; set; }
        Action ActionToPerformOnSingleTouchUp { get; set; }
    }
}
