using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// An image that you can gray out when you want, for example when you set the IsEnabled property to false in a control.
    /// </summary>
    public class GrayableImage : Image
    {
        #region Fields

        /// <summary>
        /// A dependency property for the IsGrayed property.
        /// </summary>
        public static readonly DependencyProperty IsGrayedProperty = DependencyProperty.Register(
            "IsGrayed",
            typeof( bool ),
            typeof( GrayableImage ),
            new FrameworkPropertyMetadata( false, OnIsGrayedPropertyChanged ) );

        /// <summary>
        /// A dependency property for the source image of the control.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(
            "Source",
            typeof( ImageSource ),
            typeof( GrayableImage ),
            new UIPropertyMetadata( null, ImageSourcePropertyChanged ) );

        /// <summary>
        /// Copy of the caller's image kept apart from base.Source, which UpdateGrayState swaps for
        /// a gray version, so ungraying can restore the original.
        /// </summary>
        private ImageSource _source;

        #endregion

        #region Private methods

        /// <summary>
        /// Called when the value of the IsGrayed dependency property is changed.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <param name="e">The change event data.</param>
        private static void OnIsGrayedPropertyChanged( DependencyObject source, DependencyPropertyChangedEventArgs e )
        {
            var control = (GrayableImage)source;

            control.UpdateGrayState();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets or gets a value indicating whether the control is grayed.
        /// </summary>
        public bool IsGrayed
        {
            get
            {
                return (bool)GetValue( IsGrayedProperty );
            }
            set
            {
                SetValue( IsGrayedProperty, value );
            }
        }

        /// <summary>
        /// Source dependency property changed event.
        /// </summary>
        /// <param name="source">Owner object.</param>
        /// <param name="e">Event arguments.</param>
        private static void ImageSourcePropertyChanged( object source, DependencyPropertyChangedEventArgs e )
        {
            var control = ( GrayableImage )source;

            // control.Source reads the new value through ImageSourceProperty, so the cached copy
            // follows every change and the gray state is reapplied.
            control.SetOriginalSource( control.Source );
        }

        /// <summary>
        /// Sets or gets the image that the control displays.
        /// </summary>
        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue( ImageSourceProperty );
            }
            set
            {
                SetValue( ImageSourceProperty, value );
            }
        }

        #endregion

        #region Private methods

        private void SetOriginalSource( ImageSource imageSource )
        {
            _source = imageSource;
            UpdateGrayState();
        }

        /// <summary>
        /// Checks if the image must be grayed or not.
        /// </summary>
        private void UpdateGrayState()
        {
            // Graying applies only to a BitmapImage loaded from a URI or a stream; any other
            // image type is shown as it is, ungrayed.
            if( IsGrayed )
            {
                if( _source != null && _source is System.Windows.Media.Imaging.BitmapImage )
                {
                    // Both sources null means the bitmap has no content to convert yet, so nothing
                    // is replaced.
                    if( ( (System.Windows.Media.Imaging.BitmapImage)_source ).UriSource != null || ( (System.Windows.Media.Imaging.BitmapImage)_source ).StreamSource != null )
                    {
                        // Gray32Float drops the color and alpha channels, which gives opaque gray
                        // pixels where the original was transparent.
                        base.Source = new System.Windows.Media.Imaging.FormatConvertedBitmap(
                            ( System.Windows.Media.Imaging.BitmapImage )_source,
                            System.Windows.Media.PixelFormats.Gray32Float,
                            null,
                            0 );
                        // The original image as an opacity mask brings back its transparency over
                        // the gray copy.
                        OpacityMask = new System.Windows.Media.ImageBrush( _source );
                    }
                }
                else
                {
                    // Shown ungrayed, or with no source cleared, so that no stale gray image or
                    // mask stays visible.
                    base.Source = _source;
                    OpacityMask = null;
                }
            }
            else
            {
                base.Source = _source;
                // The mask must be cleared too, or a mask left from an earlier gray state would
                // still apply.
                OpacityMask = null;
            }
        }

        #endregion
    }
}
