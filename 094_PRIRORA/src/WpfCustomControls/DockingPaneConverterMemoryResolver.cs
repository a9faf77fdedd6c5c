using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace WpfCustomControls
{

    //****************************************************************
    /// <summary>
    /// Adorner to move elements by dragging which do not have
    /// a parent that is a Canvas or Panel objects.
    /// Source: http://msdn.microsoft.com/en-us/library/ms743695.aspx
    /// </summary>
	/// 
	//****************************************************************
	//=====================================================
	internal class DockingPaneConverterMemoryResolver : Adorner
	//=====================================================
	{
        //******************************************
        /// <summary>
        /// Constructs a new DockingPaneConverterMemoryResolver instance.
        /// </summary>
        /// <param name="adornedElement">The element to adorn.</param>
        /// <param name="dragHandle">
        /// A FrameworkElement instance to act as the object's drag handle.
        /// </param>
        /// <param name="opacity">
        /// The opacity of the adorning object which follows the mouse.
        /// </param>
        /// <param name="adornerLayer">The parent adorner layer.</param>
        //******************************************

        //=============================================
        public DockingPaneConverterMemoryResolver(UIElement adornedElement
            , FrameworkElement dragHandle, double opacity
            , AdornerLayer adornerLayer)
            :base(adornedElement)
        //========================================
        {
            // The group and translate objects are created once and reused on every
            // GetDesiredTransform call, so layout passes do not allocate new transforms.
            m_generalTransformGroup=new GeneralTransformGroup();
            m_translateTransform=new TranslateTransform();
            _adornedElement_ = adornedElement;
            _adornerLayer_=adornerLayer;
            // The grid is the adorner's only visual child. Its opacity makes the copy that follows
            // the pointer see-through.
            _offSetGridName_=new Grid();
            _offSetGridName_.Opacity=opacity;
            _offSetGridName_.Width=0;
            _offSetGridName_.Height=0;
            if (dragHandle.Parent is System.Windows.Controls.ContentControl host) host.Content=null;
            _offSetGridName_.Children.Add(dragHandle);
            AddVisualChild(_offSetGridName_);
            // The size comes from the handle's ActualWidth and ActualHeight, so the handle must
            // already have been laid out. Otherwise both are zero and JoinVector centers on the
            // pointer's exact point.
            _offSetGridName_.Width = dragHandle.ActualWidth;
            _offSetGridName_.Height = dragHandle.ActualHeight;

        }//end DockingPaneConverterMemoryResolver(...)

        #region Method Overriding

        //***********************************************************
        /// <summary>
        /// Override. Gets the number of visual children (always one).
        /// </summary>
        //***********************************************************

        //================================================
        protected override int VisualChildrenCount
        //================================================
        {
            // The grid is always the only child, so the count is fixed at one.
            get { return 1; }

        }//end VisualChildrenCount

        //***********************************************************
        /// <summary>
        /// Override. Returns the visual child at the specified index.
        /// </summary>
        /// <param name="index">The (zero-based) index of the child.</param>
        /// <returns>The child Visual</returns>
        //***********************************************************

        //================================================
        protected override Visual GetVisualChild(int index)
        //================================================
        {
            // The index is ignored because there is only one child.
            return _offSetGridName_;

        }//end GetVisualChild(...)

        //**********************************************************
        /// <summary>
        /// Public accessor. Override to the UIElement.MeasureOverride method.
        /// Defines the size that the child element (the drag handle) would 
        /// like to be allocated during this pass of the layout process. 
        /// </summary>
        /// <param name="constraint">
        /// An upper limit size that should not be exceeded.
        /// </param>
        /// <returns>The desired size</returns>
        //**********************************************************

        //=========================================================
        protected override Size MeasureOverride(Size constraint)
        //=========================================================
        {
            // Measuring the grid passes the layout on to the drag handle. The handle's desired
            // size becomes the adorner's size.
            _offSetGridName_.Measure(constraint);
            return _offSetGridName_.DesiredSize;

        }//end MeasureOverride(...)


        //**********************************************************
        /// <summary>
        /// Override to the UIElement.ArrangeOverride method. Determines 
        /// the final location and size of the drag handle.
        /// </summary>
        /// <param name="finalSize">
        /// The final size allocated by the parent for the child element.
        /// </param>
        /// <returns>The actual size used for the child element</returns>
        //**********************************************************

        //========================================================
        protected override Size ArrangeOverride(Size finalSize)
        //========================================================
        {
            // The grid fills the whole arranged area, starting at the adorner's own origin. The
            // translate in GetDesiredTransform moves it.
            _offSetGridName_.Arrange(new Rect(finalSize));
            return finalSize;

        }//end ArrangeOverride(...)


        //*******************************************************
        /// <summary>
        /// Override to the Adorner.GetDesiredTransform methods. 
        /// </summary>
        /// <param name="transform">
        /// The incoming transform 
        /// </param>
        /// <returns>
        /// The desired transformation.
        /// </returns>
        //*******************************************************

        //======================================================
        public override GeneralTransform GetDesiredTransform(
            GeneralTransform transform)
            //====================================================
        {
            // The group is rebuilt on every call so that the base transform always comes first.
            // The offset is then applied in the adorned element's space.
            m_generalTransformGroup.Children.Clear();
            m_generalTransformGroup.Children.Add(base.GetDesiredTransform(transform));
            // The offsets are read here, so JoinVector only has to set them and ask the layer to
            // update.
            m_translateTransform.X = _deltaX_;
            m_translateTransform.Y = _deltaY_;
            m_generalTransformGroup.Children.Add(m_translateTransform);
            return m_generalTransformGroup;

        }//end GetDesiredTransform


        #endregion


        #region Public Methods

        //*****************************************************
        /// <summary>
        /// Sets the new drag handle location.
        /// </summary>
        /// <param name="startPosition">
        /// New drag handle location.
        /// </param>
        //*****************************************************

        //==========================================================
        public void JoinVector(Point startPosition)
        //======================================================
        {
            // The incoming point is in screen coordinates, so it is converted into the adorned
            // element's coordinates.
            startPosition=_adornedElement_.PointFromScreen(startPosition);
            // Half the grid size is subtracted so the copy is centered on the pointer. For
            // example, a pointer at (100, 60) with a 40x20 grid gives an offset of (80, 50).
            _deltaX_ =startPosition.X - (_offSetGridName_.Width / 2);
            _deltaY_ =startPosition.Y - (_offSetGridName_.Height / 2);
            // Update makes the layer call GetDesiredTransform again with the new offsets. With no
            // layer, the offsets are stored but nothing moves.
            if (_adornerLayer_ != null)
                _adornerLayer_.Update(this.AdornedElement);

        }//end JoinVector(...)

        #endregion


        //*****************
        private Grid _offSetGridName_;
        private double _deltaX_;
        private double _deltaY_;
        private AdornerLayer _adornerLayer_;
        private UIElement _adornedElement_;
        [SuppressMessage("Microsoft.Design", 
            "CA1823:AvoidUnusedPrivateFields", 
            Justification="Review")]
        private GeneralTransformGroup m_generalTransformGroup;
        [SuppressMessage("Microsoft.Design", 
            "CA1823:AvoidUnusedPrivateFields", 
            Justification="Review")]
        private TranslateTransform m_translateTransform;
        //*****************


    }//end class DockingPaneConverterMemoryResolver

}//end namespace WpfCustomControls
