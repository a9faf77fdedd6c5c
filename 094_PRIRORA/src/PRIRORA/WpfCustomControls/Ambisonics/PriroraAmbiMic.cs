/*
 * Extends AmbiMic with a logo brush dependency property and one extra 3D model added to the
 * inherited ModelGroup, and calls UpdateClient after construction and after each brush change.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PRIRORA.WpfCustomControls.Ambisonics {
    public partial class PriroraAmbiMic : AmbiMic {
        static readonly SolidColorBrush defaultLogoBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        public static readonly DependencyProperty PriroraLogoBrushProperty = DependencyProperty.Register("PriroraLogoBrush", typeof(Brush), typeof(PriroraAmbiMic), new PropertyMetadata(defaultLogoBrush, (d, e) => ((PriroraAmbiMic)d).UpdateClient()));

        static PriroraAmbiMic() {
            // Freezing makes the shared static default brush read-only, so every instance can
            // safely use it as its property default.
            defaultLogoBrush.Freeze();
        }

        private readonly GeometryModel3D filterPosition = new GeometryModel3D();

        public PriroraAmbiMic() {

            filterPosition.Material = new DiffuseMaterial();
            // The model is added once per instance, with its material already set before
            // UpdateClient runs below.
            ModelGroup.Children.Add(filterPosition);

            UpdateClient();
        }

        const double captionLength = 0.139;
        const double queryInitialized = 0.377;
        private const int handlerInstance = 80;
    }
}
