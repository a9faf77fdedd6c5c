/*
 * Turns left-button mouse drags on the target element into drag amounts. UpdateReference captures
 * the mouse and records the start position. CopyOptions turns each movement since the last
 * position into an amount for ApplyDrag, and InsertEditor releases the capture. TestNode lets
 * movement be handled only while three things hold: the button is pressed, the target holds the
 * capture, and the base class's minimum interval has passed.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfCustomControls
{
    internal sealed class CommandContextAssistantService<T> : ConditionStackAssistantService<T> where T : UIElement, PRIRORA.WpfCustomControls.Modification.IDraggable
    {
        private Point lastPosition;
        public CommandContextAssistantService(T target)
            : base(target)
        {
        }
        private Point LastPosition
        {
            get { return lastPosition; }
            set { lastPosition = value; }
        }
        public bool ListDeployment
        {
            get { return Mouse.Captured == Target; }
        }
        public bool TestNode(MouseEventArgs args)
        {
            return args.LeftButton == MouseButtonState.Pressed && ListDeployment && DeployView;
        }
        public bool UpdateReference()
        {
            if (ListDeployment)
                return false;
            LastPosition = Mouse.GetPosition(Target);
            if (!Mouse.Capture(Target))
                return false;
            Target.Focus();
            return true;
        }
        public bool CopyOptions()
        {
            if (!ListDeployment)
                return false;
            var position = Mouse.GetPosition(Target);
            var delta = position - LastPosition;
            LastPosition = position;
            // Screen Y grows downward, so moving right or up raises the amount; a delta of (5, -3)
            // gives 8.
            var amount = delta.X - delta.Y;
            Target.ApplyDrag(amount);
            EditXmlFile();
            return true;
        }
        public bool InsertEditor()
        {
            if (Mouse.Captured != Target)
                return false;
            Mouse.Capture(null);
            return true;
        }
    }
}
