using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Component resource keys under which the reassign grid styles are looked up in themes.
    /// </summary>
    public static class Theming
    {
		/// <summary>
		/// Style of Grid Row Text Block styles
		/// </summary>
        public static ResourceKey ReassignRowTextBlockStyleKey = new ComponentResourceKey(typeof(TextBlock), "ReassignRowTextBlockStyle");
		
		/// <summary>
		/// Style of Grid Column Text Block styles
		/// </summary>
		public static ResourceKey ReassignColumnTextBlockStyleKey = new ComponentResourceKey(typeof(TextBlock), "ReassignColumnTextBlockStyle");

		/// <summary>
		/// Style of Grid Cell ItemsControl items containing the x indicator canvas
		/// </summary>
		public static ResourceKey ReassignRowXPointStyleKey = new ComponentResourceKey(typeof(ItemsControl), "ReassignRowXPointStyle");
		
		/// <summary>
		/// Style of the ItemsControl used as the background of grid columns.
		/// </summary>
		public static ResourceKey ReassignColumnBgndStyleKey = new ComponentResourceKey(typeof(ItemsControl), "ReassignColumnBgndStyle");

		/// <summary>
		/// Style of Grid Row bar behind the assigned columns to which it can be assigner
		/// </summary>
		public static ResourceKey ReassignRowRectStyleKey = new ComponentResourceKey(typeof(Rectangle), "ReassignRowRectStyle");

		/// <summary>
		/// Preset-Items diaplay style
		/// </summary>
		public static ResourceKey ReassignPresetsItemsStyleKey = new ComponentResourceKey(typeof(ItemsControl), "ReassignPresetsItemsStyle");
    }

}
