/*
 * A TextBox that accepts only digits and a decimal point. Key filtering happens in OnKeyDown, and
 * OnTextChanged undoes any insertion that leaves the text unparsable as a double.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace DicomDisplayPlugin.View.DicomDisplayer.Controls
{
    /// <summary>
    /// DecimalTextBox
    /// </summary>
    public class DecimalTextBox : TextBox
    {
        /// <summary>
        /// DecimalTextBox
        /// </summary>
        public DecimalTextBox()
            : base()
        {
        }

        /// <summary>
        /// OnKeyDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Numpad digits and the numpad decimal key pass through whatever the modifiers are.
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key == Key.Decimal)
            {
                e.Handled = false;
            }
            else if (e.Key >= Key.D0 && e.Key <= Key.D9 || e.Key == Key.OemPeriod)
            {
                // Top-row digits and the period pass through unless Shift is the only modifier
                // held. Ctrl combined with one of these keys still passes.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                // Every key not matched above is marked handled.
                e.Handled = true;
            }
        }


        /// <summary>
        /// TextChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);

            int offset = change[0].Offset;
            double d = 0D;
            // If text was added and the whole text no longer parses as a double, the added
            // characters are removed. For example, typing "." into "1.5" gives "1.5.", which fails
            // to parse and is reverted. Setting Text re-enters this method with a removal only, so
            // the check passes on that second pass.
            if (change[0].AddedLength > 0 && !double.TryParse(Text, out d))
            {
                Text = Text.Remove(offset, change[0].AddedLength);
                // The caret goes back to where the rejected insertion began.
                Select(offset, 0);
            }
            base.OnTextChanged(e);
        }
    }
}
