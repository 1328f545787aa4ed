/*
 * Supplies a style selector for multi-select combo box items through XAML markup. Items that are a
 * ViewModel get the resource keyed MultiSelectComboBoxItemStyle, and any other item gets
 * DefaultMultiComboBoxItemStyle. Both are looked up from the item container. One selector is
 * created on the first ProvideValue call and reused after that.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.IUS.Common.Client.ViewModels;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    internal class MultiSelectComboBoxItemStyleSelectorExtension: MarkupExtension
    {
        #region Creator

        private static MultiSelectComboBoxItemStyleSelector _multiSelectComboBoxItemStyleSelector;

        #endregion

        /// <inheritdoc />
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _multiSelectComboBoxItemStyleSelector ?? (_multiSelectComboBoxItemStyleSelector = new MultiSelectComboBoxItemStyleSelector());
        }

        private class MultiSelectComboBoxItemStyleSelector : StyleSelector
        {
            /// <inheritdoc />
            public override Style SelectStyle(object item, DependencyObject container)
            {
                if (container is FrameworkElement 
                    frameworkElement)
                {
                    if (item is ViewModel)
                    {
                        // FindResource searches upward from the container and throws if the key is
                        // missing; the as cast gives null if the found resource is not a Style.
                        return frameworkElement.FindResource("MultiSelectComboBoxItemStyle") as Style;
                    }

                    return frameworkElement.FindResource("DefaultMultiComboBoxItemStyle") as Style;
                }
                else
                {
                    throw new InvalidConstraintException(string.Format("Not find style for message  {0}", item?.GetType()));
                }
            }
        }
    }
}
