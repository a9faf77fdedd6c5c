using System;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Window that pop-out windows stay attached to.
    /// </summary>
    public interface IPopoutWindowParent
    {
        /// <summary> Raised when the parent's selection goes away or the parent moves. </summary>
        event EventHandler DeselectedOrMoved;

        /// <summary> View the pop-out window shows details for. </summary>
        Control DetailsView { get; }
    }
}
