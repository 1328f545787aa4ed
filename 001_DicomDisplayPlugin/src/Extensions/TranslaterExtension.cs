namespace DicomDisplayPlugin.Extensions {

    using System;
    using System.Windows.Markup;
    using Alsaren.IUS.Common.Utilities;

    /// <summary>
    /// The translator extension
    /// </summary>
    /// <seealso cref="MarkupExtension" />
    [MarkupExtensionReturnType(typeof(string))]
    public class TranslaterExtension : MarkupExtension {

        #region Properties

        /// <summary>
        /// The key to translate
        /// </summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>
        /// The string format
        /// </summary>
        public string StringFormat { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslaterExtension"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public TranslaterExtension(string key) {
            Key = key;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension
        /// </summary>
        /// <param name="serviceProvider">Object that can provide services for the markup extension</param>
        /// <returns>The object value to set on the property where the extension is applied</returns>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // The key is translated once when the XAML is loaded; a later language change does not
            // update a value produced here.
            var result = TranslateHelper.Translate(Key);

            // StringFormat is itself a translation key; the translated format takes the translated
            // key as its only argument, e.g. "{0}:" turns "Depth" into "Depth:".
            if (!string.IsNullOrEmpty(StringFormat)) {
                result = string.Format(StringFormat.Translate(), result);
            }

            return result;
        }

        #endregion Methods
    }
}
