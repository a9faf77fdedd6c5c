/*
 * Extends TextBox into a control that starts read-only, scrolls its content host by touch and by
 * mouse wheel, and holds two lists of extra ValidationRule objects that
 * GetAllAdditionalValidationRules merges for callers. OnApplyTemplate finds the template's
 * PART_ContentHost ScrollViewer and hooks touch handlers on it, so a touch that lands on the
 * content captures the touch device to this text box until the touch leaves. Right-button releases
 * are swallowed when ProcessUtil.IsOnAConsole is true. Editable and EditInProgress are registered
 * here as dependency properties with defaults true and false.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.WpfCustomControls
{
    public class PriroraTextBox : TextBox
    {
        private ScrollViewer m_scrollViewer;

        #region Construction/Destruction

        static PriroraTextBox()
        {
            EditableProperty = DependencyProperty.Register("Editable",
                typeof(bool),
                typeof(PriroraTextBox),
                new UIPropertyMetadata(true));

            EditInProgressProperty = DependencyProperty.Register("EditInProgress",
                typeof(bool),
                typeof(PriroraTextBox),
                new UIPropertyMetadata(false));

            AdditionalValidationRulesProperty = DependencyProperty.Register("AdditionalValidationRules",
                typeof(List<ValidationRule>),
                typeof(PriroraTextBox));

            StyleBindableAdditionalValidationRulesProperty = DependencyProperty.Register("StyleBindableAdditionalValidationRules",
                typeof(List<ValidationRule>),
                typeof(PriroraTextBox));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(PriroraTextBox), new FrameworkPropertyMetadata(typeof(PriroraTextBox)));
        }

        public PriroraTextBox()
        {
            // Assigned per instance because the property is registered without a default, so it
            // would otherwise start as null; StyleBindableAdditionalValidationRules gets no list
            // here and stays null until a style or caller sets it.
            AdditionalValidationRules = new List<ValidationRule>();

            // Starts read-only even though Editable defaults to true.
            IsReadOnly = true;
            // Limits touch panning of the inner scroll viewer to the vertical axis.
            ScrollViewer.SetPanningMode(this, PanningMode.VerticalOnly);
        }

        #endregion

        #region Control Template and Event handling

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var template = Template;

            // With no template there is no content host to hook, so touch handling is left off.
            if (template == null)
            {
                return;
            }

            HookUpScrollViewer(template);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            // Marking the release handled at the preview stage keeps the base handling and
            // ordinary MouseUp handlers from running for right-button releases while
            // ProcessUtil.IsOnAConsole is true.
            if (e.ChangedButton == MouseButton.Right && ProcessUtil.IsOnAConsole)
            {
                e.Handled = true;

                return;
            }

            base.OnPreviewMouseUp(e);
        }

        #endregion

        #region Scroll viewer touch handling

        private void HookUpScrollViewer(ControlTemplate template)
        {
            // The as cast yields null both when the part is missing and when it is not a
            // ScrollViewer; in either case the error goes to the console and no touch hooks are
            // added.
            m_scrollViewer = template.FindName("PART_ContentHost", this) as ScrollViewer;

            if (m_scrollViewer == null)
            {
                System.Console.WriteLine("Error: TextBoxWithKeyboard expecting PART_ContentHost!");

                return;
            }

            m_scrollViewer.PreviewTouchDown += m_scrollViewer_PreviewTouchDown;
            m_scrollViewer.TouchLeave += m_scrollViewer_TouchLeave;
        }

        void m_scrollViewer_TouchLeave(object sender, TouchEventArgs e)
        {
            ReleaseTouchCapture(e.TouchDevice);
        }

        void m_scrollViewer_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Only a free touch device is captured, so a capture held by another element stays in
            // place; once captured here, later events of that touch go to this text box until
            // TouchLeave releases it.
            if (e.TouchDevice.Captured == null)
            {
                CaptureTouch(e.TouchDevice);
            }
        }

        #endregion

        #region Events

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // A negative delta scrolls one line down; a positive or zero delta scrolls one line
            // up, after the base handling has run.
            if (e.Delta < 0)
            {
                LineDown();
            }
            else
            {
                LineUp();
            }
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty EditableProperty;

        public bool Editable
        {
            get => (bool)GetValue(EditableProperty);
            set => SetValue(EditableProperty, value);
        }

        public static readonly DependencyProperty EditInProgressProperty;

        public bool EditInProgress
        {
            get => (bool)GetValue(EditInProgressProperty);
            set => SetValue(EditInProgressProperty, value);
        }

        public static readonly DependencyProperty AdditionalValidationRulesProperty;

        public List<ValidationRule> AdditionalValidationRules
        {
            get => (List<ValidationRule>)GetValue(AdditionalValidationRulesProperty);
            set => SetValue(AdditionalValidationRulesProperty, value);
        }

        public static readonly DependencyProperty StyleBindableAdditionalValidationRulesProperty;

        public List<ValidationRule> StyleBindableAdditionalValidationRules
        {
            get => (List<ValidationRule>)GetValue(StyleBindableAdditionalValidationRulesProperty);
            set => SetValue(StyleBindableAdditionalValidationRulesProperty, value);
        }

        /// <summary>
        /// Both lists null gives a new empty list; one null returns the other list itself rather
        /// than a copy; both set gives a new list with the instance rules first, e.g. 2 instance
        /// rules and 1 style rule give 3 rules in that order.
        /// </summary>
        public IReadOnlyList<ValidationRule> GetAllAdditionalValidationRules()
        {
            var additionalRules = AdditionalValidationRules;
            var styleRules = StyleBindableAdditionalValidationRules;

            if (additionalRules == null)
            {
                return styleRules ?? new List<ValidationRule>();
            }

            if (styleRules == null)
            {
                return additionalRules;
            }

            return additionalRules.Concat(styleRules).ToList();
        }

        #endregion
    }
}
