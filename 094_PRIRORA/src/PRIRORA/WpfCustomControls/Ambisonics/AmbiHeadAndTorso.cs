/*
 * A WPF 3D visual with one geometry model, drawn with a diffuse material whose brush follows the
 * Brush dependency property. The constructor sets up the material and content, and each later
 * change to Brush is copied onto that material.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PRIRORA.WpfCustomControls.Ambisonics
{
    public partial class AmbiHeadAndTorso : ModelVisual3D
    {
        private readonly GeometryModel3D nameToken = new GeometryModel3D();

        public AmbiHeadAndTorso()
        {
            nameToken.Material = new DiffuseMaterial();
            Content = nameToken;
            CheckComponent();
            // The change callback does not fire for the default value, so this call applies the
            // initial white brush.
            AddCommand();
        }

        public static readonly System.Windows.DependencyProperty BrushProperty =
            System.Windows.DependencyProperty.Register(nameof(Brush), typeof(Brush),
            typeof(AmbiHeadAndTorso),
            new System.Windows.PropertyMetadata(Brushes.White,
                new System.Windows.PropertyChangedCallback((d, e) => ((AmbiHeadAndTorso)d).AddCommand())));

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        private void AddCommand()
        {
            // If the material has been replaced by another type, the brush is not applied.
            if (nameToken.Material is DiffuseMaterial material)
            {
                material.Brush = Brush;
            }
        }
    }
}
