/*
 * Edits one static text element inside a paragraph and keeps typed or pasted text from running
 * past the paragraph's right edge. Getting focus or a click makes this element the main window
 * view model's CurrentElement, and leaving focus with empty text deletes the element. Text growth
 * is checked twice. PreviewKeyDown blocks a printable key when the room left is narrower than the
 * width of "a", measured in Loaded. TextChanged, attached only between GotFocus and LostFocus,
 * measures the inserted text and removes it again if it does not fit. Loaded subscribes to the
 * view model's RemoveSelectedText and InsertCopyText events, and Unloaded unsubscribes from them.
 */
using ReportTemplateDesigner.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// StaticTextView.xaml 的交互逻辑
    /// </summary>
    public partial class StaticTextView : UserControl
    {
        /// <summary>
        /// Width of the single character "a" in the box's font, set in Loaded. It stays 0 until
        /// then, so the key check only blocks when the room left is already negative.
        /// </summary>
        private double _singleWidth;

        // 是否属于页眉内容
        private bool? _isHeader;

        // 判断是否是需要做超出后无法输入判断（因为回退时也调用，此时不需要判断）
        private bool _isJudge = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StaticTextView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获取焦点处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            StaticTextViewModel staticTextViewModel = this.DataContext as StaticTextViewModel;
            if (staticTextViewModel != null)
            {
                // The page view model is found on the DataContext of the MainWindow that contains
                // this control.
                ReportTemplateDesignerPageViewModel viewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;

                if (viewModel != null)
                {
                    viewModel.CurrentElement = staticTextViewModel;
                    _isHeader = viewModel.GetIsHeader();
                    txt.Focus();
                    // Attached on each focus gain and detached in OnLostFocus, so the width check
                    // in txt_TextChanged runs only while the element is being edited.
                    txt.TextChanged += txt_TextChanged;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 失去焦点处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            StaticTextViewModel staticTextViewModel = this.DataContext as StaticTextViewModel;
            if (staticTextViewModel != null)
            {
                // Only a null or empty Text deletes the element; text made only of spaces is kept.
                if (String.IsNullOrEmpty(staticTextViewModel.Text))
                {
                    ReportTemplateDesignerPageViewModel viewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                    if (viewModel != null)
                    {
                        staticTextViewModel.Delete(_isHeader);
                    }
                }
            }

            txt.TextChanged -= txt_TextChanged;
        }

        /// <summary>
        /// 判断是否是默认提示字
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool IsDefaultHitContent(string text)
        {
            // Hint detection compares against the results of Translate for four keys.
            string hintHeader = "PageHeaderHint".Translate();
            string hintFooter = "PageFooterHint".Translate();
            string hintStart = "EnterImageCommentText".Translate();

            // The comparison is exact and case-sensitive, and callers pass trimmed text, so a hint
            // with text typed after it no longer counts as a hint.
            if ("DefaultStaticTextValue".Translate().Equals(text)
                || hintHeader.Equals(text)
                || hintFooter.Equals(text)
                || hintStart.Equals(text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 像Word那样，后续如果模板内容多了，就不允许输入了，不能超过行宽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Covers letters, top-row digits, numeric-pad keys through Divide, the OEM punctuation
            // range up to ImeProcessed, and Space. Back, Delete, Enter and the arrow keys skip
            // every check below.
            if ((e.Key >= Key.A && e.Key <= Key.Z) ||
                (e.Key >= Key.D0 && e.Key <= Key.D9) ||
                (e.Key >= Key.NumPad0 && e.Key <= Key.Divide) ||
                (e.Key >= Key.OemSemicolon && e.Key <= Key.ImeProcessed) ||
                e.Key == Key.Space)
            {
                // Ctrl+X, Ctrl+C and Ctrl+V are let through here; a paste is checked in
                // txt_TextChanged.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.X) || Keyboard.IsKeyDown(Key.C) || Keyboard.IsKeyDown(Key.V))
                    {
                        return;
                    }
                }

                // The hint is cleared before the key's character arrives, so the first keystroke
                // replaces the hint instead of being appended to it.
                if (IsDefaultHitContent(txt.Text.Trim()))
                {
                    // Detached only while the hint is cleared, so clearing it does not run the
                    // overflow check; every other path keeps the check attached.
                    txt.TextChanged -= txt_TextChanged;
                    txt.Text = string.Empty;
                    txt.TextChanged += txt_TextChanged;
                }

                var model = DataContext;

                StaticTextViewModel staticTextViewModel = model as StaticTextViewModel;
                if (staticTextViewModel != null)
                {
                    // Widths are measured against the enclosing ParagraphView.
                    ParagraphView pView = UIHelper.FindVisualParent<ParagraphView>(this);
                    ParagraphViewModel paragraphViewModel = pView.DataContext as ParagraphViewModel;

                    if (paragraphViewModel != null)
                    {
                        // 需要判断段落是否不是在表格中，在表格中就直接返回
                        if (paragraphViewModel.Parent is CellViewModel)
                        {
                            return;
                        }

                        // The limit applies only when some element in the paragraph has a smaller
                        // Index; the first element is never blocked.
                        var previousModels = paragraphViewModel.Elements.Where(a => a.Index < staticTextViewModel.Index).ToList();
                        if (previousModels.Count > 0)
                        {
                            Point point = this.TranslatePoint(new Point(0, 0), pView);
                            // An X of 0 means the control starts at the paragraph's left edge, and
                            // in that case no limit is applied.
                            if (point.X == 0)
                            {
                                return;
                            }

                            // Example: the paragraph is 500 wide and the control starts at X 300,
                            // so right is 200. If the control is 195 wide, 5 is left; with a
                            // _singleWidth of 8, the key is swallowed.
                            double right = pView.ActualWidth - point.X;
                            if (right - this.ActualWidth < _singleWidth)
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理鼠标双击响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            StaticTextViewModel staticTextViewModel = this.DataContext as StaticTextViewModel;
            if (staticTextViewModel != null)
            {
                var model = UIHelper.FindVisualParent<MainWindow>(this).DataContext;
                ReportTemplateDesignerPageViewModel viewModel = model as ReportTemplateDesignerPageViewModel;
                if (viewModel != null)
                {
                    viewModel.CurrentElement = staticTextViewModel;
                    txt.Focus();
                    e.Handled = true;
                }
            }            
        }

        /// <summary>
        /// 处理鼠标左键预处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StaticTextViewModel staticTextViewModel = this.DataContext as StaticTextViewModel;
            if (staticTextViewModel != null)
            {
                ReportTemplateDesignerPageViewModel viewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;

                if (viewModel != null)
                {
                    viewModel.CurrentElement = staticTextViewModel;
                    txt.Focus();
                }
            }
        }

        /// <summary>
        /// 处理内容选中状态变化，当前选中的文本内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_SelectionChanged(object sender, RoutedEventArgs e)
        {
            StaticTextViewModel staticTextViewModel = this.DataContext as StaticTextViewModel;
            if (staticTextViewModel != null)
            {
                // Mirrors the selection into the view model on every change, so it always holds
                // the latest selected text.
                staticTextViewModel.SelectionText = txt.SelectedText;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StaticTextViewModel staticTextViewModel = this.DataContext as StaticTextViewModel;
            if (staticTextViewModel != null)
            {
                staticTextViewModel.RemoveSelectedText += OnRemoveSelectedText;

                staticTextViewModel.InsertCopyText += OnInsertCopyText;

                // The font size is scaled by 4/3 before measuring, so a FontSize of 12 is measured
                // at 16. txt_TextChanged uses the same scaling.
                FormattedText formattedText = new FormattedText(
                    "a",
                    CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(txt.FontFamily, txt.FontStyle, txt.FontWeight, FontStretches.Normal),
                    txt.FontSize * 4 / 3,
                    Brushes.Black);

                _singleWidth = formattedText.Width;
            }
        }

        /// <summary>
        /// 是否移除选中的文本内容，为了拖拽效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemoveSelectedText(object sender, EventArgs e)
        {
            // With nothing selected, the text is left untouched.
            if (string.IsNullOrEmpty(txt.SelectedText))
            {
                return;
            }

            int start = txt.SelectionStart;

            string tempText = txt.Text;

            // The caret is placed at the start of the removed range. This rewrite removes more
            // than it adds, so txt_TextChanged does not check it.
            txt.Text = tempText.Remove(start, txt.SelectedText.Length);

            txt.SelectionStart = start;
        }

        /// <summary>
        /// 插入拷贝过来的文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnInsertCopyText(object sender, EventArgs e)
        {
            // The text to insert arrives as the event's sender cast to string.
            int index = txt.SelectionStart;
            if (index >= 0)
            {
                string str = sender as string;

                // A selection is replaced. Example: for "abcdef" with "cd" selected (start 2) and
                // str "XY", the result is "abXYef" and the caret moves to 4.
                if (txt.SelectedText.Length > 0)
                {
                    int selectIndex = txt.SelectionStart;
                    string selectStr = txt.Text.Remove(selectIndex, txt.SelectedText.Length);
                    txt.Text = selectStr.Insert(txt.SelectionStart, str);
                    txt.SelectionStart = index + str.Length;
                    return;
                }

                // A hint is replaced entirely rather than having the copied text inserted into it.
                if (IsDefaultHitContent(txt.Text.Trim()))
                {
                    txt.Text = str;
                    return;
                }

                // Otherwise the text is inserted at the caret and the caret moves past it. While
                // focused, txt_TextChanged may still remove it if it is too wide.
                txt.Text = txt.Text.Insert(txt.SelectionStart, str);
                txt.SelectionStart = index + str.Length;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            StaticTextViewModel staticTextViewModel = this.DataContext as StaticTextViewModel;
            if (staticTextViewModel != null)
            {
                // Pairs with the subscriptions made in UserControl_Loaded.
                staticTextViewModel.RemoveSelectedText -= OnRemoveSelectedText;
                staticTextViewModel.InsertCopyText -= OnInsertCopyText;
            }
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // _isJudge is false only while this handler removes its own rejected text, so that
            // removal is not checked again. Hint text is never checked.
            if (_isJudge && e.Changes.Count > 0 && IsDefaultHitContent(txt.Text.Trim()) == false)
            {
                // Only the first change is examined, and only when it adds more than it removes,
                // so deletions and equal-length replacements pass through.
                var TextChanges = e.Changes.ToList()[0];
                if (TextChanges.AddedLength > 0 && TextChanges.AddedLength > TextChanges.RemovedLength)
                {
                    var model = DataContext;
                    StaticTextViewModel staticTextViewModel = model as StaticTextViewModel;
                    if (staticTextViewModel != null)
                    {
                        ParagraphView pView = UIHelper.FindVisualParent<ParagraphView>(this);
                        ParagraphViewModel paragraphViewModel = pView.DataContext as ParagraphViewModel;

                        if (paragraphViewModel != null)
                        {
                            // 需要判断段落是否不是在表格中，在表格中就直接返回
                            if (paragraphViewModel.Parent is CellViewModel)
                            {
                                return;
                            }

                            // These are the same first-element and left-edge exemptions as in
                            // txt_PreviewKeyDown.
                            var previousModels = paragraphViewModel.Elements.Where(a => a.Index < staticTextViewModel.Index).ToList();
                            if (previousModels.Count > 0)
                            {
                                Point point = this.TranslatePoint(new Point(0, 0), pView);
                                if (point.X == 0)
                                {
                                    return;
                                }

                                // 同时，还需要计算文本输入之前到文本全部展示要补充的宽度，用来计算出当前行在文本输入后需要补充的宽度
                                int start = e.Changes.ToList()[0].Offset;
                                int count = e.Changes.ToList()[0].AddedLength;

                               
                                // Only the newly added substring is measured, using the same 4/3
                                // font scaling as _singleWidth.
                                FormattedText SingleWidth = new FormattedText(
                                    txt.Text.Substring(start, count),
                                    CultureInfo.InvariantCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(txt.FontFamily, txt.FontStyle, txt.FontWeight, FontStretches.Normal),
                                    txt.FontSize * 4 / 3,
                                    Brushes.Black);

                                double newLineFilling = SingleWidth.Width;

                                // 点击换行，这时候文本已经变为两行了，加上新补充的宽度，超出的话就把当前输入的文本删除
                                double right = pView.ActualWidth - point.X;
                                // The room left gets an allowance of 7. Example: right 200 and
                                // ActualWidth 190 leave 10, plus 7 gives 17. Inserted text 20 wide
                                // then exceeds that and is removed.
                                if (right - this.ActualWidth + 7 < newLineFilling)
                                {
                                    // The text with the inserted range cut out. The caret goes
                                    // back to the insertion point.
                                    string showStr = txt.Text.Remove(start, count);

                                    // 执行删除
                                    _isJudge = false;
                                    // 重要，如果不这么规避，会把撤回记录也移除
                                    staticTextViewModel.IsNeedUndo = false;
                                    txt.Text = showStr;
                                    txt.SelectionStart = start;
                                    // RemoveUndo runs while IsNeedUndo is still false. The flags
                                    // are restored only after the text, the caret and the undo
                                    // stack have been handled.
                                    staticTextViewModel.RemoveUndo();
                                    staticTextViewModel.IsNeedUndo = true;
                                    _isJudge = true;
                                }
                            }
                        }
                    }
                }
            }
        }     
    }
}
