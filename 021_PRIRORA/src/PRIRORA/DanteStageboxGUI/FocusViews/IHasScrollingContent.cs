#region Using

using System.Windows.Controls;

#endregion

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    /// <summary>
    /// Interface describes the view that has a Listbox (Routing Channels View)
    /// </summary>
    public interface IHasScrollingContent
    {
        /// <summary>
        /// Gets the ListBox that belongs to this view
        /// </summary>
        ListBox GetListBox { get; }
    }
}
