// Stand-in for the runtime's XAML parser: builds the tree of an embedded XAML file onto its
// component, with names, event handlers, property elements and {Binding Path} attributes.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation"
        };

        /// <summary>Opens "/Assembly;component/path", or "/path" in the app's own assembly; null when it is not there.</summary>
        internal static Stream Open(Uri uri)
        {
            var path = uri.OriginalString.TrimStart('/');
            var assembly = Application.Current.GetType().Assembly;
            var component = path.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0)
            {
                var name = path.Substring(0, component);
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
                path = path.Substring(component + ";component/".Length);
            }
            return assembly?.GetManifestResourceStream(path);
        }

        private static XElement Read(Uri uri)
        {
            using (var stream = Open(uri))
            {
                if (stream == null)
                    throw new InvalidOperationException("No XAML was found at the location '" + uri + "'.");
                return XElement.Load(stream);
            }
        }

        /// <summary>Makes an instance of the x:Class that the XAML at uri names.</summary>
        internal static object Create(Uri uri)
        {
            var type = Application.Current.GetType().Assembly.GetType((string)Read(uri).Attribute(X + "Class"), true);
            return Activator.CreateInstance(type);
        }

        internal static void Load(object component, Uri uri)
        {
            Fill(component, Read(uri), component);
        }

        private static Type Resolve(string xmlNamespace, string name)
        {
            // Any other XML namespace must be in clr-namespace form. Its assembly part is ignored,
            // and every loaded assembly is searched instead, whereas the runtime loads the
            // assembly the namespace names.
            var namespaces = xmlNamespace == Presentation || xmlNamespace == ""
                ? PresentationNamespaces
                : new[] { xmlNamespace.Substring("clr-namespace:".Length).Split(';')[0] };
            var type = namespaces.SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name)))
                .FirstOrDefault(t => t != null);
            return type ?? throw new InvalidOperationException("Unknown XAML element " + name);
        }

        private static object Build(XElement element, object component)
        {
            var item = Activator.CreateInstance(Resolve(element.Name.NamespaceName, element.Name.LocalName));
            Fill(item, element, component);
            return item;
        }

        private static void Fill(object target, XElement element, object component)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class" && a.Name != X + "Key"))
            {
                var name = attribute.Name.LocalName;
                var text = attribute.Value;
                if (attribute.Name == X + "Name")
                {
                    if (component is FrameworkElement scope)
                        scope.Names[text] = target;
                    if (target is FrameworkElement named)
                        named.Name = text;
                }
                else if (name.Contains('.'))
                {
                    var owner = Resolve(attribute.Name.NamespaceName, name.Substring(0, name.IndexOf('.')));
                    var setter = owner.GetMethod("Set" + name.Substring(name.IndexOf('.') + 1));
                    setter.Invoke(null, new[] { target, Convert(text, setter.GetParameters()[1].ParameterType) });
                }
                else if (type.GetEvent(name) is EventInfo handler)
                {
                    var method = component.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component, method));
                }
                else if (text.StartsWith("{Binding "))
                {
                    ((FrameworkElement)target).Bindings[type.GetProperty(name)] = text.Substring(9).TrimEnd('}').Trim();
                }
                else
                {
                    var property = type.GetProperty(name);
                    property.SetValue(target, Convert(text, property.PropertyType));
                }
            }

            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    var property = type.GetProperty(name.Substring(name.IndexOf('.') + 1));
                    foreach (var item in child.Elements())
                    {
                        var value = Build(item, component);
                        var current = property.GetValue(target);
                        if (current is IDictionary dictionary)
                            dictionary[(string)item.Attribute(X + "Key") ?? (string)item.Attribute(X + "Name")] = value;
                        else if (current is IList list)
                            list.Add(value);
                        else
                            property.SetValue(target, value);
                    }
                }
                else if (type.GetProperty("Children")?.GetValue(target) is IList children)
                {
                    children.Add(Build(child, component));
                }
                else
                {
                    type.GetProperty("Content").SetValue(target, Build(child, component));
                }
            }
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            // Only a colour name from the Colors class becomes a brush here, so a value such as
            // #FF008000 fails, unlike the runtime's XAML parser, which also accepts hex colours.
            if (type == typeof(Brush))
                return new SolidColorBrush { Color = (Color)typeof(Colors).GetProperty(text).GetValue(null) };
            if (type == typeof(ImageSource))
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3])
                    : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0]);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
