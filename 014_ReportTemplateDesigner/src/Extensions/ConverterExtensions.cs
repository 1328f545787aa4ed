/*
 * Exposes WPF value converters and data-template selectors as markup extensions, so XAML can use
 * them inline without declaring resources. Most extensions create one converter or selector on
 * their first ProvideValue call and keep it in a static field, so later uses share it. The
 * converters turn report-model values into WPF display types: padding, border dash patterns, image
 * bytes, dates, visibility flags, fonts, colours, alignment and line sizes. The selectors choose a
 * DataTemplate from the container's resources based on the runtime type of the item.
 * LocalizationExtension either returns a translated string or builds a one-way binding whose
 * values pass through TranslateHelper. Most ConvertBack methods throw, so those converters only
 * work with one-way bindings.
 */
using ReportTemplateDesigner.Enums;
using ReportTemplateDesigner.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.Extensions
{
    #region 控件内部间距属性值转换器

    /// <summary>
    /// 控件内部间距属性值转换器，特殊处理，空间内部间距使用spaceTop_left_right_bottom传值，其属性值在此转换器内进行转换
    /// </summary>
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class SpecialMarginConverterExtensions : MarkupExtension
    {
        /// <summary>
        /// Every XAML use of this extension gets the same SpecialMarginConverter, created on the
        /// first ProvideValue call. The converter keeps no per-use state.
        /// </summary>
        private static SpecialMarginConverter _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new SpecialMarginConverter());
        }

        /// <summary>
        /// Reads values[0] as the element's RTThickness. values[1] and values[2] are int keys.
        /// values[3] and values[4] are doubles that replace the top and bottom padding. Because of
        /// short-circuiting, values[3] is read only when values[1] is a positive int, and values[4]
        /// only when values[2] is a positive int. A binding must therefore supply at least three
        /// values, and five when the keys are positive.
        /// </summary>
        private class SpecialMarginConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values[0] is RTThickness thickness)
                {
                    double top = thickness.Top;
                    double bottom = thickness.Bottom;
                    //判断是否是空间元素，并使用空间内间距属性同步显示上下间距
                    //空间使用属性spaceTop_left_right_bottom传值，UI对应单属性，这里做特殊转换处理
                    if (values[1] is int key && key > 0 && values[3] is double spaceTop)
                    {
                        // A zero, negative or non-int key, or a non-double space value, keeps
                        // thickness.Top unchanged.
                        top = spaceTop;
                    }
                    if (values[2] is int spaceKey && spaceKey > 0 && values[4] is double spaceBottom)
                    {
                        bottom = spaceBottom;
                    }
                    // All four sides are scaled by 4/3 after any override. For example, thickness
                    // (6,3,6,3) with key 1, spaceTop 9 and spaceKey 0 gives Thickness(8,12,8,4).
                    return new Thickness(thickness.Left * 4.0 / 3.0, top * 4.0 / 3.0, thickness.Right * 4.0 / 3.0, bottom * 4.0 / 3.0);
                }
                // Any values[0] that is not an RTThickness, including null or an unset binding
                // value, produces zero padding.
                return new Thickness(0);
            }

            /// <summary>
            /// This converter only works one way. A two-way binding would reach this throw.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }

    #endregion 控件内部间距属性值转换器

    #region 边框样式转换器

    /// <summary>
    /// Lnie Border Converter.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BorderStyleConverterExtension : MarkupExtension
    {
        /// <summary>
        /// This cache is an instance field, unlike the static caches of the other extensions. Each
        /// XAML use of this extension therefore creates its own BorderStyleConverter on its first
        /// ProvideValue call.
        /// </summary>
        private BorderStyleConverter _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new BorderStyleConverter());
        }

        class BorderStyleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only four RTBorderStyle values produce a dash pattern. The returned
                // DoubleCollection is read as a dash/gap sequence that repeats along the stroke.
                if (value is RTBorderStyle intValue)
                {
                    if (intValue == RTBorderStyle.Dotted)
                    {
                        // Each array alternates dash and gap lengths. WPF scales these by the
                        // stroke thickness, so the pattern grows with the line width. A dash of
                        // 0 is a dot, drawn by the round dash caps of the lines that bind this.
                        return new DoubleCollection(new[] { 0.0, 2.0 });
                    }
                    else if (intValue == RTBorderStyle.Dashed)
                    {
                        // The dash and gap are equal, 2 units each. At stroke thickness 1.5, each
                        // drawn dash and gap is 3 units long.
                        return new DoubleCollection(new[] { 2.0, 2.0 });
                    }
                    else if (intValue == RTBorderStyle.DashDot)
                    {
                        // The sequence is a 2-unit dash, a 2-unit gap, a zero-length dot, then
                        // another 2-unit gap, repeating.
                        return new DoubleCollection(new[] { 2.0, 2, 0.0, 2 });
                    }
                    else if (intValue == RTBorderStyle.DashDotDot)
                    {
                        // One 2-unit dash is followed by two zero-length dots, with a 2-unit gap
                        // after each of the three marks.
                        return new DoubleCollection(new[] { 2.0, 2, 0.0, 2.0, 0, 2 });
                    }
                }
                // Returns null for any other RTBorderStyle and for any input that is not the enum.
                // A null dash array makes WPF draw a solid stroke.
                return null;
            }
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }

    #endregion 边框样式转换器

    #region 位图转换器

    /// <summary>
    /// Lets XAML bind raw image bytes from the model to an image source property.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BytesToImageSourceConvertExtension : MarkupExtension
    {
        /// <summary>
        /// A single static instance is shared by every use of this extension.
        /// </summary>
        private static BytesToImageSourceConvert _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new BytesToImageSourceConvert());
        }

        private class BytesToImageSourceConvert : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is byte[] bytes)
                {
                    // BitmapSourceHelper decodes the byte array into a bitmap source.
                    return BitmapSourceHelper.BytesToBitmapSource(bytes);
                }
                // Any other value passes through unchanged, so an existing image source stays as
                // it is and null stays null.
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }

    #endregion 位图转换器

    #region 数据模型转换

    /// <summary>
    /// 时间格式转换，为解决日期表达式转换为UI进行转换后呈现值
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class DateTimeFormatConverterExtension : MarkupExtension
    {
        /// <summary>
        /// A static cache, so all XAML uses share one DateTimeFormatConverter.
        /// </summary>
        private static DateTimeFormatConverter _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new DateTimeFormatConverter());
        }

        /// <summary>
        /// A multi-value converter. values[0] is the date value and values[1] is the .NET date
        /// format string to render it with.
        /// </summary>
        private class DateTimeFormatConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // If values[1] is not a string, values[0] is ignored. The current time is then
                // rendered with the "f" full date/time pattern of the current thread culture.
                if (values[1] is string formatValue)
                {
                    //判断当前系统版本语言
                    bool isCN = string.Equals(TranslateHelper.CurrentLanguage, "Chinese");
                    // If values[0] is not a DateTime (for example null), the current time is
                    // rendered with the chosen pattern. The canvas then still shows what the
                    // format looks like.
                    if (values[0] is DateTime dateValue)
                    {
                        // When the current language is "Chinese", the format uses the current
                        // thread culture. Otherwise it uses the en-US culture, so specifiers such
                        // as "dddd" or "MMMM" give English day and month names.
                        return isCN ? dateValue.ToString(formatValue):
                     dateValue.ToString(formatValue, new CultureInfo("en-US"));

                    }
                    else
                    {
                        return isCN ? DateTime.Now.ToString(formatValue)
                            : DateTime.Now.ToString(formatValue, new CultureInfo("en-US"));
                    }

                }
                return DateTime.Now.ToString("f");
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
    #endregion 数据模型转换

    #region 元素选择模板选择器

    /// <summary>
    /// 元素选择模板选择器(设计器画布画布使用)
    /// </summary>
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ElementDataTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// One static selector serves every canvas that uses this extension.
        /// </summary>
        private static ElementDataTemplateSelector _selector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _selector ?? (_selector = new ElementDataTemplateSelector());
        }

        class ElementDataTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Chooses the canvas template from the item's runtime type. FindResource searches
            /// upward from the container through the application resources, and it throws if a key
            /// is not found anywhere.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // If the container is not a FrameworkElement, or the item matches none of the
                // listed types, the empty DataTemplate at the end is returned. The item then
                // renders nothing.
                if (container is FrameworkElement element)
                {
                    // The type checks run top to bottom and the first one that matches wins. If a
                    // listed view-model type derives from one tested earlier, it gets the earlier
                    // type's template.
                    if (item is ParagraphViewModel)
                    {
                        return element.FindResource(@"ParagraphDataTemplate") as DataTemplate;
                    }
                    if (item is GridViewModel)
                    {
                        return element.FindResource(@"TableDataTemplate") as DataTemplate;
                    }
                    if (item is SpaceViewModel)
                    {
                        return element.FindResource(@"SpaceDataTemplate") as DataTemplate;
                    }
                    if (item is StaticTextViewModel)
                    {
                        return element.FindResource(@"StaticTextDataTemplate") as DataTemplate;
                    }
                    if (item is InputTextViewModel)
                    {
                        return element.FindResource(@"InputTextDataTemplate") as DataTemplate;
                    }
                    if (item is SingleSelectedViewModel)
                    {
                        return element.FindResource(@"SingleSelectedDataTemplate") as DataTemplate;
                    }
                    if (item is SingleSelectedVerticalViewModel)
                    {
                        return element.FindResource(@"SingleSelectedVerticalDataTemplate") as DataTemplate;
                    }
                    if (item is MultiSelectedViewModel)
                    {
                        return element.FindResource(@"MultiSelectedDataTemplate") as DataTemplate;
                    }
                    if (item is MultiSelectedVerticalViewModel)
                    {
                        return element.FindResource(@"MultiSelectedVerticalDataTemplate") as DataTemplate;
                    }
                    if (item is StaticImageViewModel)
                    {
                        return element.FindResource(@"StaticImageDataTemplate") as DataTemplate;
                    }
                    if (item is InputImageViewModel)
                    {
                        return element.FindResource(@"InputImageDataTemplate") as DataTemplate;
                    }
                    if (item is InputImageListViewModel)
                    {
                        // Note that this key does not follow the pattern of the view-model name,
                        // so it must match "ImageListDataTemplate" in the resources.
                        return element.FindResource(@"ImageListDataTemplate") as DataTemplate;
                    }
                    if (item is LineViewModel)
                    {
                        return element.FindResource(@"LineDataTemplate") as DataTemplate;
                    }
                    if (item is DateTimeViewModel)
                    {
                        return element.FindResource(@"DateTimeDataTemplate") as DataTemplate;
                    }
                    if (item is PageNumberElementViewModel)
                    {
                        return element.FindResource(@"PageNumberDataTemplate") as DataTemplate;
                    }
                    if (item is AtlasViewModel)
                    {
                        return element.FindResource(@"AtlasDataTemplate") as DataTemplate;
                    }
                }

                // A fresh empty template, used for any unmatched item or container.
                return new DataTemplate();
            }
        }
    }
    #endregion

    #region 属性设置模板选择器

    /// <summary>
    /// 属性设置模板选择器
    /// </summary>
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ElementSettingContentTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// One static selector is shared by every settings panel that uses this extension.
        /// </summary>
        private static ElementSettingContentTemplateSelector _selector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _selector ?? (_selector = new ElementSettingContentTemplateSelector());
        }

        class ElementSettingContentTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Selects in two stages. First, dedicated setting view-model types get their own
            /// templates. Second, a generic ElementSettingViewModel is dispatched on the type of
            /// the element it edits.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {


                if (container is FrameworkElement element)
                {
                    // These specific setting types are tested before the generic
                    // ElementSettingViewModel. If any of them derives from it, moving this block
                    // below the generic check would send them to the element-based templates
                    // instead.
                    if (item is ViewModel.TagSettingViewModel)
                    {
                        return element.FindResource(@"GeneralTagSettingDataTemplate") as DataTemplate;
                    }
                    if (item is ViewModel.MeasureTagSettingViewModel)
                    {
                        return element.FindResource(@"MeasureTagSettingDataTemplate") as DataTemplate;
                    }
                    if (item is ViewModel.SelectorElementSettingViewModel)
                    {
                        return element.FindResource(@"SelectorElementSettingDataTemplate") as DataTemplate;
                    }
                    if (item is ViewModel.TableElementSettingViewModel)
                    {
                        return element.FindResource(@"TableElementSettingDataTemplate") as DataTemplate;
                    }
                    // Only the element types listed below have a settings template. Others, such
                    // as ParagraphViewModel, StaticTextViewModel, GridViewModel or the selection
                    // view models, fall through to the empty template.
                    if (item is ViewModel.ElementSettingViewModel setting)
                    {
                        if (setting.ElementViewModel is DateTimeViewModel)
                        {
                            return element.FindResource(@"DateTimeElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is InputTextViewModel)
                        {
                            return element.FindResource(@"TextElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is StaticImageViewModel)
                        {
                            return element.FindResource(@"StaticImageElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is InputImageViewModel)
                        {
                            return element.FindResource(@"ImageElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is InputImageListViewModel)
                        {
                            return element.FindResource(@"ImageListElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is AtlasViewModel)
                        {
                            return element.FindResource(@"AtlasElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is LineViewModel)
                        {
                            return element.FindResource(@"LineElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is CellViewModel)
                        {
                            return element.FindResource(@"CellElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is SpaceViewModel)
                        {
                            return element.FindResource(@"SpaceElementSettingDataTemplate") as DataTemplate;
                        }
                        if (setting.ElementViewModel is PageNumberElementViewModel)
                        {
                            return element.FindResource(@"PageNumberElementSettingDataTemplate") as DataTemplate;
                        }
                    }


                }

                // No settings UI is shown for unmatched items.
                return new DataTemplate();
            }
        }
    }
    #endregion

    #region 线条样式选择

    /// <summary>
    /// 线条样式选择.
    /// </summary>
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class LineStyleItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// One static selector is shared by all lists that use this extension.
        /// </summary>
        private static LineStyleItemTemplateSelector _selector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _selector ?? (_selector = new LineStyleItemTemplateSelector());
        }

        class LineStyleItemTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Decides how each RTBorderStyle entry in a list of line styles is drawn. Items that
            /// are not RTBorderStyle values get an empty template.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is RTBorderStyle style)
                    {
                        // The None entry has its own template, separate from the patterned
                        // entries.
                        if (style == RTBorderStyle.None)
                        {
                            return element.FindResource(@"NoBorderStyleItemTemplate") as DataTemplate;
                        }
                        if (style == RTBorderStyle.MiddleThickness)
                        {
                            // MiddleThickness gets an empty template, so its entry shows no visual
                            // content.
                            return new DataTemplate();
                        }
                        else
                        {
                            // Every remaining style value shares one item template.
                            return element.FindResource(@"BorderStyleItemTemplate") as DataTemplate;
                        }

                    }
                }

                return new DataTemplate();
            }
        }
    }

    #endregion

    #region 布尔值到Visibility类型转换扩展
    /// <summary>
    /// 布尔值到Visibility类型转换扩展
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToVisibilityConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Because the field is thread-static, the lazy `??` in Converter runs once per thread.
        /// Each thread that uses this class gets its own instance.
        /// </summary>
        [ThreadStatic]
        private static BoolToVisibilityConverterExtension _converter;

        /// <summary>
        /// Public so that code can reuse the same converter outside XAML.
        /// </summary>
        public static BoolToVisibilityConverterExtension Converter => _converter ?? (_converter = new BoolToVisibilityConverterExtension());

        /// <summary>
        /// XAML receives the cached per-thread instance, not the extension object written in the
        /// markup.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => Converter;

        /// <summary>
        /// Parses the value, applies the optional Revert flag, then maps true to Visible and false
        /// to the chosen invisible state. For example, false with Revert|InvisibleHidden gives
        /// Visible, true with InvisibleHidden gives Visible, and false with no parameter gives
        /// Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var boolValue = ToBool(value);
            TryParseParameter(parameter, out var invisible, out bool isRevert);
            if (isRevert)
            {
                boolValue = !boolValue;
            }
            return boolValue ? Visibility.Visible : invisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects a Visibility value. Visible returns true, while both Hidden and Collapsed
            // return false.
            return (Visibility)value == Visibility.Visible;
        }

        /// <summary>
        /// The multi-value form is a logical AND of all the values. For example, {true, "True",
        /// Visibility.Visible} gives Visible, and any one false value makes the result invisible.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var isTrue = false;
            // A null or empty values array counts as false, so it shows the invisible state unless
            // Revert turns it into Visible.
            if (values != null && values.Length > 0)
            {
                var isFalse = false;
                foreach (var value in values)
                {
                    if (!ToBool(value))
                    {
                        isFalse = true;
                        // Stops at the first false value, because one false is enough to decide
                        // the result.
                        break;
                    }
                }

                isTrue = !isFalse;
            }

            TryParseParameter(parameter, out var invisible, out bool isRevert);
            if (isRevert)
            {
                isTrue = !isTrue;
            }

            return isTrue ? Visibility.Visible : invisible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Visibility values count as true only when they are Visible. Other values go through
        /// ToString and bool.TryParse, which accepts "True" or "false" in any letter case, with
        /// surrounding whitespace. Numbers such as 1 and any other text give false, and so does
        /// null.
        /// </summary>
        private bool ToBool(object value)
        {
            var result = false;
            if (value != null)
            {
                if (value is Visibility)
                {
                    result = (Visibility)value == Visibility.Visible;
                }
                else
                {
                    var valueText = value.ToString();
                    // Empty text and text that does not parse both give false.
                    if (string.IsNullOrEmpty(valueText) || !bool.TryParse(valueText, out result))
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Defaults are no inversion and Collapsed. The parameter must be an actual
        /// BoolToVisibilityEnums value, for example one supplied through x:Static. A plain string
        /// parameter does not match, so the defaults apply.
        /// </summary>
        private void TryParseParameter(object parameter, out Visibility invisible, out bool isRevert)
        {
            isRevert = false;
            invisible = Visibility.Collapsed;
            if (parameter is BoolToVisibilityEnums)
            {
                var nextParameter = (BoolToVisibilityEnums)parameter;

                // The values are bit flags, so Revert and InvisibleHidden can be combined and both
                // take effect.
                if ((nextParameter & BoolToVisibilityEnums.Revert) != 0)
                {
                    isRevert = true;
                }

                if ((nextParameter & BoolToVisibilityEnums.InvisibleHidden) != 0)
                {
                    invisible = Visibility.Hidden;
                }
            }
        }
    }
    #endregion

    #region 字体转换器

    /// <summary>
    /// 字体转换器.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class FontFamilyConverterExtension : MarkupExtension
    {
        /// <summary>
        /// One static converter is shared across all uses.
        /// </summary>
        private static FontFamilyConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new FontFamilyConverter());
        }

        class FontFamilyConverter : IValueConverter
        {
            /// <summary>
            /// Passes the stored font name through ReportFontHelper.GetFont and builds a FontFamily
            /// from the name it returns.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is string fontStr && !string.IsNullOrEmpty(fontStr))
                {
                    fontStr = ReportFontHelper.GetFont(fontStr);
                    // If the helper returns an empty name, the code falls through to the default
                    // family.
                    if (!string.IsNullOrEmpty(fontStr))
                    {
                        return new FontFamily(fontStr);
                    }
                }

                // The same fixed default family is used for null, empty or non-string input.
                return new FontFamily(@"Microsoft YaHei");
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }

    #endregion

    #region 颜色转换

    /// <summary>
    /// 颜色转换器
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ColorConverterExtension : MarkupExtension
    {
        /// <summary>
        /// Converts between the model's RTColor and WPF colours. It can return either a Color or a
        /// brush, depending on the target type.
        /// </summary>
        private class ColorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Null and any unrecognised input type become Transparent.
                var resultColor = Colors.Transparent;
                if (value is RTColor color)
                {
                    // The alpha, red, green and blue channels are copied one to one.
                    resultColor = Color.FromArgb(color.A, color.R, color.G, color.B);
                }

                else if (value is Color color1)
                {
                    resultColor = color1;
                }

                // If the target expects a Color, the Color is returned. Any other target type,
                // such as Brush or object, gets a new SolidColorBrush on every call.
                if (targetType == typeof(Color))
                {
                    return resultColor;
                }

                return new SolidColorBrush(resultColor);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only a Color converts back into an RTColor. A brush or any other value yields
                // RTColor.Black, so a two-way source must supply a Color.
                if (value is Color color)
                {
                    return new RTColor(color.A, color.R, color.G, color.B);
                }

                return RTColor.Black;
            }
        }

        /// <summary>
        /// _forBinding is true when the extension is written without arguments, in which case it is
        /// used as a converter. It is false when a colour is passed in, in which case it produces a
        /// brush directly.
        /// </summary>
        private readonly bool _forBinding;
        private readonly RTColor _value;
        /// <summary>
        /// This static converter is shared by every instance, in both modes.
        /// </summary>
        private static ColorConverter _converter;
        public ColorConverterExtension()
        {
            _forBinding = true;
        }

        /// <summary>
        /// Used when XAML passes an RTColor as the positional argument. ProvideValue then returns a
        /// finished brush instead of a converter.
        /// </summary>
        public ColorConverterExtension(RTColor value)
        {
            _value = value;
            _forBinding = false;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new ColorConverter();
            }
            if (!_forBinding)
            {
                // Converts the stored colour right away with a SolidColorBrush target, so a brush
                // is returned. Passing a null culture is fine because Convert never reads it.
                return _converter.Convert(_value, typeof(SolidColorBrush), null, null);
            }

            return _converter;
        }
    }
    #endregion

    #region 水平对其方式转换器
    /// <summary>
    /// 水平对其方式转换器.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class HorizontalAlignmentConverterExtension : MarkupExtension
    {
        /// <summary>
        /// One static converter is shared across all uses.
        /// </summary>
        private static HorizontalAlignmentConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new HorizontalAlignmentConverter());
        }

        class HorizontalAlignmentConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Maps the model's Center, Left and Right values to the matching WPF alignments.
                if (value is HorizontalLayout align)
                {
                    switch (align)
                    {
                        case HorizontalLayout.Center: return HorizontalAlignment.Center;
                        case HorizontalLayout.Left: return HorizontalAlignment.Left;
                        case HorizontalLayout.Right: return HorizontalAlignment.Right;
                    }
                }

                // Any other HorizontalLayout value, and any non-enum input, stretches the element.
                return HorizontalAlignment.Stretch;
            }
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }

    #endregion

    #region 线条长度转宽度转换器

    /// <summary>
    /// 线条长度转宽度转换器
    /// </summary>
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class LineLengthToWidthConverterExtenstion : MarkupExtension
    {
        /// <summary>
        /// One static converter is shared across all uses.
        /// </summary>
        private static LineLengthToWidthConverter _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new LineLengthToWidthConverter());
        }

        private class LineLengthToWidthConverter : IMultiValueConverter
        {
            /// <summary>
            /// Has two modes, chosen by the converter parameter. "Width" computes a scaled font
            /// size. Any other parameter, or none, measures the height of a glyph.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                string convertParam = parameter is null ? string.Empty : parameter.ToString();
                // In "Width" mode only values[5] is read, so the binding must supply at least six
                // values. For example, a font size of 12 gives 16, and a missing, zero or
                // non-double size gives 136.
                if (convertParam == "Width")
                {
                    if (values[5] is double fontSize && fontSize > 0)
                    {
                        double result = fontSize * 4.0 / 3.0;
                        return convertParam == "Width" ? result : 25.0;//最小字符默认为A，高度相当于25
                    }
                    return 136;
                }
                // In the other mode, values[0] only has to be an int. After that, the font family,
                // style, weight and size at indexes 1 to 4 must all have the right types.
                if (values[0] is int)
                {
                    var fontFamiy = values[1] as FontFamily;
                    if (fontFamiy != null)
                    {
                        if (values[2] is FontStyle fontStyle && values[3] is FontWeight fontWeight && values[4] is double fontSize)
                        {
                            // Measures a single "A" with the bound typeface at the font size
                            // scaled by 4/3. Height is WPF's line height for that font and size,
                            // so a taller font family gives a larger value at the same size.
                            FormattedText formatText = new FormattedText(@"A", CultureInfo.InvariantCulture,
                                System.Windows.FlowDirection.LeftToRight,
                                new Typeface(fontFamiy, fontStyle, fontWeight, FontStretches.Normal),
                                fontSize*4.0/3.0, Brushes.Black);
                            return formatText.Height;
                        }
                    }
                }
                // 25 is returned when any input for measuring is missing or has the wrong type.
                return 25;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
    #endregion 线条长度转宽度转换器

    #region 积分多语言绑定扩展类
    /// <summary>
    /// Lacalization markup excentsion.
    /// </summary>
    public class LocalizationExtension : MarkupExtension, IValueConverter
    {
        private bool _ignoreWhiteSpace = true;

        /// <summary>
        /// 获取转换器.
        /// </summary>
        /// <value>The converter.</value>
        public static LocalizationExtension Converter { get; private set; }

        /// <summary>
        /// 获取UI绑定元素.
        /// </summary>
        /// <value>The bound element.</value>
        private DependencyObject _uiElement;

        /// <summary>
        /// 绑定的属性.
        /// </summary>
        private DependencyProperty _targetProperty;

        /// <summary>
        /// Gets the multilingual text.
        /// </summary>
        /// <value>The name of the binding.</value>
        public string Name { get; set; }

        /// <summary>
        /// 绑定数据路径.
        /// </summary>
        /// <value>The name of the data path.</value>
        public string Path { get; set; }

        /// <summary>
        /// 绑定的元素名称.
        /// </summary>
        /// <value>The name of the element.</value>
        public string ElementName { get; set; }

        /// <summary>
        /// 获取绑定的数据.
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// 是否模板绑定.
        /// </summary>
        /// <value><c>true</c> if template binding; otherwise, <c>false</c>.</value>
        public bool TemplateBinding { get; set; }

        /// <summary>
        /// 委托自己绑定.
        /// </summary>

        public bool SelfBinding { get; set; }

        /// <summary>
        /// 忽略一切空格.
        /// </summary>
        /// <value><c>true</c> if ignore white space; otherwise, <c>false</c>.</value>
        public bool IgnoreWhiteSpace
        {
            get
            {
                return _ignoreWhiteSpace;
            }

            set
            {
                _ignoreWhiteSpace = value;
            }
        }

        /// <summary>
        /// The value prefix used for ignoring search convert.
        /// </summary>
        private static string Ignore = "Ignore:";

        /// <summary>
        /// The prefix key for string format convert.
        /// </summary>
        private static string StringFormat = "StringFormat:";

        /// <summary>
        /// Initializes the <see cref="LocalizationExtension"/> class.
        /// </summary>
        static LocalizationExtension()
        {
            // The static Converter is a bare instance with no Name or Path. Every binding built in
            // this class uses it as its converter. Those bindings set no ConverterParameter, so
            // their values always take the plain translation path in Convert.
            Converter = new LocalizationExtension();
        }

        #region implementation of MarkupExtension

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="serviceProvider">Service provider.</param>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Gets the object and property that this markup extension is being applied to.
            IProvideValueTarget provideValueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            this._uiElement = provideValueTarget.TargetObject as DependencyObject;
            if (_uiElement == null)
            {
                // If there is no dependency-object target, the extension returns itself instead of
                // a value.
                return this;
            }

            this._targetProperty = provideValueTarget.TargetProperty as DependencyProperty;
            if (_targetProperty == null)
            {
                // A target property that is not a DependencyProperty cannot take a binding, so the
                // extension again returns itself.
                return this;
            }

            if (string.IsNullOrEmpty(Path))
            {
                // Without a Path, Name is translated once when the XAML loads. The result is a
                // fixed string, not a binding, so it will not follow later language changes.
                return TranslateHelper.Translate(Name);
            }
            // With a Path, the bound value is translated through the shared Converter on every
            // update.
            Binding binding = new Binding
            {
                Path = new System.Windows.PropertyPath(Path),
                Mode = BindingMode.OneWay,
                Converter = Converter
            };
            if (Source != null)
            {
                binding.Source = Source;
            }
            // If both TemplateBinding and SelfBinding are set, Self wins, because it is assigned
            // afterwards.
            if (TemplateBinding)
            {
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
            }
            if (SelfBinding)
            {
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            }
            if (!string.IsNullOrEmpty(ElementName))
            {
                binding.ElementName = ElementName;
            }

            // Returns the binding's value for the same target, so the property ends up bound
            // rather than holding a Binding object.
            return binding.ProvideValue(serviceProvider);
        }
        #endregion

        #region implementation IValueConverter

        /// <summary>
        /// 设置元素的多语言绑定.
        /// </summary>
        /// <param name="targetElement">Target element.</param>
        /// <param name="targetProperty">Target property.</param>
        public void SetLocalizationBinding(FrameworkElement targetElement, DependencyProperty targetProperty)
        {
            // Uses this instance's Path. Source is the element's DataContext at the moment of the
            // call, so this must run after DataContext is set. A later DataContext change is not
            // followed.
            Binding binding = new Binding()
            {
                Path = new System.Windows.PropertyPath(Path),
                Mode = BindingMode.OneWay,
                Source = targetElement.DataContext,
                Converter = Converter
            };

            targetElement.SetBinding(targetProperty, binding);
        }

        /// <summary>
        /// 将值转换为多语言文本.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>The convert.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //合并value至字符串
            string text = string.Format(culture, "{0}", value);
            // The parameter controls two special cases through string prefixes: "Ignore:" and
            // "StringFormat:".
            var convertString = parameter as string;
            // Empty text skips parameter handling. A null value formats to an empty string and
            // goes straight to the translation below.
            if (convertString != null && !string.IsNullOrEmpty(text))
            {
                // "Ignore:X" blanks out values whose text is exactly X. For example, with
                // parameter "Ignore:0", the value 0 returns an empty string, while 5 is translated
                // as usual.
                if (convertString.StartsWith(Ignore))
                {
                    string ignoreString = convertString.Remove(0, Ignore.Length);
                    if (!string.IsNullOrEmpty(ignoreString) && string.Equals(text, ignoreString))
                    {
                        return string.Empty;
                    }
                }
                else if (convertString.StartsWith(StringFormat))
                {
                    // "StringFormat:F" translates both the format F and the value text, then
                    // inserts the value into the format. For example, "StringFormat:Total {0}"
                    // with value "Apple" gives Translate("Total {0}") filled with
                    // Translate("Apple").
                    string format = convertString.Remove(0, StringFormat.Length);
                    if (!string.IsNullOrEmpty(format))
                    {
                        try
                        {
                            return string.Format(TranslateHelper.Translate(format), TranslateHelper.Translate(text));
                        }
                        catch (Exception ex)
                        {
                            // If the translated format is not a valid format string for one
                            // argument, the error is logged and execution falls through to the
                            // plain translation.
                            Logger.WriteLineError(string.Format("Invalid string format:{0} ex:{1}", format, ex));
                        }
                    }
                }
            }

            // By default the value's text is translated and returned.
            return TranslateHelper.Translate(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack does not reverse the translation. It runs the same forward translation
            // on the incoming value.
            return Convert(value, targetType, parameter, culture);
        }
        #endregion
    }

    #endregion 积分多语言绑定扩展类
}
