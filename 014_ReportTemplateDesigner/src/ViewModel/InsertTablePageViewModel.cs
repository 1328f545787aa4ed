/*
 * Backs a modal dialog that asks for a table's row and column counts, starting at 2 by 2. On
 * submit it checks the counts and asks the designer page view-model to add a table of that size.
 */
using System.Windows;
using ReportTemplateDesigner.Interfaces;
using ReportTemplateDesigner.Managers;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    ///  插入表格页面 的业务处理
    /// </summary>
    public class InsertTablePageViewModel : ModalPageViewModel, IInsertTablePageViewModel
    {
        private readonly IUiManager _uiManager;
        /// <summary>
        /// Upper bound on columns, checked at submit and also formatted into the translated hint
        /// text.
        /// </summary>
        private const int _maxcolumn = 20;
        private readonly ReportTemplateDesignerPageViewModel _reportTemplateDesignerPageViewModel;
        private int _row;
        private int _column;

        /// <summary>
        ///  行
        /// </summary>
        public int Row
        {
            get
            {
                return _row;
            }
            set
            {
                if (_row != value)
                {
                    _row = value;
                    this.OnPropertyChanged(() => this.Row);
                }
            }
        }

        /// <summary>
        ///  列
        /// </summary>
        public int Column
        {
            get
            {
                return _column;
            }

            set
            {
                if (_column != value)
                {
                    _column = value;
                    this.OnPropertyChanged(() => this.Column);
                }
            }
        }
        /// <summary>
        /// Defaults are written to the fields directly, so construction raises no change
        /// notification.
        /// </summary>
        public InsertTablePageViewModel(ReportTemplateDesignerPageViewModel reportTemplateDesignerPageViewModel)
        {
            this._uiManager = AppManager.Instance.GetManager<IUiManager>();
            this._reportTemplateDesignerPageViewModel = reportTemplateDesignerPageViewModel;
            this.SubmitCommand.Description = "OK";
            this._row = 2;
            this._column = 2;
        }
        /// <summary>
        /// A column count above 20 shows a hint and returns before the base submit handling, so the
        /// submit does not complete; a zero or negative row or column adds no table but still runs
        /// the base handling.
        /// </summary>
        protected override void OnExecuteSubmitCommand(object o)
        {
            if ( Column > 0 && Row > 0)
            {
                if (Column > _maxcolumn)
                {
                    this._uiManager.ShowHintMessage(string.Format(TranslateHelper.Translate("MaxTableColumn"), _maxcolumn));
                    return;
                }
                _reportTemplateDesignerPageViewModel.AddTable(Row,Column);
            }
            base.OnExecuteSubmitCommand(o);
        }
    }
}
