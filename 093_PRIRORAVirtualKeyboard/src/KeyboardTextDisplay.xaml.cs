/*
 * Drives the keyboard's text display, which holds a text box and a password box. Whichever box is
 * visible keeps keyboard focus, and on-screen arrow keys extend a selection one step at a time. It
 * also offers editing commands: sign toggle, clear, copy and paste. Focus is taken back on touch,
 * on becoming visible, on losing focus and after each text change. Selection state lives in the
 * private index fields. SetSelectStartIndex must run first to anchor a selection, the move methods
 * then shift its end, and Deselect collapses it and forgets the remembered column.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.VirtualKeyboard
{
    public partial class KeyboardTextDisplay
    {
        /// <summary>
        /// This unit suffix is removed before ToggleValuePositive parses the value, and it matches
        /// in any case because the text is lowercased first.
        /// </summary>
        private const string _UNIT_DB = "db";
        private const string _MINUS_SIGN = "-";

        public KeyboardTextDisplay()
        {
            InitializeComponent();
            // A touch anywhere on the display puts focus back on the text box.
            PreviewTouchDown += OnPreviewTouchDown;
        }

        private void OnPreviewTouchDown(object sender, TouchEventArgs touchEventArgs)
        {
            FocusTextBox(TransparentKeyboardTextBox);
        }

        private void FocusTextBox(IInputElement inputControl)
        {
            // Sets both logical focus and keyboard focus, so typed keys arrive in this element.
            inputControl.Focus();
            System.Windows.Input.Keyboard.Focus(inputControl);
        }

        private void KeyboardTextBox_IsVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Skipped in the designer, so focus logic only runs in the live application.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (TransparentKeyboardTextBox.IsVisible)
            {
                FocusTextBox(TransparentKeyboardTextBox);
            }
        }

        private void PasswordTextBox_IsVisibleChanged(object sender,
        DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (TransparentPasswordBox.IsVisible)
            {
                FocusTextBox(TransparentPasswordBox);
            }
        }

        private void KeyboardTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            // Taking focus back whenever it is lost keeps the visible box the target of all input.
            if (TransparentKeyboardTextBox.IsVisible)
            {
                FocusTextBox(TransparentKeyboardTextBox);
            }
        }

        private void PasswordTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (TransparentPasswordBox.IsVisible)
            {
                TransparentPasswordBox.Focus();
                System.Windows.Input.Keyboard.Focus(TransparentPasswordBox);
            }
        }

        private void KeyboardTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            FocusTextBox(TransparentKeyboardTextBox);

            // While a selection is being kept, typing collapses its anchor and end onto the new
            // caret, so later moves start from there.
            if (_keepSelection)
            {
                _selectStartIndex = TransparentKeyboardTextBox.CaretIndex;
                _selectEndIndex = TransparentKeyboardTextBox.CaretIndex;
            }

            //Force the Source of the text binding to update.
            BindingExpression binding = TransparentKeyboardTextBox.GetBindingExpression(PriroraTextBox.TextProperty);
            // Pushes the new text to the bound source right away rather than waiting for the
            // binding's own update trigger; with no binding there is nothing to update.
            binding?.UpdateSource();
        }

        private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            FocusTextBox(TransparentPasswordBox);
            // Copies the password into the text box so both hold the same value.
            TransparentKeyboardTextBox.Text = TransparentPasswordBox.Password;
        }

        private void KeyboardTextBox_SelectChanged(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Reports through the static RefreshCopyEnabledCallback, when one is set, whether any
            // text is selected.
            CommonKeyboard.RefreshCopyEnabledCallback?.Invoke(TransparentKeyboardTextBox.SelectedText.Length > 0);
        }

        /// <summary>
        /// These are the anchor and the moving end of the kept selection, as character indices;
        /// both stay -1 until SetSelectStartIndex runs.
        /// </summary>
        private int _selectStartIndex = -1;
        private int _selectEndIndex = -1;
        private bool _keepSelection = false;
        /// <summary>
        /// Horizontal position remembered for vertical moves, so repeated up or down steps stay in
        /// the same column; -1 means no column is remembered yet.
        /// </summary>
        private double _previousOffset = -1;

        public void SetSelectStartIndex()
        {
            _selectStartIndex = TransparentKeyboardTextBox.CaretIndex;
            _selectEndIndex = TransparentKeyboardTextBox.CaretIndex;
            _keepSelection = true;
        }

        public void Deselect()
        {
            // Collapses the selection, then places the caret at the moving end and scrolls that
            // line into view.
            TransparentKeyboardTextBox.Select(TransparentKeyboardTextBox.CaretIndex, 0);
            TransparentKeyboardTextBox.CaretIndex = _selectEndIndex;
            _keepSelection = false;
            _previousOffset = -1;
            TransparentKeyboardTextBox.ScrollToLine(
                TransparentKeyboardTextBox.GetLineIndexFromCharacterIndex(_selectEndIndex));
        }

        public void IncrementSelectIndex()
        {
            // The end stops at the text length, so it never moves past the last character.
            if (_selectEndIndex < TransparentKeyboardTextBox.Text.Length)
                _selectEndIndex++;

            // The selection is normalized so its start is the lower index: with anchor 5 and end
            // 3, Select(3, 2) marks characters 3 and 4.
            if (_selectStartIndex <= _selectEndIndex)
            {
                TransparentKeyboardTextBox.Select(_selectStartIndex, _selectEndIndex - _selectStartIndex);
            }
            else
            {
                TransparentKeyboardTextBox.Select(_selectEndIndex, _selectStartIndex - _selectEndIndex);
            }

            Point point = TransparentKeyboardTextBox.GetRectFromCharacterIndex(_selectEndIndex).Location;
            // A horizontal move replaces the remembered column with the new end's position.
            _previousOffset = point.X;
        }

        public void DecrementSelectIndex()
        {
            // The end never goes below zero.
            if (_selectEndIndex != 0)
                _selectEndIndex--;

            if (_selectStartIndex <= _selectEndIndex)
            {
                TransparentKeyboardTextBox.Select(_selectStartIndex, _selectEndIndex - _selectStartIndex);
            }
            else
            {
                TransparentKeyboardTextBox.Select(_selectEndIndex, _selectStartIndex - _selectEndIndex);
            }

            Point point = TransparentKeyboardTextBox.GetRectFromCharacterIndex(_selectEndIndex).Location;
            _previousOffset = point.X;
        }

        public void UpSelect()
        {
            if (TransparentKeyboardTextBox.GetLineIndexFromCharacterIndex(_selectEndIndex) > 0)
            {
                Point point = TransparentKeyboardTextBox.GetRectFromCharacterIndex(_selectEndIndex).Location;
                //if previous offset was not set, then set it to the selected index
                if (_previousOffset == -1)
                    _previousOffset = point.X;
                // The top of the end character minus half a font size lands inside the line above.
                // With snapping, the nearest character at the remembered X becomes the new end.
                point = new Point(_previousOffset, point.Y - TransparentKeyboardTextBox.FontSize / 2);
                _selectEndIndex = TransparentKeyboardTextBox.GetCharacterIndexFromPoint(point, true);
            }

            if (_selectStartIndex <= _selectEndIndex)
            {
                TransparentKeyboardTextBox.Select(_selectStartIndex, _selectEndIndex - _selectStartIndex);
            }
            else
            {
                TransparentKeyboardTextBox.Select(_selectEndIndex, _selectStartIndex - _selectEndIndex);
            }
        }

        public void DownSelect()
        {
            if (TransparentKeyboardTextBox.GetLineIndexFromCharacterIndex(_selectEndIndex) <
                TransparentKeyboardTextBox.LineCount)
            {
                Point point = TransparentKeyboardTextBox.GetRectFromCharacterIndex(_selectEndIndex).Location;
                //if previous offset was not set, then set it to the selected index
                if (_previousOffset == -1)
                    _previousOffset = point.X;
                // The top of the end character plus one and a half font sizes lands inside the
                // line below, at the remembered X.
                point = new Point(_previousOffset, point.Y + TransparentKeyboardTextBox.FontSize * 1.5);
                _selectEndIndex = TransparentKeyboardTextBox.GetCharacterIndexFromPoint(point, true);
            }

            if (_selectStartIndex <= _selectEndIndex)
            {
                TransparentKeyboardTextBox.Select(_selectStartIndex, _selectEndIndex - _selectStartIndex);
            }
            else
            {
                TransparentKeyboardTextBox.Select(_selectEndIndex, _selectStartIndex - _selectEndIndex);
            }
        }

        public void ToggleValuePositive()
        {
            var str = TransparentKeyboardTextBox.Text;
            // Once the unit is found, the whole value goes on in lowercase with the unit removed,
            // so "-3.5dB" becomes "-3.5". The unit is not written back.
            var lowerStr = str.ToLower();
            if (lowerStr.Contains(_UNIT_DB))
                str = lowerStr.Replace(_UNIT_DB, string.Empty);

            bool shouldUpdateCaretIndex = true;
            if (str.Equals(_MINUS_SIGN))
            {
                // If we currently only have a minus sign, the next toggle should clear the entire field.
                TransparentKeyboardTextBox.Text = "";
            }
            else if (string.IsNullOrWhiteSpace(str))
            {
                // If this function is called with an empty string, we simply add the minus sign to it.
                TransparentKeyboardTextBox.Text = _MINUS_SIGN;
            }
            else if (double.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands,
                         InputLanguageManager.GetInputLanguage(TransparentKeyboardTextBox), out double numberValue))
            {
                // A value this close to zero has no sign worth flipping, so the field becomes a
                // lone minus sign instead.
                if (Math.Abs(numberValue) < 0.0001)
                {
                    TransparentKeyboardTextBox.Text = _MINUS_SIGN;
                }
                else
                {
                    // For example, "1,234.5" under an English input language parses to 1234.5 and
                    // is written back as "-1234.5".
                    numberValue *= -1;
                    // The number is parsed and formatted in the culture of the current input
                    // language, so the decimal separator stays the same.
                    TransparentKeyboardTextBox.Text = numberValue.ToString(InputLanguageManager.GetInputLanguage(TransparentKeyboardTextBox));
                }
            }
            else
            {
                // Text that does not parse is left alone, and the caret is not moved.
                shouldUpdateCaretIndex = false;
            }

            // After any change the caret goes to the end of the new text.
            if (shouldUpdateCaretIndex) { TransparentKeyboardTextBox.CaretIndex = TransparentKeyboardTextBox.Text.Length; }
        }

        public void ClearInputValue()
        {
            TransparentKeyboardTextBox.Text = string.Empty;
        }

        public void CopyToClipboard()
        {
            TransparentKeyboardTextBox.Copy();
        }

        public void PasteFromClipboard()
        {
            TransparentKeyboardTextBox.Paste();
            // Pasting goes to the password box as well when it is the one showing.
            if (TransparentPasswordBox.IsVisible)
                TransparentPasswordBox.Paste();
        }

        public PriroraTextBox GetKeyboardTextBox
        {
            get { return TransparentKeyboardTextBox; }
        }

        private void KeyboardTextBox_Error(object sender, ValidationErrorEventArgs e)
        {
            // Paints the text red while the text box has a validation error, and white once the
            // error clears.
            TransparentKeyboardTextBox.Foreground = Validation.GetHasError(GetKeyboardTextBox)
                ? System.Windows.Media.Brushes.Red
                : System.Windows.Media.Brushes.White;
        }
    }
}
