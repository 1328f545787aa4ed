/*
 * Clicking one border of a table applies the border settings from the enclosing group box to it,
 * or clears it. The table element before and after the change is recorded as one undo operation on
 * the shared UndoRedoManager. TableElementSettingView only loads its XAML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ReportTemplateDesigner.ViewModel;
using ReportTemplateDesigner.Helpers;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// TableBorderSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class TableBorderSettingControl : UserControl
    {
        private readonly UndoRedoManager _undoredoManager;

        /// <summary>
        /// Thicknesses differing by less than this count as equal.
        /// </summary>
        private const double Tolerance = 0.0001;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TableBorderSettingControl()
        {
            InitializeComponent();
            _undoredoManager = UndoRedoManager.Instance;
        }

        #region 事件

        /// <summary>
        /// 设置生效的边框线
        /// </summary>
        private void OnBorderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BorderSettingControl borderSettingControl = sender as BorderSettingControl;
            if (borderSettingControl != null)
            {
                BorderViewModel borderViewModel = borderSettingControl.DataContext as BorderViewModel;
                if (borderViewModel != null)
                {
                    GroupBox borderGroupBox = UIHelper.FindVisualParent<GroupBox>(this);
                    if (borderGroupBox != null)
                    {
                        BorderElementSettingViewModel borderElementSettingViewModel = borderGroupBox.DataContext as BorderElementSettingViewModel;
                        if (borderElementSettingViewModel != null)
                        {
                            TableViewModel tableViewModel = borderElementSettingViewModel.ElementViewModel as TableViewModel;
                            // The snapshot is taken before the border is changed, so the
                            // operation's OriginalValue holds the prior state.
                            var tempUndoRedo = CreateUpdateElementUndoRedo(tableViewModel.Element);

                            // Since && binds tighter than ||, the border is cleared when brush,
                            // style and thickness all match, or whenever the chosen style is None.
                            // Example: thicknesses of 1.0 and 1.00005 match.
                            if (borderElementSettingViewModel.BorderBrush.Equals(borderViewModel.BorderBrush) &&
                                borderElementSettingViewModel.BorderStyle == borderViewModel.BorderStyle &&
                                Math.Abs(borderElementSettingViewModel.Thickness - borderViewModel.Thickness) < Tolerance || 
                                borderElementSettingViewModel.BorderStyle == RTBorderStyle.None)
                            {
                                // 如果两者的颜色，样式，厚度都相同，则取消该边框线
                                borderViewModel.BorderStyle = RTBorderStyle.None;
                            }
                            else
                            {
                                // Otherwise the clicked border takes all three chosen values.
                                borderViewModel.BorderStyle = borderElementSettingViewModel.BorderStyle;
                                borderViewModel.Thickness = borderElementSettingViewModel.Thickness;
                                borderViewModel.BorderBrush = borderElementSettingViewModel.BorderBrush;
                            }

                            // 调用撤回管理类，记录下来
                            tempUndoRedo.NewValue = CreateUndoReDoValue(((IElement)tableViewModel.Element).Clone());
                            // Each click pushes exactly one operation, whether the border was set
                            // or cleared.
                            _undoredoManager.AddUndoStack(tempUndoRedo);
                        }
                    }
                }
            }
        }

        #endregion 事件

        #region Undo/Redo

        /// <summary>
        /// Wraps the element with its Index in a list of one entry, in the form the undo operation
        /// stores.
        /// </summary>
        protected List<UndoRedoElement> CreateUndoReDoValue(IElement element)
        {
            return new List<UndoRedoElement>() { new UndoRedoElement((IReportElement)element, element.Index) };
        }

        /// <summary>
        /// OriginalValue is a clone, while RefrenceElement keeps the live element that undo and
        /// redo act on.
        /// </summary>
        protected UndoRedoOperation CreateUpdateElementUndoRedo(IElement element)
        {
            return new UndoRedoOperation()
            {
                OriginalValue = CreateUndoReDoValue(element.Clone()),
                RefrenceElement = (IReportElement)element,
            };
        }

        #endregion Undo/Redo
    }

    /// <summary>
    /// TableElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class TableElementSettingView : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TableElementSettingView()
        {
            InitializeComponent();
        }
    }
}
