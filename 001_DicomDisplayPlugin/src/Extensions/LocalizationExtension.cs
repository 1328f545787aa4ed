namespace DicomDisplayPlugin.Extensions {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Utilities;
    using Binding = System.Windows.Data.Binding;

    /// <summary>
    /// Localization Extension
    /// </summary>
    /// <seealso cref="MarkupExtension" />
    /// <seealso cref="IValueConverter" />
    public class LocalizationExtension : MarkupExtension, IValueConverter {

        #region Fields

        /// A field to track the UI element being localized - needed for an anomoly subordinate binding case with Ignore="Null"
        private DependencyObject _uiElement;

        /// A field to track the property being set
        private DependencyProperty _targetProperty;

        /// <summary>
        /// Ignore value
        /// </summary>
        private static string Ignore = "Ignore:";

        /// <summary>
        /// String Format prefix
        /// </summary>
        private static string StringFormat = "StringFormat:";

        private bool _ignoreWhiteSpace = true;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the localization converter.
        /// </summary>
        /// <value>
        /// The converter.
        /// </value>
        public static LocalizationExtension Converter { get; private set; }

        /// <summary>
        /// Should equal the object key provided in the *.xaml resource files.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Usage similar to a MultiBinding statement.
        /// Allows adding additional bindings to be used when localizing a UI component.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the name of the element.
        /// Usages used to explicity set the binding source element.
        /// </summary>
        public string ElementName { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [template binding].
        /// </summary>
        public bool TemplateBinding { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [self binding].
        /// </summary>
        public bool SelfBinding { get; set; }

        public bool IgnoreWhiteSpace {
            get {
                return _ignoreWhiteSpace;
            }
            set {
                _ignoreWhiteSpace = value;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="LocalizationExtension"/> class.
        /// </summary>
        static LocalizationExtension() {
            Converter = new LocalizationExtension();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            var service = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));

            //If target element is not a dependency object, then means this extension is called in a Trigger setter.
            _uiElement = service.TargetObject as DependencyObject;
            // Returning the extension itself lets WPF defer evaluation, as it does inside a
            // Trigger setter or template where no dependency object is available yet.
            if (_uiElement == null) {
                return this;
            }

            //If target property is not a DependencyProperty.
            _targetProperty = service.TargetProperty as DependencyProperty;
            if (_targetProperty == null) {
                return this;
            }

            // Without a Path the name is translated once as a static string and never
            // re-evaluated.
            if (string.IsNullOrEmpty(Path)) {
                return Name.Translate();
            }

            // The binding runs values through the shared Converter, so each bound value is
            // translated whenever it changes.
            var binding = new Binding {
                Path = new PropertyPath(Path, new object[] { }),
                Mode = BindingMode.OneWay,
                Converter = Converter
            };

            if (Source != null) {
                binding.Source = Source;
            }

            if (TemplateBinding) {
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
            }

            // SelfBinding is applied after TemplateBinding, so when both are set the source is the
            // element itself.
            if (SelfBinding) {
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            }

            if (!string.IsNullOrEmpty(ElementName)) {
                binding.ElementName = ElementName;
            }

            // Returning the binding's own value makes WPF attach it to the target property as if a
            // plain Binding had been written.
            return binding.ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Sets the localization binding.
        /// </summary>
        /// <param name="targetElement">The target element.</param>
        /// <param name="targetProperty">The target property.</param>
        public void SetLocalizationBinding(FrameworkElement targetElement, DependencyProperty targetProperty) {
            // Binds to the element's current DataContext only; a DataContext set later is not
            // followed, so call this after it is assigned.
            var binding = new Binding {
                Path = new PropertyPath(Path, new object[] { }),
                Mode = BindingMode.OneWay,
                Source = targetElement.DataContext,
                Converter = Converter
            };

            targetElement.SetBinding(targetProperty, binding);
        }

        /// <summary>
        /// Coverts a value in a specified culture
        /// and invokes a design time error if needed.
        /// </summary>
        /// <param name="value">The value to determine localization.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// A localized value.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value formats to an empty string, which skips the parameter handling below
            // and translates the empty string.
            var stringValue = string.Format(culture, "{0}", value);
            var stringParameter = parameter as string;

            if (stringParameter != null && !string.IsNullOrEmpty(stringValue)) {
                // logic added to allow specific 'Null or Empty' processing
                if (stringParameter.StartsWith(Ignore)) {
                    var tillIgnore = stringParameter.Remove(0, Ignore.Length);

                    if (!string.IsNullOrEmpty(tillIgnore) && string.Equals(stringValue, tillIgnore)) {
                        return string.Empty;
                    }
                } else if (stringParameter.StartsWith(StringFormat)) {
                    // if we have a string format specified, apply it
                    var tillFormat = stringParameter.Remove(0, StringFormat.Length);
                    if (!string.IsNullOrEmpty(tillFormat)) {
                        try {
                            // Both the format and the value are translated before formatting; if
                            // formatting throws, the error is logged and the plain translated
                            // value is returned below.
                            return string.Format(tillFormat.Translate(), stringValue.Translate());
                        } catch (Exception ex) {
                            Logger.WriteLineError(string.Format("Invalid string format:{0} ex:{1}", tillFormat, ex));
                        }
                    }
                }
            }

            var translatedValue = stringValue.Translate();
            return translatedValue;
        }

        /// <summary>
        /// Reverses the convert.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // ConvertBack translates again rather than reversing; the binding is OneWay so this is
            // not reached by normal updates.
            return Convert(value, targetType, parameter, culture);
        }

        #endregion Methods
    }
}
