// Stand-in for the Fluent ribbon library: maps the library's XAML namespace to the stand-in types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]
[assembly: XmlnsPrefix("urn:fluent-ribbon", "Fluent")]
