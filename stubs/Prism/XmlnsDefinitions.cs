// Stand-in for Prism: maps the XAML namespace the program's XAML uses to the namespaces holding
// the application base class and the view model locator.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
