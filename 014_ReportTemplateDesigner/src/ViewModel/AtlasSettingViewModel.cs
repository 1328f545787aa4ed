/*
 * Exposes the row and column counts of a wrapped AtlasViewModel for editing, reading and writing
 * straight through to it.
 */
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class AtlasSettingViewModel : ElementSettingViewModel
    {
        public int Column
        {
            get
            {
                return _atlasViewModel.Column;
            }

            set
            {
                // Values outside 1 to 5 are ignored without error or change notification; Row
                // applies the same range.
                if(value < 1 || value > 5)
                {
                    return;
                }
                if (_atlasViewModel.Column != value)
                {
                    _atlasViewModel.Column = value;
                    OnPropertyChanged(() => Column);
                }
            }
        }

        public int Row
        {
            get
            {
                return _atlasViewModel.Row;
            }

            set
            {
                if (value < 1 || value > 5)
                {
                    return;
                }
                if (_atlasViewModel.Row != value)
                {
                    _atlasViewModel.Row = value;
                    OnPropertyChanged(() => Row);
                }
            }
        }

        public AtlasSettingViewModel(AtlasViewModel atlasViewModel) : base(atlasViewModel)
        {
            // The same instance is given to the base and kept here for typed Row and Column
            // access.
            _atlasViewModel = atlasViewModel;
        }

        private readonly AtlasViewModel _atlasViewModel;
    }
}
