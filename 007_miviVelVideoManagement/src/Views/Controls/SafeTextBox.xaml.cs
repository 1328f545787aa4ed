/*
 * Runs the normal keyboard-focus handling and catches a NullReferenceException from it. On
 * catching one, it reads the private editor and selection fields through reflection and asks the
 * selection to refresh its caret and highlight. It then logs the exception and does not rethrow
 * it.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;

namespace miviVel.Video.Management.Views.Controls
{
    internal class SafeTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            try
            {
                base.OnGotKeyboardFocus(e);
            }
            catch (NullReferenceException ne)
            {
                // Reads non-public instance fields by name. Only the base call sits inside the
                // try, so an exception thrown by these reflection calls leaves the handler.
                var textContainer = typeof(TextBoxBase).InvokeMember("_textEditor",
                    BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, this, null);
                var textSelection = textContainer.GetType().InvokeMember("_selection", 
                    BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, textContainer, null);
                // Type.GetType returns null when the assembly-qualified type cannot be loaded. In
                // that case both caret calls are skipped, but the error is still logged.
                var textSelectionType = Type.GetType("System.Windows.Documents.ITextSelection, PresentationFramework, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                if (textSelectionType != null)
                {
                    textSelectionType.InvokeMember("RefreshCaret",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null,
                        textSelection, null);
                    textSelectionType.InvokeMember("UpdateCaretAndHighlight",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null,
                        textSelection, null);
                }
                
                // Logging comes after the refresh attempt, and the exception is not rethrown, so
                // focus handling ends normally.
                Logger.WriteLineError($"SafeTextBox OnGotKeyboardFocus error:{ne}");
            }
        }
    }
}
