/*
 * Connects the report template designer window's toolbar, ribbon, keyboard and menu input to a
 * ReportTemplateDesignerPageViewModel, and reflects that view model's current element back into
 * the font, size and alignment controls. Many toolbar handlers are split into a thin event method
 * and an Impl method. When the control is under the mouse, the thin method stores the Impl
 * delegate, sender and argument, so pressing F4 replays the last user action. Edits that reach
 * every text cell of a GridViewModel clone the grid before and after, with undo recording switched
 * off in between, so the whole change becomes one undo operation. View-model events are detached
 * in OnViewModelChanging and reattached in OnViewModelChanged, so only the current view model
 * drives the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using ReportTemplateDesigner.Controls;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.ViewModel;
using Syncfusion.Windows.Tools.Controls;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportGenerator;
using Alsaren.miviVel.ReportTemplate.ViewModel;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using Button = System.Windows.Controls.Button;
using Application = System.Windows.Application;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using ButtonBase = System.Windows.Controls.Primitives.ButtonBase;

namespace ReportTemplateDesigner
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : BaseWindow
  {
    #region private property

    /// <summary>
    /// Shared undo manager. The grid-wide edits below switch its CanAddUndoRedo flag off while they
    /// change cells, then push one combined operation onto it.
    /// </summary>
    private readonly UndoRedoManager         _undoredoManager;
    /// <summary>
    /// Argument for the F4 replay, kept with _lastEvent and _lastSender. Handlers overwrite all
    /// three together, so they always describe the same action.
    /// </summary>
    private          object                  _lastArgs;
    /// <summary>
    /// Impl method that F4 invokes with _lastSender and _lastArgs. It stays null until some handler
    /// records an action, and the null-conditional call in the key handler then does nothing.
    /// </summary>
    private          Action<object, object>  _lastEvent;
    private          object                  _lastSender;
    private          IElement                _lastCopied;
    private          IElement                _currentCopied;

    #endregion

    public MainWindow()
    {
      InitializeComponent();

      // Outside the cart-system build, the Header element is registered as the window's caption
      // element.
      if (!App.IsCartSystemVersion)
        CaptionElements = new FrameworkElement[] { Header };

      ViewModel = new ReportTemplateDesignerPageViewModel();
      _undoredoManager = UndoRedoManager.Instance;

      // Runs after InitializeComponent because it fills FontFamilyComboBox, which exists only once
      // the XAML has been loaded.
      InitializeFontFamily();
    }

    public override void ShowPage()
    {
      // The window is positioned and sized before the base class shows it, so it appears on the
      // chosen screen.
      MaximizeToSecondaryMonitor(this);
      base.ShowPage();
    }

    protected override void OnViewModelChanging()
    {
      base.OnViewModelChanging();
      // Detaches from the outgoing view model, so an element change on a replaced view model no
      // longer updates this window's controls.
      if (ViewModel is ReportTemplateDesignerPageViewModel vm)
      {
        vm.CurrentElementChanged -= OnCurrentElementChanged;
        vm.ScrollToStartPosition -= ScrollToStartPosition;
        vm.SetTemplate -= SetTemplate;
      }
    }

    protected override void OnViewModelChanged()
    {
      base.OnViewModelChanged();
      // The mirror of OnViewModelChanging. Subscribing only after the base change means the
      // handlers always see the new view model in ViewModel.
      if (ViewModel is ReportTemplateDesignerPageViewModel vm)
      {
        vm.CurrentElementChanged += OnCurrentElementChanged;
        vm.ScrollToStartPosition += ScrollToStartPosition;
        vm.SetTemplate           += SetTemplate;
      }
    }

    private void InitializeFontFamily()
    {
      // Lists every installed font family with a non-empty name, sorted by name, as plain strings.
      // The text view models store FontName as a string, which is why strings are used.
      var collection = new InstalledFontCollection();
      foreach (var family in collection.Families
                                       .Where(f => !string.IsNullOrEmpty(f.Name))
                                       .OrderBy(f => f.Name))
      {
        FontFamilyComboBox.Items.Add(family.Name);
      }
      // Preselects a fixed default family name from the list.
      FontFamilyComboBox.SelectedItem = "宋体";
    }

    #region Font Family

    private void OnFontFamilyComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only a selection the user makes with the mouse is recorded for F4. Selections set by code,
      // such as the sync in OnCurrentElementChanged, still reach the Impl but do not replace the
      // recorded action.
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = OnFontFamilyComboBoxSelectionChangedImpl;
        _lastSender = sender;
        _lastArgs = FontFamilyComboBox.SelectedItem;
      }
      OnFontFamilyComboBoxSelectionChangedImpl(sender, FontFamilyComboBox.SelectedItem);
    }

    /// <summary>
    /// Applies the chosen family either to the selected text element or, for a grid, to each of its
    /// text cells. The value comes as an object so that F4 can replay it with the stored
    /// SelectedItem.
    /// </summary>
    private void OnFontFamilyComboBoxSelectionChangedImpl(object sender, object e)
    {
      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel && viewModel.CurrentElement != null)
      {
        if (viewModel.CurrentElement is ITextViewModel textVM && e != null)
        {
          textVM.FontName = e.ToString();
          FontFamilyComboBox.SelectedItem = e;
        }
        if (viewModel.CurrentElement is GridViewModel gridVm && e != null)
        {
          var element = gridVm.Grid;
          // Clones the grid before any cell changes, so the undo operation holds its state from
          // before the edit.
          var undo = CreateUpdateElementUndoRedo(element);
          // Per-cell undo entries are suppressed while the loop runs. Without this, each cell's
          // FontName change would add its own undo step, and the combined operation below would
          // duplicate them.
          _undoredoManager.CanAddUndoRedo = false;
          //动态表中的文字
          foreach (var cell in gridVm.Elements.Where(a => a is ITextViewModel).ToList())
            ((ITextViewModel) cell).FontName = e.ToString();

          FontFamilyComboBox.SelectedItem = e;

          _undoredoManager.CanAddUndoRedo = true;
          // Snapshot after the edit. Undo restores OriginalValue and redo restores this value on
          // the same RefrenceElement.
          undo.NewValue = CreateUndoReDoValue(element.Clone());
          _undoredoManager.AddUndoStack(undo);
        }
      }
    }

    private void OnCurrentElementChanged(object sender, EventArgs e)
    {
      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel)
      {
        // Cleared first, so an element that has no text keeps no leftover family from the previous
        // selection.
        FontFamilyComboBox.SelectedItem = null;
        if (viewModel.CurrentElement == null || viewModel.CurrentElement is TableViewModel)
        {
          // The size handler is detached while the size selection is cleared, so the clearing does
          // not run that handler.
          FontSizeComboBox.SelectionChanged -= OnRepeatableComboBoxSelectionChanged;
          FontSizeComboBox.SelectedItem = null;
          FontSizeComboBox.SelectionChanged += OnRepeatableComboBoxSelectionChanged;
        }

        if (viewModel.CurrentElement is ITextViewModel res)
        {
          FontFamilyComboBox.SelectedItem = ReportFontHelper.GetFont(res.FontName);

          // FontSizeConverter turns the element's stored size into the combo's representation.
          // OnRepeatableComboBoxSelectionChanged converts back with ConvertToPtSize.
          var pxFontSize = FontSizeConverter.ConvertStringSize(res.FontSize);
          FontSizeComboBox.SelectedItem = pxFontSize;
        }

        ClearHorizontalAlignmentButtonsSelectedState();
        ClearVerticalAlignmentButtonsSelectedState();

        // A table cell only takes vertical alignment, so the horizontal panel and btnAtlas are
        // disabled. Every other element gets the opposite setup.
        if (viewModel.CurrentElement is CellViewModel cell)
        {
          VerticalAlignPanel.IsEnabled = true;
          HorizontalAlignPanel.IsEnabled = false;
          btnAtlas.IsEnabled = false;
          SetSelectedStateForVerticalAlignmentButton(cell.VerticalAlignment);
        }
        else
        {
          VerticalAlignPanel.IsEnabled = false;
          HorizontalAlignPanel.IsEnabled = true;
          btnAtlas.IsEnabled = true;

          if (viewModel.CurrentElement != null)
          {
            if (viewModel.CurrentElement is IBlockViewModel elementViewModel)
            {
              SetSelectedStateForHorizontalAlignmentButton(elementViewModel.HorizontalAlignment);
            }
            else
            {
              // A non-block element, such as text inside a paragraph, shows the horizontal
              // alignment of its nearest IBlockViewModel ancestor. If there is no such ancestor,
              // all horizontal buttons stay cleared.
              var elementModel = viewModel.CurrentElement.GetParent<IBlockViewModel>();
              if (elementModel != null)
              {
                SetSelectedStateForHorizontalAlignmentButton(elementModel.HorizontalAlignment);
              }
            }
          }
        }
      }
    }

    #endregion

    #region Insert

    private void OnStaticImageClick(object sender, RoutedEventArgs e)
    {
      var openFileDialog = new OpenFileDialog
      {
        Filter = TranslateHelper.Translate("Image") + "|*.png;*.jpg;*.jpeg;*.bmp"
      };

      // Recording does not depend on the mouse here, because the dialog was confirmed. F4 then
      // inserts the same file again without reopening the dialog.
      if (openFileDialog.ShowDialog() == true)
      {
        _lastEvent = OnStaticImageClickImpl;
        _lastSender = sender;
        _lastArgs = openFileDialog.FileName;

        OnStaticImageClickImpl(sender, openFileDialog.FileName);
      }
    }

    private void OnStaticImageClickImpl(object sender, object e)
    {
      var bytes = File.ReadAllBytes((string) e);

      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel)
      {
        var source = BitmapSourceHelper.BytesToBitmapSource(bytes);
        // Pixel dimensions are scaled by 3/4 with integer division. For example, an 800×601 bitmap
        // is passed as 600×450.
        viewModel.AddStaticImage(bytes, source.PixelWidth * 3 / 4, source.PixelHeight * 3 / 4);
      }
    }

    #region Table

    private void OnTableClick(object sender, RoutedEventArgs e)
    {
      // The picker reports zero-based cell indexes, and 1 is added to get counts. For example,
      // picking row 2, column 3 gives a 3-row, 4-column table. With no cell picked, the value is
      // null.
      var res = TablePickerUi.SelectedCell == null ? null : new Tuple<int, int>(TablePickerUi.SelectedCell.Row + 1, TablePickerUi.SelectedCell.Column + 1);
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = OnTableClickImpl;
        _lastSender = sender;
        _lastArgs = res;
      }
      OnTableClickImpl(sender, res);
    }

    private void OnTableClickImpl(object sender, object e)
    {
      // With nothing picked, no table is added and the drop-down stays open.
      if (e == null)
      {
        return;
      }

      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel)
      {
        var (rows, columns) = (Tuple<int, int>) e;
        viewModel.AddTable(rows, columns);
      }
      TableSplitButton.IsDropDownOpen = false;
    }

    #endregion

    #endregion

    #region Alignment

    private void OnQuitEdit(object sender, MouseButtonEventArgs e)
    {
      // Only a click that lands directly on the element named MainBorder counts, not a click on
      // its children. It clears the selection and leaves header and footer edit mode.
      if (e.OriginalSource is Border border && border.Name == "MainBorder")
      {
        if (ViewModel is ReportTemplateDesignerPageViewModel viewModel)
        {
          viewModel.CurrentElement = null;
          viewModel.FooterIsInEdit = false;
          viewModel.HeaderIsInEdit = false;
        }
      }
    }

    private void SetHorizontalAlignment(HorizontalLayout horizontalAlignment)
    {
      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel
        && viewModel.CurrentElement != null)
      {
        // Cells are left unchanged because their horizontal panel is disabled. Alignment for them
        // goes through SetVerticalAlignment instead.
        if (viewModel.CurrentElement is CellViewModel)
          return;

        if (viewModel.CurrentElement is TableViewModel tableViewModel)
        {
          // A table's margins are reset before its alignment changes.
          tableViewModel.Resetmargin();
        }

        IElementViewModel elementViewModel;
        if (viewModel.CurrentElement is IBlockViewModel blockViewModel)
        {
          elementViewModel = blockViewModel;
        }
        else
        {
          // For a non-block element, the alignment is set on its nearest IBlockViewModel ancestor,
          // which is also where OnCurrentElementChanged reads it from.
          elementViewModel = viewModel.CurrentElement.GetParent<IBlockViewModel>();
        }
        elementViewModel.HorizontalAlignment = horizontalAlignment;
      }
    }

    private void HorizontalLeftButton_OnClick(object sender, RoutedEventArgs e)
    {
      // The same record-then-apply pattern is used by every alignment button. Replay by F4 calls
      // the Impl again with the same sender.
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = HorizontalLeftButton_OnClickImpl;
        _lastSender = sender;
        _lastArgs = e;
      }
      HorizontalLeftButton_OnClickImpl(sender, e);
    }

    private void HorizontalLeftButton_OnClickImpl(object sender, object e)
    {
      ClearHorizontalAlignmentButtonsSelectedState();
      if (HorizontalLeftButton.IsSelected)
      {
        SetHorizontalAlignment(HorizontalLayout.Stretch);
        SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout.Stretch);
      }
      else
      {
        SetHorizontalAlignment(HorizontalLayout.Left);
        SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout.Left);
      }
    }

    /// <summary>
    /// Keeps the four horizontal buttons mutually exclusive. Every Impl calls this before marking
    /// exactly one button.
    /// </summary>
    private void ClearHorizontalAlignmentButtonsSelectedState()
    {
      HorizontalLeftButton.IsSelected = false;
      HorizontalCenterButton.IsSelected = false;
      HorizontalRightButton.IsSelected = false;
      HorizontalStretchButton.IsSelected = false;
    }

    private void SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout horizontalLayout)
    {
      // Only the button for the given layout is marked. A layout with no matching case leaves all
      // four cleared.
      switch (horizontalLayout)
      {
        case HorizontalLayout.Left:
          HorizontalLeftButton.IsSelected = true;
          break;
        case HorizontalLayout.Center:
          HorizontalCenterButton.IsSelected = true;
          break;
        case HorizontalLayout.Right:
          HorizontalRightButton.IsSelected = true;
          break;
        case HorizontalLayout.Stretch:
          HorizontalStretchButton.IsSelected = true;
          break;
      }
    }

    private void HorizontalCenterButton_OnClick(object sender, RoutedEventArgs e)
    {
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = HorizontalCenterButton_OnClickImpl;
        _lastSender = sender;
        _lastArgs = e;
      }
      HorizontalCenterButton_OnClickImpl(sender, e);
    }

    private void HorizontalCenterButton_OnClickImpl(object sender, object e)
    {
      ClearHorizontalAlignmentButtonsSelectedState();
      if (HorizontalCenterButton.IsSelected)
      {
        SetHorizontalAlignment(HorizontalLayout.Stretch);
        SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout.Stretch);
      }
      else
      {
        SetHorizontalAlignment(HorizontalLayout.Center);
        SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout.Center);
      }
    }

    private void HorizontalRightButton_OnClick(object sender, RoutedEventArgs e)
    {
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = HorizontalRightButton_OnClickImpl;
        _lastSender = sender;
        _lastArgs = e;
      }
      HorizontalRightButton_OnClickImpl(sender, e);
    }

    private void HorizontalRightButton_OnClickImpl(object sender, object e)
    {
      ClearHorizontalAlignmentButtonsSelectedState();
      if (HorizontalRightButton.IsSelected)
      {
        SetHorizontalAlignment(HorizontalLayout.Stretch);
        SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout.Stretch);
      }
      else
      {
        SetHorizontalAlignment(HorizontalLayout.Right);
        SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout.Right);
      }
    }

    private void HorizontalStretchButton_OnClick(object sender, RoutedEventArgs e)
    {
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = HorizontalStretchButton_OnClickImpl;
        _lastSender = sender;
        _lastArgs = e;
      }
      HorizontalStretchButton_OnClickImpl(sender, e);
    }

    private void HorizontalStretchButton_OnClickImpl(object sender, object e)
    {
      ClearHorizontalAlignmentButtonsSelectedState();
      if (HorizontalStretchButton.IsSelected)
      {
        SetHorizontalAlignment(HorizontalLayout.Left);
        SetSelectedStateForHorizontalAlignmentButton(HorizontalLayout.Left);
      }
      else
      {
        // Stretch is the default, but a GridViewModel block, whether selected directly or found as
        // an ancestor, gets Left instead.
        var horizontalLayout = HorizontalLayout.Stretch;
        if (ViewModel is ReportTemplateDesignerPageViewModel viewModel && viewModel.CurrentElement != null)
        {
          var blockVm = viewModel.CurrentElement as IBlockViewModel ?? viewModel.CurrentElement.GetParent<IBlockViewModel>();
          if (blockVm is GridViewModel)
          {
            horizontalLayout = HorizontalLayout.Left;
          }
        }
        SetHorizontalAlignment(horizontalLayout);
        SetSelectedStateForHorizontalAlignmentButton(horizontalLayout);
      }
    }

    #endregion

    #region Key

    private void MainWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
        return;

      // Back and Delete go through DoDelete, which checks the event source, so keys typed inside
      // editors outside the page area are ignored. F4 replays the recorded action.
      switch (e.Key)
      {
        case Key.Back:
        case Key.Delete:
          DoDelete(viewModel, e);
          break;

        case Key.F4:
          _lastEvent?.Invoke(_lastSender, _lastArgs);
          break;
      }

      // Letters are read with Keyboard.IsKeyDown rather than e.Key, so every held letter fires.
      // Only copy and cut mark the event handled, and the others still reach the focused control.
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
        if (Keyboard.IsKeyDown(Key.C))
        {
          DoCopy();
          e.Handled = true;
        }

        if (Keyboard.IsKeyDown(Key.V))
        {
          DoPaste(e);
        }

        if (Keyboard.IsKeyDown(Key.X))
        {
          DoCut();
          e.Handled = true;
        }

        if (Keyboard.IsKeyDown(Key.Z))
        {
          DoUndo();
        }

        if (Keyboard.IsKeyDown(Key.Y))
        {
          DoRedo();
        }

        if (Keyboard.IsKeyDown(Key.S))
        {
          DoSave();
        }
      }
    }

    private void Paste(ReportTemplateDesignerPageViewModel viewModel)
    {
      if (_lastCopied is IBlockElement)
        viewModel.AddBlock(x => (IBlockElement) PasteImpl(x));
      else if (_lastCopied != null)
        viewModel.AddElement(PasteImpl);
    }

    private IElement PasteImpl(IReportElement x)
    {
      var element = _lastCopied.Clone();
      element.Id = Guid.NewGuid().ToString();
      element.Parent = x;
      return element;
    }
    #endregion

    private bool IsDefaultHitContent(string text)
    {
      // Returns true when the text exactly matches one of four translated placeholder strings,
      // meaning the user has not entered real content. DoDelete uses this to treat
      // placeholder-only paragraphs as empty.
      var headerHintText = TranslateHelper.Translate("PageHeaderHint");
      var footerHintText = TranslateHelper.Translate("PageFooterHint");
      var staticHintTest = TranslateHelper.Translate("EnterImageCommentText");

      // string.Equals is ordinal and case-sensitive, so placeholder text that has been edited in
      // any way counts as real content.
      if (TranslateHelper.Translate("DefaultStaticTextValue").Equals(text)
        || headerHintText.Equals(text)
        || footerHintText.Equals(text)
        || staticHintTest.Equals(text))
      {
        return true;
      }
      return false;
    }

    #region Base

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);

      if (ViewModel != null)
      {
        if (ViewModel is ReportTemplateDesignerPageViewModel viewModel)
        {
          // With no blocks there is nothing to save, so the whole application shuts down without
          // the save prompt.
          if (viewModel.Blocks.Count == 0)//防止弹出保存对话框
          {
            Application.Current.Shutdown();
          }
          else if (viewModel.SaveClosingReportTemplate())
          {
            // SaveClosingReportTemplate returning false cancels the close, and the window stays
            // open.
            Application.Current.Shutdown();
          }
          else
          {
            e.Cancel = true;
          }
        }
      }
    }

    /// <summary>
    /// Header and footer edit mode are mutually exclusive. Clicking the header list turns the
    /// footer mode off, and the next two handlers follow the same rule.
    /// </summary>
    private void OnHeaderListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
      {
        viewModel.HeaderIsInEdit = true;
        viewModel.FooterIsInEdit = false;
      }
    }

    private void OnFooterListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
      {
        viewModel.HeaderIsInEdit = false;
        viewModel.FooterIsInEdit = true;
      }
    }

    private void OnBlocksPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
      {
        viewModel.HeaderIsInEdit = false;
        viewModel.FooterIsInEdit = false;
      }
    }

    #endregion

    public void MaximizeToSecondaryMonitor(Window window)
    {
      // Only the first non-primary screen is used. On a single-monitor system, the method returns
      // without changing the window.
      if (!App.NeedShowOnSecondaryScreen)
        return;
      var screen = Screen.AllScreens.FirstOrDefault(s => !s.Primary);
      if (screen != null)
      {
        window.WindowState = WindowState.Normal;
        var main = Application.Current.MainWindow;
        var primary = Screen.AllScreens.FirstOrDefault(s => s.Primary);
        // Without a main window or a primary screen to compare against, the window is simply
        // maximized where it is.
        if (main == null || primary == null)
        {
          window.WindowState = WindowState.Maximized;
          return;
        }
        var area = screen.WorkingArea;
        // When the main window's left edge is beyond the primary work area's right edge, the main
        // window is on another monitor. This window then goes to the primary screen instead.
        if (main.Left > primary.WorkingArea.Right) 
          area = primary.WorkingArea;
        if (!window.IsLoaded)
        {
          // Before load, Manual startup location makes WPF honour the Left and Top set below.
          window.WindowStartupLocation = WindowStartupLocation.Manual;
        }
        window.Left = area.Left;
        window.Top = area.Top;
        window.Width = area.Width;
        window.Height = area.Height;
        // Only a loaded window is maximized. An unloaded one stays Normal with its bounds set to
        // the work area.
        if (window.IsLoaded)
        {
          window.WindowState = WindowState.Maximized;
        }
      }
    }

    private void MainBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    private double ConvertPtToPx(double pt)
    {
      return pt * 4 / 3;
    }

    private void ScrollToStartPosition(object sender, EventArgs e)
    {
      // Scrolls in proportion to the element's index. For example, with ScrollableHeight 1000,
      // MaxIndex 4 and Index 1, the offset is 1000 / 4 × 1 = 250.
      if (e is ElementArg arg)
      {
        var height = PageScrollViewer.ScrollableHeight;
        var maxindex = arg.MaxIndex;
        var index = arg.Index;

        if (maxindex > 0)
        {
          if (maxindex == index)
          {
            PageScrollViewer.ScrollToBottom();
          }
          else
          {
            PageScrollViewer.ScrollToVerticalOffset(height / maxindex * arg.Index);
          }
        }
        else
        {
        // A MaxIndex of zero or less would make the ratio undefined, so the viewer scrolls to the
        // bottom instead.
        PageScrollViewer.ScrollToBottom();
        }
      }
    }

    private void SetTemplate(object sender, EventArgs e)
    {
      if (sender is RTReportTemplateViewModel vm)
      {
      // The text is set through Dispatcher.InvokeAsync, so it is applied after the work already
      // queued on the UI thread.
      cmbTemplate.Dispatcher.InvokeAsync(() =>
      {
        cmbTemplate.Text = vm.Name;
      });
      }
    }

    #region Vertical Alignment

    private void VerticalTopButton_Click(object sender, RoutedEventArgs e)
    {
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = VerticalTopButton_ClickImpl;
        _lastSender = sender;
        _lastArgs = e;
      }
      VerticalTopButton_ClickImpl(sender, e);
    }

    private void VerticalTopButton_ClickImpl(object sender, object e)
    {
      // Vertical buttons use the same record-then-apply pattern as the horizontal ones. Each Impl
      // clears all three buttons, applies the layout and marks one button.
      ClearVerticalAlignmentButtonsSelectedState();
      SetVerticalAlignment(VerticalLayout.Top);
      SetSelectedStateForVerticalAlignmentButton(VerticalLayout.Top);
    }

    private void VerticalCenterButton_Click(object sender, RoutedEventArgs e)
    {
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = VerticalCenterButton_ClickImpl;
        _lastSender = sender;
        _lastArgs = e;
      }
      VerticalCenterButton_ClickImpl(sender, e);
    }

    private void VerticalCenterButton_ClickImpl(object sender, object e)
    {
      ClearVerticalAlignmentButtonsSelectedState();
      SetVerticalAlignment(VerticalLayout.Center);
      SetSelectedStateForVerticalAlignmentButton(VerticalLayout.Center);
    }

    private void VerticalBottomButton_Click(object sender, RoutedEventArgs e)
    {
      if (((UIElement) sender).IsMouseOver)
      {
        _lastEvent = VerticalBottomButton_ClickImpl;
        _lastSender = sender;
        _lastArgs = e;
      }
      VerticalBottomButton_ClickImpl(sender, e);
    }

    private void VerticalBottomButton_ClickImpl(object sender, object e)
    {
      ClearVerticalAlignmentButtonsSelectedState();
      SetVerticalAlignment(VerticalLayout.Buttom);
      SetSelectedStateForVerticalAlignmentButton(VerticalLayout.Buttom);
    }

    private void ClearVerticalAlignmentButtonsSelectedState()
    {
      VerticalTopButton.IsSelected = false;
      VerticalCenterButton.IsSelected = false;
      VerticalBottomButton.IsSelected = false;
    }

    /// <summary>
    /// Only a CellViewModel takes vertical alignment. Any other selection leaves the model
    /// unchanged, although the clicked button is still marked.
    /// </summary>
    private void SetVerticalAlignment(VerticalLayout verticalAlignment)
    {
      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel
        && viewModel.CurrentElement != null)
      {
        if (viewModel.CurrentElement is CellViewModel cellViewModel)
        {
          // An empty cell that shows default text first gets a real paragraph for it, so there is
          // content for the alignment to position.
          if (!cellViewModel.Blocks.Any()
            && !string.IsNullOrEmpty(cellViewModel.DefaultTextValue))
          {
            cellViewModel.CreateParagraphForDefaultText();
          }
          cellViewModel.VerticalAlignment = verticalAlignment;
        }
      }
    }

    private void SetSelectedStateForVerticalAlignmentButton(VerticalLayout verticalLayout)
    {
      switch (verticalLayout)
      {
        case VerticalLayout.Top:
          VerticalTopButton.IsSelected = true;
          break;
        case VerticalLayout.Center:
          VerticalCenterButton.IsSelected = true;
          break;
        case VerticalLayout.Buttom:
          VerticalBottomButton.IsSelected = true;
          break;
      }
    }

    #endregion

    #region Repetable

    /// <summary>
    /// Replay sets the ribbon button's IsSelected to the recorded new value. This raises the
    /// matching IsSelectedChanged handler, which applies the change again.
    /// </summary>
    private static void OnRepeatableRibbonButtonIsSelectedChangedImpl(object sender, object e)
    {
      ((RibbonButton)sender).IsSelected = (bool)((DependencyPropertyChangedEventArgs)e).NewValue;
    }

    private void OnRepeatablePaletteColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Recording requires the mouse to be over the palette's popup, where the colour is picked,
      // rather than over the palette itself.
      if (((ColorPickerPalette) d).Popup.IsMouseOver)
      {
        _lastEvent = OnRepeatablePaletteColorChangedImpl;
        _lastSender = d;
        _lastArgs = e;
      }

      var color = ((ColorPickerPalette) d).Color;

      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel && viewModel.CurrentElement != null)
      {
        // Only a GridViewModel selection is handled here. The colour is copied into each text cell
        // as an RTColor with the same A, R, G and B channels.
        if (viewModel.CurrentElement is GridViewModel gridVm)
        {
          var element = gridVm.Grid;
          var undo = CreateUpdateElementUndoRedo(element);
          _undoredoManager.CanAddUndoRedo = false;
          //动态表中的文字
          foreach (var cell in gridVm.Elements.Where(a => a is ITextViewModel).ToList())
            ((ITextViewModel)cell).FontColor = new RTColor(color.A, color.R, color.G, color.B);

          _undoredoManager.CanAddUndoRedo = true;
          undo.NewValue = CreateUndoReDoValue(element.Clone());
          _undoredoManager.AddUndoStack(undo);
        }
      }
    }

    /// <summary>
    /// Replay sets the palette's Color, which raises OnRepeatablePaletteColorChanged again and so
    /// reapplies the colour.
    /// </summary>
    private static void OnRepeatablePaletteColorChangedImpl(object sender, object e)
    {
      ((ColorPickerPalette)sender).Color = (Color)((DependencyPropertyChangedEventArgs)e).NewValue;
    }

    private void OnRepeatableComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var temp = (Selector) sender;
      if (temp.IsMouseOver)
      {
        _lastEvent = OnRepeatableComboBoxSelectionChangedImpl;
        _lastSender = temp;
        _lastArgs = temp.SelectedItem;
      }

      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel && viewModel.CurrentElement != null)
      {
        // The selected size string is converted back to the stored size separately for each text
        // cell. A null SelectedItem, such as after OnCurrentElementChanged clears it, changes no
        // cell but still pushes an undo operation.
        if (viewModel.CurrentElement is GridViewModel gridVm && e != null)
        {
          var element = gridVm.Grid;
          var undo = CreateUpdateElementUndoRedo(element);
          _undoredoManager.CanAddUndoRedo = false;
          //动态表中的文字
          foreach (var cell in gridVm.Elements.Where(a => a is ITextViewModel).ToList())
          {
            var el = (ITextViewModel) cell;

            if (temp != null && temp.SelectedItem != null) 
              el.FontSize = FontSizeConverter.ConvertToPtSize(temp.SelectedItem.ToString());
          }

          _undoredoManager.CanAddUndoRedo = true;
          undo.NewValue = CreateUndoReDoValue(element.Clone());
          _undoredoManager.AddUndoStack(undo);
        }
      }
    }

    /// <summary>
    /// Replay restores the recorded SelectedItem. This raises SelectionChanged again and so repeats
    /// the size change.
    /// </summary>
    private static void OnRepeatableComboBoxSelectionChangedImpl(object sender, object e)
    {
      ((Selector)sender).SelectedItem = e;
    }

    /// <summary>
    /// Only records the click for F4 and does not act on it. Replay executes the button's Command
    /// with the recorded CommandParameter.
    /// </summary>
    private void OnRepeatableButtonClick(object sender, RoutedEventArgs e)
    {
      var temp = (ButtonBase) sender;
      if (temp.IsMouseOver)
      {
        _lastEvent = OnRibbonButtonClickImpl;
        _lastSender = sender;
        _lastArgs = temp.CommandParameter;
      }
    }

    private static void OnRibbonButtonClickImpl(object sender, object e)
    {
      ((ButtonBase)sender).Command.Execute(e);
    }

    #endregion

    #region CP

    private void DoCopy()
    {
      if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
        return;

      // Copy does nothing without a selected element.
      if (viewModel.CurrentElement == null)
        return;

      viewModel.Copy();
    }

    private void DoPaste(KeyEventArgs keyEventArgs)
    {
      if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
        return;

      // The key arguments are passed on to the view model's Paste.
      viewModel.Paste(keyEventArgs);
    }

    private void DoCut()
    {
      if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
        return;

      viewModel.Cut();
    }

    #endregion

    #region U&R

    private void DoUndo()
    {
      if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
        return;

      viewModel.Undo();
    }

    private void DoRedo()
    {
      if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
        return;

      viewModel.Redo();
    }

      #endregion

      #region Save&Save as

      private void DoSave()
      {
        if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
          return;


        viewModel.SaveReportTemplate();
      }

      #endregion

      private void BaseWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Every left click in the window refreshes whether paste is available.
      if (!(ViewModel is ReportTemplateDesignerPageViewModel viewModel))
        return;

      viewModel.UpdatePasteEnable();
    }

    #region Menu

    #region 操作

    private void OnImportReportTemplate(object sender, RoutedEventArgs e)
    {
      try
      {
        var openFileDialog = new OpenFileDialog
        {
          Filter = TranslateHelper.Translate("Json") + "|*.json|"
                   + TranslateHelper.Translate("XML") + "|*.xml"
        };

        if (openFileDialog.ShowDialog() == true)
        {
          // A null result, such as for a file that cannot be parsed, shows a hint and leaves the
          // current template unchanged. Any exception in this path is only logged.
          var document = ReportTemplateDocument.Load(openFileDialog.FileName);
          if (document == null)
          {
            AppManager.Instance.GetManager<IUiManager>().ShowHintMessage("ImportReportTemplateFailed");
            return;
          }

          // An imported document is marked custom, and the selected template is cleared before the
          // document is applied.
          document.IsCustom = true;
          var viewModel = DataContext as ReportTemplateDesignerPageViewModel;
          if (viewModel != null)
          {
            viewModel.SelectedTemplate = null;
            viewModel.SetReportTemplateDocument((ReportTemplateDocument) document, true);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.WriteLineError(string.Format("Import report template error {0}", ex));
      }
    }

    private void OnExport(object sender, RoutedEventArgs e)
    {
      try
      {
        if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
        {
          // Export stops before the save dialog when required element settings are incomplete, and
          // lists them in the htmlString message.
          if (!viewModel.CheckElementRequiredSettingFinished(out var htmlString))
          {
            viewModel.ShowRequiredSettingNotFinished(htmlString);
            return;
          }

          var reportTemplateDocument = viewModel.GetReportTemplateDocument();
          var name = string.IsNullOrEmpty(reportTemplateDocument.Name)
            ? TranslateHelper.Translate("UnnamedReportTemplate")
            : reportTemplateDocument.Name;

          var saveFileDialog = new SaveFileDialog
          {
            Filter = TranslateHelper.Translate("Json") + "|*.json|"
                     + TranslateHelper.Translate("XML") + "|*.xml",
            FileName = name
          };

          if (saveFileDialog.ShowDialog() == true)
          {
            // The document name is taken from the chosen file name without its extension. For
            // example, saving as "Exam.json" names the template "Exam".
            reportTemplateDocument.Name = Path.GetFileNameWithoutExtension(saveFileDialog.SafeFileName);
            var extension = Path.GetExtension(saveFileDialog.SafeFileName);
            // The serializer is chosen by the exact extension. Any other extension falls to
            // default and writes nothing.
            switch (extension)
            {
              case ".json":
                var serializer = new ReportTemplateJsonSerializer();
                reportTemplateDocument.Save(saveFileDialog.FileName, serializer);
                break;
              case ".xml":
                new ReportTemplateDataContractSerializer().Serialize(saveFileDialog.FileName, reportTemplateDocument);
                break;
              default:
                break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger.WriteLineError(string.Format("Export report template failed {0}", ex));
      }
    }

    #endregion

    #region 编辑

    private void OnDelete(object sender, RoutedEventArgs e)
    {
      if (!(DataContext is ReportTemplateDesignerPageViewModel viewModel))
        return;

      // Menu deletes skip the check for an ancestor PageScrollViewer, because the event source is
      // the menu rather than the page.
      DoDelete(viewModel, e, false);
    }

    private void DoDelete(ReportTemplateDesignerPageViewModel reportTemplateDesignerPageViewModel, RoutedEventArgs e, bool isNeedJudge = true)
    {
      if (reportTemplateDesignerPageViewModel.CurrentElement == null)
        return;

      // Static text elements are never deleted through this path.
      if (reportTemplateDesignerPageViewModel.CurrentElement is StaticTextViewModel)
        return;

      var isHeader = reportTemplateDesignerPageViewModel.GetIsHeader();

      // A key that comes from the window itself or from the page scroll viewer, rather than from a
      // focused editor, deletes the element directly, except for paragraphs that still hold
      // content.
      if (e.OriginalSource is MainWindow
        || (e.OriginalSource is ScrollViewer scrollViewer
          && scrollViewer.Name == "PageScrollViewer"))
      {
        if (reportTemplateDesignerPageViewModel.CurrentElement is ParagraphViewModel paragraphVM)
        {

          // A paragraph with no elements is deleted at once.
          if (paragraphVM.Elements.Count == 0)
          {
            reportTemplateDesignerPageViewModel.CurrentElement.Delete(isHeader);
            return;
          }

          // Line elements are ignored. Any remaining element that is not a placeholder hint
          // marks the paragraph as editable.
          var hasEditAble = false;
          // A paragraph holding only lines and placeholder static texts counts as empty and is
          // deleted. One static text with real text, or any other element type, keeps it.
          foreach (var element in paragraphVM.Elements)
          {
            if (element is LineViewModel)
              continue;

            if (element is StaticTextViewModel text)
            {
              hasEditAble |= !IsDefaultHitContent(text.Text);
            }
            else
              hasEditAble = true;
          }

          if (!hasEditAble)
          {
            reportTemplateDesignerPageViewModel.CurrentElement.Delete(isHeader);
            return;
          }

        }
        else
          reportTemplateDesignerPageViewModel.CurrentElement.Delete(isHeader);
        // Returns in every case, so a paragraph with content is never deleted through the rest of
        // the method.
        return;
      }

      // For keyboard deletes, a source outside PageScrollViewer, such as a text box elsewhere in
      // the window, is ignored.
      if (isNeedJudge && UIHelper.FindVisualParent<ScrollViewer>(e.OriginalSource as DependencyObject, "PageScrollViewer") == null)
      {
        return;
      }

      if (reportTemplateDesignerPageViewModel.CurrentElement != null) 
        reportTemplateDesignerPageViewModel.CurrentElement.Delete(isHeader);
    }

    #endregion

    #region 视图

    /// <summary>
    /// The four view-menu handlers differ only in the PageSettingMode passed to OnPaseSizeSetting.
    /// </summary>
    private void OnSetPageSize(object sender, RoutedEventArgs e)
    {
      if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
        viewModel.OnPaseSizeSetting(PageSettingMode.PageSize);
    }

    private void OnSetMargin(object sender, RoutedEventArgs e)
    {
      if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
        viewModel.OnPaseSizeSetting(PageSettingMode.PageMargin);
    }

    private void OnSetHeaderHeight(object sender, RoutedEventArgs e)
    {
      if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
        viewModel.OnPaseSizeSetting(PageSettingMode.HeaderHeight);
    }

    private void OnSetFooterHeight(object sender, RoutedEventArgs e)
    {
      if (DataContext is ReportTemplateDesignerPageViewModel viewModel)
        viewModel.OnPaseSizeSetting(PageSettingMode.FooterHeight);
    }

    #endregion

    #endregion

    #region Undo Redo

    /// <summary>
    /// Captures a clone of the element as OriginalValue and keeps the live element as
    /// RefrenceElement. The caller fills NewValue after its changes and then pushes the operation.
    /// </summary>
    protected UndoRedoOperation CreateUpdateElementUndoRedo(IElement element)
    {
      return new UndoRedoOperation
      {
        OriginalValue = CreateUndoReDoValue(element.Clone()),
        RefrenceElement = element
      };
    }

    /// <summary>
    /// Wraps one element with its current Index. Pairing the snapshot with the index lets undo put
    /// the element back in the same position.
    /// </summary>
    protected List<UndoRedoElement> CreateUndoReDoValue(IElement element)
    {
      return new List<UndoRedoElement>
      {
        new UndoRedoElement(element, element.Index),

      };
    }

    #endregion

    #region Ribbon

    /// <summary>
    /// Only records the IsSelected change for F4. The callers apply the formatting themselves.
    /// </summary>
    private void OnRepeatableRibbonButtonIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (((UIElement)d).IsMouseOver)
      {
        _lastEvent = OnRepeatableRibbonButtonIsSelectedChangedImpl;
        _lastSender = d;
        _lastArgs = e;
      }
    }

    #region Font Tool

    private void Bold_IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Bold is only recorded here. The grid-wide bold change happens in BoldButton_Click.
      OnRepeatableRibbonButtonIsSelectedChanged(d, e);
    }

    private void Italic_IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      OnRepeatableRibbonButtonIsSelectedChanged(d, e);
      // The value is read after the change, so every grid text cell takes the button's new state.
      var val = ((RibbonButton) d).IsSelected;
      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel && viewModel.CurrentElement != null)
      {
        if (viewModel.CurrentElement is GridViewModel gridVm)
        {
          var element = gridVm.Grid;
          var undo = CreateUpdateElementUndoRedo(element);
          _undoredoManager.CanAddUndoRedo = false;
          //动态表中的文字
          foreach (var cell in gridVm.Elements.Where(a => a is ITextViewModel).ToList())
            ((ITextViewModel)cell).IsItalic = val;
          _undoredoManager.CanAddUndoRedo = true;
          undo.NewValue = CreateUndoReDoValue(element.Clone());
          _undoredoManager.AddUndoStack(undo);
        }
      }
    }

    private void UnderLine_IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      OnRepeatableRibbonButtonIsSelectedChanged(d, e);
      // The same grid-wide pattern as italic, applied to IsUnderline.
      var val = ((RibbonButton)d).IsSelected;
      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel && viewModel.CurrentElement != null)
      {
        if (viewModel.CurrentElement is GridViewModel gridVm)//动态表
        {
          var element = gridVm.Grid;
          var undo = CreateUpdateElementUndoRedo(element);
          _undoredoManager.CanAddUndoRedo = false;
          //动态表中的文字
          foreach (var cell in gridVm.Elements.Where(a => a is ITextViewModel).ToList())
            ((ITextViewModel)cell).IsUnderline = val;
          _undoredoManager.CanAddUndoRedo = true;
          undo.NewValue = CreateUndoReDoValue(element.Clone());
          _undoredoManager.AddUndoStack(undo);
        }
      }
    }

    private void BoldButton_Click(object sender, RoutedEventArgs e)
    {
      // The button's IsSelected is read when the click arrives and is applied to every text cell
      // of a selected grid as one undo step.
      var val = BoldButton.IsSelected;
      if (ViewModel is ReportTemplateDesignerPageViewModel viewModel && viewModel.CurrentElement != null)
      {
        if (viewModel.CurrentElement is GridViewModel gridVm && e != null)
        {
          var element = gridVm.Grid;
          var undo = CreateUpdateElementUndoRedo(element);
          _undoredoManager.CanAddUndoRedo = false;
          //动态表中的文字
          foreach (var cell in gridVm.Elements.Where(a => a is ITextViewModel).ToList())
            ((ITextViewModel)cell).IsBold = val;
          _undoredoManager.CanAddUndoRedo = true;
          undo.NewValue = CreateUndoReDoValue(element.Clone());
          _undoredoManager.AddUndoStack(undo);
        }
      }
    }

    #endregion

    #endregion
  }
}
