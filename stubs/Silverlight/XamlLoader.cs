// Stand-in for the Silverlight runtime's XAML loader behind Application.LoadComponent: builds the
// elements of a XAML file embedded by the XAML build step (Silverlight.targets) into its component,
// with what the plug-in's XAML uses: content and children, property elements, x:Name and x:Key,
// attribute values, attached Canvas properties, event attributes, StaticResource and Binding.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml.Linq;

    internal sealed class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string ClrNamespace = "clr-namespace:";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media" };
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private readonly object component;
        private readonly Assembly assembly;
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();

        private XamlLoader(object component, Assembly assembly)
        {
            this.component = component;
            this.assembly = assembly;
            if (component is FrameworkElement element)
            {
                element.NameScope = this.names;
            }
        }

        /// <summary>Loads "/ASSEMBLY;component/PATH.xaml" into the component, with a name scope of its own.</summary>
        public static void Load(object component, Uri resourceLocator)
        {
            string name = resourceLocator.OriginalString.TrimStart('/');
            string assemblyName = name.Substring(0, name.IndexOf(';'));
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                ?? Assembly.Load(assemblyName);
            using (var stream = assembly.GetManifestResourceStream(name)
                ?? throw new InvalidOperationException("No XAML resource " + resourceLocator + "."))
            {
                new XamlLoader(component, assembly).Apply(component, XElement.Load(stream));
            }
        }

        private object Create(XElement element)
        {
            object created = Activator.CreateInstance(this.Resolve(element.Name));
            this.Apply(created, element);
            return created;
        }

        private void Apply(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                {
                    // A repeated x:Name replaces the earlier entry here, while Silverlight's
                    // parser throws a XamlParseException for a name used twice in one scope.
                    this.names[attribute.Value] = target;
                    if (target is FrameworkElement named)
                    {
                        named.Name = attribute.Value;
                    }
                }
                else if (attribute.Name.Namespace != X)
                {
                    this.SetMember(target, attribute.Name.LocalName, attribute.Value);
                }
            }

            foreach (XElement child in element.Elements())
            {
                string[] property = child.Name.LocalName.Split('.');
                if (property.Length == 2)
                {
                    var resources = (ResourceDictionary)target.GetType().GetProperty(property[1]).GetValue(target);
                    foreach (XElement resource in child.Elements())
                    {
                        resources[(string)resource.Attribute(X + "Key") ?? (string)resource.Attribute(X + "Name")] = this.Create(resource);
                    }
                }
                else if (target is Panel panel)
                {
                    panel.Children.Add((UIElement)this.Create(child));
                }
                else if (target is ContentControl contentControl)
                {
                    contentControl.Content = this.Create(child);
                }
                else
                {
                    ((UserControl)target).Content = (UIElement)this.Create(child);
                }
            }
        }

        private void SetMember(object target, string name, string value)
        {
            string[] attached = name.Split('.');
            if (attached.Length == 2)
            {
                var property = (DependencyProperty)this.Resolve(XName.Get(attached[0], Presentation)).GetField(attached[1] + "Property").GetValue(null);
                ((DependencyObject)target).SetValue(property, Convert(value, property.DefaultValue.GetType()));
                return;
            }

            EventInfo handlerEvent = target.GetType().GetEvent(name);
            if (handlerEvent != null)
            {
                MethodInfo method = this.component.GetType().GetMethod(value, Members);
                handlerEvent.AddEventHandler(target, Delegate.CreateDelegate(handlerEvent.EventHandlerType, this.component, method));
                return;
            }

            PropertyInfo targetProperty = target.GetType().GetProperty(name);
            targetProperty.SetValue(target, this.Value(value, targetProperty.PropertyType));
        }

        /// <summary>An attribute's value: a StaticResource, a Binding read once, or text converted to the type.</summary>
        private object Value(string value, Type type)
        {
            Match resource = Regex.Match(value, @"^\{StaticResource (\w+)\}$");
            if (resource.Success)
            {
                return this.FindResource(resource.Groups[1].Value);
            }

            Match binding = Regex.Match(value, @"^\{Binding Source=\{StaticResource (\w+)\},\s*Path=(\w+)\}$");
            if (binding.Success)
            {
                object source = this.FindResource(binding.Groups[1].Value);
                return source.GetType().GetProperty(binding.Groups[2].Value, Members).GetValue(source);
            }

            return Convert(value, type);
        }

        /// <summary>
        /// Looks in the component's own resources, then the application's. A missing key throws
        /// KeyNotFoundException from the indexer, where Silverlight throws a XamlParseException,
        /// and Silverlight also searches the Resources of elements above the one being set.
        /// </summary>
        private object FindResource(string key)
        {
            ResourceDictionary own = (this.component as FrameworkElement)?.Resources ?? (this.component as Application)?.Resources;
            if (own != null && own.TryGetValue(key, out object found))
            {
                return found;
            }

            return Application.Current.Resources[key];
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return value;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }

            if (type == typeof(Thickness))
            {
                double[] sides = value.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return sides.Length == 1 ? new Thickness(sides[0]) : new Thickness(sides[0], sides[1], sides[2], sides[3]);
            }

            if (type == typeof(Brush))
            {
                // Only names of Colors properties give a brush here, while Silverlight's XAML also
                // reads hex colours such as "#FFFF0000" and named colours that Colors lacks.
                return new SolidColorBrush((Color)typeof(Colors).GetProperty(value).GetValue(null));
            }

            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The type of an element: the presentation namespace's, or a clr-namespace's.</summary>
        private Type Resolve(XName name)
        {
            if (name.NamespaceName == Presentation)
            {
                return PresentationNamespaces.Select(ns => typeof(XamlLoader).Assembly.GetType(ns + "." + name.LocalName)).First(t => t != null);
            }

            string[] parts = name.NamespaceName.Substring(ClrNamespace.Length).Split(";assembly=");
            Assembly owner = parts.Length > 1 ? Assembly.Load(parts[1]) : this.assembly;
            return owner.GetType(parts[0] + "." + name.LocalName, true);
        }
    }
}
