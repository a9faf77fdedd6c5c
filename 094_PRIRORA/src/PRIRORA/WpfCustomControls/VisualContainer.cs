using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Element that shows the visuals added to it, drawn in the order they were added.
    /// </summary>
    public class VisualContainer : FrameworkElement
    {
        private readonly VisualCollection children;

        public VisualContainer()
        {
            children = new VisualCollection(this);
        }

        protected void AddChild(Visual visual)
        {
            children.Add(visual);
        }

        protected void ClearChildren()
        {
            children.Clear();
        }

        protected override int VisualChildrenCount => children.Count;

        protected override Visual GetVisualChild(int index)
        {
            return children[index];
        }
    }
}
