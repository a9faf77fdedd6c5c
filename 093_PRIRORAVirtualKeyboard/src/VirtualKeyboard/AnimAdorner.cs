/*
 * An adorner that outlines the element it is attached to with a red rectangle, two
 * device-independent pixels wide, sized to that element each time WPF renders the adorner.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace VirtualKeyboard
{
    internal class AnimAdorner : Adorner
    {
        private readonly Pen pen = new Pen(new SolidColorBrush(Colors.Red), 2);

        public AnimAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        private void AnimAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            var animation = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(1)),
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever
            };

            var storyboard = new Storyboard
            {
                Children = { animation }
            };

            Storyboard.SetTarget(storyboard, this);
            Storyboard.SetTargetProperty(animation, new
                PropertyPath(OpacityProperty));

            storyboard.Begin(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The rectangle starts at the origin of the adorned element's space and takes its
            // RenderSize, so a 100×30 element gives (0,0) to (100,30); the pen is centred on that
            // edge, so one pixel of the stroke falls outside.
            System.Windows.Rect rect = new System.Windows.Rect(AdornedElement.RenderSize);
            drawingContext.DrawRectangle(null, pen, rect, null);
            // With hit testing off, mouse input passes through the adorner to the element
            // underneath.
            IsHitTestVisible = false;
        }
    }
}
