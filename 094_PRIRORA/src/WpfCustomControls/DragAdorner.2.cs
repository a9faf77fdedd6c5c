namespace WpfCustomControls;

using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

/// <summary>
/// Adorner that shows a see-through copy of the dragged visual and moves it by transform rather
/// than by layout.
/// </summary>
internal class DragAdorner : Adorner
{
    #region Fields

    private readonly Grid container;

    private double offsetX;
    private double offsetY;
    private readonly AdornerLayer? adornerLayer;

    private UIElement owner;

    private GeneralTransformGroup transformGroup = new GeneralTransformGroup();

    private TranslateTransform translateTransform = new TranslateTransform();
    #endregion Fields

    #region Constructors

    public DragAdorner(UIElement adornedElement, FrameworkElement dragVisual, double opacity, AdornerLayer? adornerLayer)
        : base(adornedElement)
    {
        this.owner = adornedElement;
        this.adornerLayer = adornerLayer;
        this.container = new Grid
        {
            Opacity = opacity,
            // Overcomes a layout problem in WindowsFormsHost
            Width = 0,
            Height = 0,
        };

        // The visual (previously) belonged to a control. Remove it from it's parent to make it available
        // for our drag visual
        var parent = dragVisual.Parent as ContentControl;
        // Detaches the visual from a ContentControl or Panel parent, if it has one.
        if (parent != null)
        {
            parent.Content = null;
        }
        else if (dragVisual.Parent is Panel panel)
        {
            panel.Children.Remove(dragVisual);
        }

        this.container.Children.Add(dragVisual);
        this.AddVisualChild(this.container);

        // Size is taken from the visual's last layout, so it should already have been measured and
        // arranged before this.
        this.container.Width = dragVisual.ActualWidth;
        this.container.Height = dragVisual.ActualHeight;
    }

    /// <summary>
    /// The container is always the single visual child.
    /// </summary>
    protected override int VisualChildrenCount => 1;

    #endregion Constructors

    #region Methods

    protected override Visual GetVisualChild(int index) => this.container;

    protected override Size MeasureOverride(Size constraint)
    {
        this.container.Measure(constraint);
        return this.container.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        this.container.Arrange(new Rect(finalSize));
        return finalSize;
    }

    public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
    {
        // The group is rebuilt on each call so the offset sits on top of the current base
        // transform.
        this.transformGroup.Children.Clear();
        this.transformGroup.Children.Add(base.GetDesiredTransform(transform));
        this.translateTransform.X = this.offsetX;
        this.translateTransform.Y = this.offsetY;
        this.transformGroup.Children.Add(this.translateTransform);
        return this.transformGroup;
    }

    public void UpdatePosition(Point position)
    {
        // Center the visual on the pointer position.
        // The offset is applied through the desired transform, so it does not invalidate layout.
        position = this.owner.PointFromScreen(position);
        // Subtracting half the size centres the visual: a 100-wide visual at x = 300 gets an
        // offset of 250.
        this.offsetX = position.X - this.container.Width / 2;
        this.offsetY = position.Y - this.container.Height / 2;
        // Asks the layer to re-query GetDesiredTransform; without a layer the new offset is not
        // shown.
        this.adornerLayer?.Update(this.AdornedElement);
    }
    #endregion Methods
}
