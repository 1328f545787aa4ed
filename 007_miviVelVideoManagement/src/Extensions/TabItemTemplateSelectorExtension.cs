/*
 * Hands XAML a data template selector for tab items through a markup extension. The selector is
 * created on the first ProvideValue call and kept in a static field, so every use shares it.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace miviVel.Video.Management.Extensions
{
    /// <summary>
    /// Tells XAML tooling that ProvideValue yields a DataTemplateSelector.
    /// </summary>
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class TabItemTemplateSelectorExtension : MarkupExtension
    {
        private class TabItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                throw new InvalidConstraintException(string.Format("Not find template for {0}", item?.GetType()));
            }
        }

        /// <summary>
        /// The feature data template selector instance.
        /// </summary>
        private static TabItemTemplateSelector _featureDataTemplateSelector;

        /// <inheritdoc />
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new TabItemTemplateSelector());
        }
    }
}
