/*
 * Picks the DataTemplate for each option-setting view model by its runtime type and looks
 * templates up by resource key from the container element. The selector is exposed as a markup
 * extension that hands every use the same static instance. Several option kinds share one
 * template: string, int and long options all use TextInputOptionTemplate, and both range kinds use
 * RangeOptionTemplate.
 */
using DicomDisplayPlugin.ViewModels;
using DicomDisplayPlugin.ViewModels.SystemSetting;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DicomDisplayPlugin.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class OptionSettingTemplateSelectorExtension : MarkupExtension
    {
        private static OptionSettingTemplateSelector _featureDataTemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new OptionSettingTemplateSelector());
        }
        private class OptionSettingTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // FindResource searches upward from the container through its resource scopes and
                // throws if a key is not found; a container that is not a FrameworkElement goes
                // straight to the exception below.
                if (container is FrameworkElement element)
                {
                    // Checks run top to bottom and the first match wins, so an item that passes
                    // several tests gets the earliest template.
                    if (item is SettingOptionGroupViewModel)
                    {
                        return element.FindResource("OptionGroupTemplate") as DataTemplate;
                    }
                    else if (item is StringOptionViewModel || item is IntOptionViewModel || item is LongOptionViewModel)
                    {
                        return element.FindResource("TextInputOptionTemplate") as DataTemplate;
                    }
                    else if (item is BoolOptionViewModel)
                    {
                        return element.FindResource("BoolOptionTemplate") as DataTemplate;
                    }
                    else if (item is ImageEnumStringOptionViewModel)
                    {
                        return element.FindResource("ImageEnumStringOptionTemplate") as DataTemplate;
                    }
                    else if (item is EnumStringOptionViewModel)
                    {
                        return element.FindResource("EnumStringOptionTemplate") as DataTemplate;
                    }
                    else if (item is RangeIntOptionViewModel || item is RangeLongOptionViewModel)
                    {
                        return element.FindResource("RangeOptionTemplate") as DataTemplate;
                    }
                }

                // Every unmatched item ends here, including a null item; item?.GetType() keeps the
                // message itself from throwing on null.
                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
