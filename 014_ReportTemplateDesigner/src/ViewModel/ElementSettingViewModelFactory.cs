/*
 * Chooses the settings view model to show for an element view model by testing its runtime type in
 * a fixed order and returning the first match. Cells, tables, images, image lists, atlases and
 * lines each get their own settings type; selectors get one settings type whose constructor flags
 * depend on the concrete selector; input, page-number and space elements get the plain base
 * settings. Any other element yields null, so callers must handle a missing settings view model.
 */
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.Interfaces;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class ElementSettingViewModelFactory
    {
        public IElementSettingViewModel CreateElementSettingViewModel(IElementViewModel elementViewModel)
        {
            // Checks run top to bottom, so a view model that matches several types gets the
            // settings of the first match.
            if (elementViewModel is CellViewModel cellViewModel)
            {
                return new CellElementSettingViewModel(cellViewModel);
            }
            else if (elementViewModel is TableViewModel tableViewModel)
            {
                return new TableElementSettingViewModel(tableViewModel);
            }
            else if (elementViewModel is IImageViewModel imageViewModel)
            {
                return new ImageElementSettingViewModel(imageViewModel);
            }
            else if (elementViewModel is InputImageListViewModel inputImageListViewModel)
            {
                return new InputImageListSettingViewModel(inputImageListViewModel);
            }
            else if (elementViewModel is AtlasViewModel atlasViewModel)
            {
                return new AtlasSettingViewModel(atlasViewModel);
            }
            else if (elementViewModel is LineViewModel lineViewModel)
            {
                return new LineElementSettingViewModel(lineViewModel);
            }
            else if (elementViewModel is ISelectorViewModel selectorViewModel)
            {
                // The flags passed are true for single-selected, false for multi-selected, and
                // false plus an extra true for the vertical multi-selected view model.
                if (elementViewModel is SingleSelectedViewModel)
                {
                    return new SelectorElementSettingViewModel(selectorViewModel, true);
                }
                else if (elementViewModel is MultiSelectedViewModel)
                {
                    return new SelectorElementSettingViewModel(selectorViewModel, false);
                }
                else if (elementViewModel is MultiSelectedVerticalViewModel)
                {
                    return new SelectorElementSettingViewModel(selectorViewModel, false, true);
                }

                // Any other selector view model gets the same flag value as single selection.
                return new SelectorElementSettingViewModel(selectorViewModel, true);
            }
            else if (elementViewModel is IInputElementViewModel
                || elementViewModel is PageNumberElementViewModel
                || elementViewModel is SpaceViewModel)
            {
                return new ElementSettingViewModel(elementViewModel);
            }

            // Unlisted element view models yield null instead of a default settings view model.
            return null;
        }
    }
}
