// Stand-in for Syncfusion's WPF tools: maps the XAML namespace the views use to these controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]
