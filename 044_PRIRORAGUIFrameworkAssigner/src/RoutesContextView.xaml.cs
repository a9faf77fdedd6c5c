/*
 * Code-behind for a routes view that loads its markup and exposes two bindable properties. Title
 * defaults to the DefaultTitle constant, and ScrollPosition holds a RealValueViewModel that starts
 * as null. This code reads neither of them.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class RoutesContextView
    {
        #region Constructor

        public RoutesContextView()
        {
            InitializeComponent();
        }

        #endregion

        #region Dependant Properties

        /// <summary>
        /// Used as the metadata default, so Title reads this value until something assigns another.
        /// </summary>
        public const string DefaultTitle = "Routes";

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(RoutesContextView),
            new PropertyMetadata(DefaultTitle));

        /// <summary>
        /// Stays null until assigned; nothing here creates a view model for it.
        /// </summary>
        public static readonly DependencyProperty ScrollPositionProperty = DependencyProperty.Register(
            "ScrollPosition",
            typeof(RealValueViewModel),
            typeof(RoutesContextView),
            new PropertyMetadata(null));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public RealValueViewModel ScrollPosition
        {
            get { return (RealValueViewModel)GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }

        #endregion
    }
}
