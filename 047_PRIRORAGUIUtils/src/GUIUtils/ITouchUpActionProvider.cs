/*
 * Declares settable callbacks for what to run on single or double touch-up.
 */
namespace GUIUtils
{
    internal interface ITouchUpActionProvider
    {
        System.Action ActionToPerformOnDoubleTouchUp { get; set; }
        System.Action ActionToPerformOnSingleTouchUp { get; set; }
    }
}
