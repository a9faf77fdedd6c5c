using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Bar showing a usage level or a progress from 0 to 100. The application styles it through a
    /// style keyed by this type.
    /// </summary>
    public class UsageLevelBar : ProgressBar
    {
    }
}
