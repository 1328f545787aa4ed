/*
 * Supplies a list item style selector through XAML markup. WonderfulCaseImage items get the
 * WonderfulCaseImageItemStyle resource, and all other items get the style keyed by the ListBoxItem
 * type. Both are found from the item container. One selector is created on the first ProvideValue
 * call and kept in a static field.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    internal class WonderfulCaseImageItemStyleSelectorExtension: MarkupExtension
    {
        #region Creator

        private static WonderfulCaseImageItemStyleSelector _wonderfulCaseImageItemStyleSelector;

        #endregion

        /// <inheritdoc />
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _wonderfulCaseImageItemStyleSelector ?? (_wonderfulCaseImageItemStyleSelector = new WonderfulCaseImageItemStyleSelector());
        }

        private class WonderfulCaseImageItemStyleSelector : StyleSelector
        {
            /// <inheritdoc />
            public override Style SelectStyle(object item, DependencyObject container)
            {
                if (container is FrameworkElement 
                    frameworkElement)
                {
                    if (item is WonderfulCaseImage)
                    {
                        return frameworkElement.FindResource("WonderfulCaseImageItemStyle") as Style;
                    }

                    // Keying by typeof(ListBoxItem) finds the implicit ListBoxItem style in scope,
                    // so items that are not cases keep the ordinary list look.
                    return frameworkElement.FindResource(typeof(ListBoxItem)) as Style;
                }

                throw new InvalidConstraintException(string.Format("Not find style for message {0}", item?.GetType()));
            }
        }
    }
}
