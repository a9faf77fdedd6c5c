/*
 * An adorner that takes a source element out of its parent and draws it, at a given opacity, in a
 * private grid over the container element. The grid is sized to the source's current actual size.
 * DisconnectServer turns a screen point into container coordinates, stores a top-left offset and
 * asks the adorner layer to update. GetDesiredTransform then adds that offset as a translation,
 * which moves the grid so it is centered on the point.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace WpfCustomControls
{
    internal class ClientManagerPaneSite : Adorner
    {
        #region private fields

        private Grid m_containerGrid;
        private double m_beginLeft;
        private double m_beginTop;
        private AdornerLayer m_adornerLayer;
        private UIElement m_SourceElement;
        private GeneralTransformGroup m_transformGroup;
        private TranslateTransform m_translateTransform;

        #endregion

        public ClientManagerPaneSite(UIElement containerElement, FrameworkElement sourceElement, double opacity, AdornerLayer adornerLayer)
            : base(containerElement)
        {
            m_transformGroup = new GeneralTransformGroup();
            m_translateTransform = new TranslateTransform();
            m_SourceElement = containerElement;
            m_adornerLayer = adornerLayer;

            m_containerGrid = new Grid();
            m_containerGrid.Opacity = opacity;
            m_containerGrid.Width = 0;
            m_containerGrid.Height = 0;
            AddVisualChild(m_containerGrid);

            // The element is detached from its old ContentControl or Panel first because a WPF
            // element can have only one logical parent, and adding it to the grid while it is
            // still attached would throw.
            ContentControl content = sourceElement.Parent as ContentControl;
            if (content != null) content.Content = null;
            else if (sourceElement.Parent is Panel panel) panel.Children.Remove(sourceElement);
            m_containerGrid.Children.Add(sourceElement);
            m_containerGrid.Width = sourceElement.ActualWidth;
            m_containerGrid.Height = sourceElement.ActualHeight;
        }

        /// <summary>
        /// The grid is the only visual child, so the count is fixed at 1 and GetVisualChild ignores
        /// the index.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        { 
            return m_containerGrid; 
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_containerGrid.Measure(constraint);
            return m_containerGrid.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_containerGrid.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // The group is reused, so it is cleared first to keep the base transform and the
            // translation from piling up on each call.
            m_transformGroup.Children.Clear();
            m_transformGroup.Children.Add(base.GetDesiredTransform(transform));
            m_translateTransform.X = m_beginLeft;
            m_translateTransform.Y = m_beginTop;
            m_transformGroup.Children.Add(m_translateTransform);
            return m_transformGroup;
        }

        public void DisconnectServer(Point currentPosition)
        {
            currentPosition = m_SourceElement.PointFromScreen(currentPosition);
            // For example, a point of (200,150) with a 100x40 grid gives an offset of (150,130),
            // which centers the grid on the point.
            m_beginLeft = currentPosition.X - m_containerGrid.Width / 2;
            m_beginTop = currentPosition.Y - m_containerGrid.Height / 2;

            if (m_adornerLayer != null)
            {
                m_adornerLayer.Update(this.AdornedElement);
            }
        }
    }
}
