using System.Runtime.CompilerServices;
using System.Windows;
using PRIRORA.AssignerLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Container for attached properties
    /// </summary>
    public class Context : FrameworkElement
    {
        /// <summary>
        /// Identifies the DependencyProperty
        /// </summary>
        public static readonly DependencyProperty BehaviourProperty =
            DependencyProperty.RegisterAttached("Behaviour",
                                                typeof(ContextType),
                                                typeof(Context),
                                                new PropertyMetadata(ContextType.None));

        /// <summary>
        /// Identifies the DependencyProperty
        /// </summary>
        public static readonly DependencyProperty GoToPreviousFunctionSpecifierProperty =
            DependencyProperty.RegisterAttached("GoToPreviousFunctionSpecifier",
                                                typeof(AssignerFunctionSpecifier),
                                                typeof(Context),
                                                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the DependencyProperty
        /// </summary>
        public static readonly DependencyProperty GoToNextFunctionSpecifierProperty =
            DependencyProperty.RegisterAttached("GoToNextFunctionSpecifier",
                                                typeof(AssignerFunctionSpecifier),
                                                typeof(Context),
                                                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ControlThatHasPrevNextProperty =
            DependencyProperty.RegisterAttached("ControlThatHasPrevNext",
                                                typeof(IHasPrevNext),
                                                typeof(Context),
                                                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the DependencyProperty from the KeyboardTitle
        /// </summary>
        public static readonly DependencyProperty KeyboardTitleProperty =
            DependencyProperty.RegisterAttached("KeyboardTitle",
                                                typeof(string),
                                                typeof(Context),
                                                new PropertyMetadata(null, OnKeyboardTitleChanged));

        #region Public Custom Events

        /// <summary>
        /// Identifies the KeyboardTitleChanged routed event
        /// </summary>
        public static readonly RoutedEvent KeyboardTitleChangedEvent =
            EventManager.RegisterRoutedEvent("KeyboardTitleChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Context));

        /// <summary>
        /// KeyboardTitleChanged event
        /// </summary>
        public event RoutedEventHandler KeyboardTitleChanged
        {
            add { AddHandler(KeyboardTitleChangedEvent, value); }
            remove { RemoveHandler(KeyboardTitleChangedEvent, value); }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Helper for setting
        /// </summary>
        public static void SetBehaviour(DependencyObject element, ContextType value)
        {
            element.SetValue(BehaviourProperty, value);
        }

        /// <summary>
        /// Helper for getting
        /// </summary>
        public static ContextType GetBehaviour(DependencyObject element)
        {
            return (ContextType)element.GetValue(BehaviourProperty);
        }

        /// <summary>
        /// Helper for setting
        /// </summary>
        public static void SetGoToPreviousFunctionSpecifier(DependencyObject element, AssignerFunctionSpecifier value)
        {
            element.SetValue(GoToPreviousFunctionSpecifierProperty, value);
        }

        /// <summary>
        /// Helper for getting
        /// </summary>
        public static AssignerFunctionSpecifier GetGoToPreviousFunctionSpecifier(DependencyObject element)
        {
            return (AssignerFunctionSpecifier)element.GetValue(GoToPreviousFunctionSpecifierProperty);
        }

        /// <summary>
        /// Helper for setting
        /// </summary>
        public static void SetGoToNextFunctionSpecifier(DependencyObject element, AssignerFunctionSpecifier value)
        {
            element.SetValue(GoToNextFunctionSpecifierProperty, value);
        }

        /// <summary>
        /// Helper for getting
        /// </summary>
        public static AssignerFunctionSpecifier GetGoToNextFunctionSpecifier(DependencyObject element)
        {
            return (AssignerFunctionSpecifier)element.GetValue(GoToNextFunctionSpecifierProperty);
        }

        /// <summary>
        /// Helper for setting
        /// </summary>
        public static void SetControlThatHasPrevNext(DependencyObject element, IHasPrevNext value)
        {
            element.SetValue(ControlThatHasPrevNextProperty, value);
        }

        /// <summary>
        /// Helper for getting
        /// </summary>
        public static IHasPrevNext GetControlThatHasPrevNext(DependencyObject element)
        {
            return (IHasPrevNext)element.GetValue(ControlThatHasPrevNextProperty);
        }

        private static void OnKeyboardTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs d)
        {
            var titleChangedEvent = KeyboardTitleChangedEvent;
            if (titleChangedEvent == null)
            {
                return;
            }
            var textBox = sender as PriroraTextBox;
            textBox?.RaiseEvent(new RoutedEventArgs(titleChangedEvent));
        }

        /// <summary>
        /// Helper for setting
        /// </summary>
        public static void SetKeyboardTitle(DependencyObject element, string value)
        {
            element.SetValue(KeyboardTitleProperty, value);
        }


        /// <summary>
        /// Helper for getting
        /// </summary>
        public static string GetKeyboardTitle(DependencyObject element)
        {
            return (string)element.GetValue(KeyboardTitleProperty);
        }
        #endregion
    }
}
