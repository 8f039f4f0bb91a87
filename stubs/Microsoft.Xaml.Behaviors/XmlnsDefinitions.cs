// Stand-in for Microsoft.Xaml.Behaviors: maps the XAML namespace the program's XAML uses to this
// library's namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
