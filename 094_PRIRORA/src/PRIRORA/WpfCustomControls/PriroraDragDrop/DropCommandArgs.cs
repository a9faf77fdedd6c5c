/*
 * Carries one drop pairing for the CanExecute and Execute calls that DragOperation makes: the
 * dragged source, the target, and each side's command parameter.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    public class DropCommandArgs
    {
        /// <summary>
        /// The values are set only here. Source comes before target, and the source parameter comes
        /// before the target parameter.
        /// </summary>
        public DropCommandArgs(UIElement dragSource, UIElement dropTarget, object sourceDropCommandParameter, object targetDropCommandParameter)
        {
            DragSource = dragSource;
            DropTarget = dropTarget;
            SourceDropCommandParameter = sourceDropCommandParameter;
            TargetDropCommandParameter = targetDropCommandParameter;
        }

        public UIElement DragSource { get; private set; }
        public UIElement DropTarget { get; private set; }
        public object TargetDropCommandParameter { get; private set; }
        public object SourceDropCommandParameter { get; private set; }
    }
}
