using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Creates the visual that a HostedVisualCreator shows as the root of its hosted visual.
    /// </summary>
    public delegate Visual VisualCreatorDelegate();
}
