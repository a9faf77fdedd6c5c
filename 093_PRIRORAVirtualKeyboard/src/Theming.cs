/*
 * Publishes the resource keys for the keyboard's styles. Each key is a ComponentResourceKey that
 * pairs the KeyboardWindow type with a name, so XAML and code in any assembly can find a style
 * with the same key. The assembly attribute tells WPF that there are no theme-specific
 * dictionaries and that the generic resources live in this assembly.
 */
using System.Windows;
using PRIRORA.VirtualKeyboard;

// The default styles of the controls that set their default style key to their own type are in
// this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PRIRORA.VirtualKeyboard
{
    public static class Theming
    {
        /// <summary>
        /// A ComponentResourceKey matches a dictionary entry only when both its type and its name
        /// string are equal to the entry's, so changing either one here or in the XAML breaks the
        /// lookup.
        /// </summary>
        public static ResourceKey BackgroundControlStyleKey =
           new ComponentResourceKey(typeof(KeyboardWindow), "BackgroundControlStyle");
        public static ResourceKey ParagraphBackgroundControlStyleKey =
           new ComponentResourceKey(typeof(KeyboardWindow), "ParagraphBackgroundControlStyle");
		public static ResourceKey NumericOnlyBackgroundControlStyleKey =
           new ComponentResourceKey(typeof(KeyboardWindow), "NumericOnlyBackgroundControlStyle");
        public static ResourceKey BackspaceFigureControlStyleKey =
            new ComponentResourceKey(typeof(KeyboardWindow), "BackspaceFigureControlStyle");
        public static ResourceKey DeleteFigureControlStyleKey =
			new ComponentResourceKey(typeof(KeyboardWindow), "DeleteFigureControlStyle");
        public static ResourceKey ReturnFigureControlStyleKey =
            new ComponentResourceKey(typeof(KeyboardWindow), "ReturnFigureControlStyle");
        public static ResourceKey UpFigureControlStyleKey =
			new ComponentResourceKey(typeof(KeyboardWindow), "UpFigureControlStyle");
        public static ResourceKey DownFigureControlStyleKey =
			new ComponentResourceKey(typeof(KeyboardWindow), "DownFigureControlStyle");
        public static ResourceKey LeftFigureControlStyleKey =
			new ComponentResourceKey(typeof(KeyboardWindow), "LeftFigureControlStyle");
        public static ResourceKey RightFigureControlStyleKey =
			new ComponentResourceKey(typeof(KeyboardWindow), "RightFigureControlStyle");
		public static ResourceKey KeyboardTitleControlStyleKey =
			new ComponentResourceKey(typeof(KeyboardWindow), "KeyboardTitleControlStyle");
	}
}
