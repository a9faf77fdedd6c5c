/*
 * Declares two settable callbacks, one for a single touch-up and one for a double touch-up.
 */
using System;

namespace GUIUtils
{
    interface ITouchUpActions
    {
        Action ActionToPerformOnDoubleTouchUp { set; get; }
        Action ActionToPerformOnSingleTouchUp { set; get; }
    }
}
