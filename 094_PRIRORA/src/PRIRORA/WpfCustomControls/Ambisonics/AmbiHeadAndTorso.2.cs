using System.Windows.Media.Media3D;

namespace PRIRORA.WpfCustomControls.Ambisonics
{
    public partial class AmbiHeadAndTorso : ModelVisual3D
    {
    }
}
