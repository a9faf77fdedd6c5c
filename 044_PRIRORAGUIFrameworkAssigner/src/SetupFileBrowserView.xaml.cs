/*
 * Code-behind for the setup file browser that loads its markup in the constructor. It exposes
 * FileListStyle, a Style property that defaults to null. The property is stored for bindings only;
 * nothing in this code applies it.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class SetupFileBrowserView
    {
        #region Constructor

        public SetupFileBrowserView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty FileListStyleProperty = DependencyProperty.Register(
            "FileListStyle",
            typeof(Style),
            typeof(SetupFileBrowserView),
            new PropertyMetadata(null));

        public Style FileListStyle
        {
            get { return (Style)GetValue(FileListStyleProperty); }
            set { SetValue(FileListStyleProperty, value); }
        }

        #endregion
    }
}
