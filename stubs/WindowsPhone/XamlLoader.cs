// Stand-in for the phone SDK's XAML reader (Application.LoadComponent): builds the stand-in
// objects that a page's .xaml names, sets their properties, fills property elements, and hooks
// each event attribute to the page's (or App's) method of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace PhoneStandIn
{
    static class XamlLoader
    {
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] DefaultNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging"
        };

        /// <summary>The resource path of a component URI: "/HuaYin;component/X.xaml?q" or "/X.xaml?q" gives "X.xaml".</summary>
        static string ResourcePath(Uri uri, out string query)
        {
            string s = uri.OriginalString;
            int q = s.IndexOf('?');
            query = q < 0 ? "" : s.Substring(q + 1);
            if (q >= 0) s = s.Substring(0, q);
            int c = s.IndexOf(";component/", StringComparison.Ordinal);
            return c >= 0 ? s.Substring(c + 11) : s.TrimStart('/');
        }

        static XElement Read(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null) throw new InvalidOperationException("No XAML resource " + path + " in " + assembly.GetName().Name);
                return XDocument.Load(stream).Root;
            }
        }

        public static void Load(object component, Uri uri)
        {
            var root = Read(component.GetType().Assembly, ResourcePath(uri, out _));
            if (component is FrameworkElement fe) fe.NameScope = new Dictionary<string, object>();
            Fill(component, root, component);
        }

        /// <summary>Creates the page of a navigation URI (its x:Class) and decodes the query string.</summary>
        public static PhoneApplicationPage CreatePage(Uri uri, out IDictionary<string, string> query)
        {
            var assembly = Application.Current.GetType().Assembly;
            var root = Read(assembly, ResourcePath(uri, out var q));
            query = new Dictionary<string, string>();
            foreach (var pair in q.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                query[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            var type = assembly.GetType((string)root.Attribute(XName.Get("Class", XamlNs)), true);
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        static object Create(XElement e, object root)
        {
            var type = ResolveType(e.Name) ?? throw new InvalidOperationException("Unknown XAML element " + e.Name);
            var obj = Activator.CreateInstance(type);
            if (obj is Storyboard sb) sb.NameScopeOwner = (FrameworkElement)root;
            Fill(obj, e, root);
            return obj;
        }

        static void Fill(object obj, XElement e, object root)
        {
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
                SetAttribute(obj, e, a, root);
            foreach (var child in e.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0) { AddContent(obj, Create(child, root)); continue; }
                var prop = obj.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (prop == null) continue; // a property the stand-in doesn't have (looks or layout only)
                var items = child.Elements().Select(c => Create(c, root)).ToList();
                var value = prop.GetValue(obj);
                if (value is ResourceDictionary dictionary)
                    foreach (var (item, c) in items.Zip(child.Elements()))
                        dictionary[(string)c.Attribute(XName.Get("Key", XamlNs)) ?? (string)c.Attribute(XName.Get("Name", XamlNs))] = item;
                else if (value is IList list)
                    items.ForEach(i => list.Add(i));
                else
                    prop.SetValue(obj, items.Single());
            }
        }

        static void AddContent(object obj, object child)
        {
            if (obj is Panel panel) panel.Children.Add((UIElement)child);
            else if (obj is ContentControl control) control.Content = child;
            else if (obj is Storyboard storyboard) storyboard.Children.Add((Timeline)child);
            else throw new InvalidOperationException(obj.GetType().Name + " takes no content");
        }

        static void SetAttribute(object obj, XElement e, XAttribute a, object root)
        {
            string name = a.Name.LocalName, value = a.Value;
            if (a.Name.NamespaceName == XamlNs)
            {
                if (name == "Name") SetName(obj, value, root);
                return;
            }
            // Values in braces, markup extensions such as StaticResource or Binding, are skipped
            // and the property keeps its default, while the phone's reader evaluates them.
            if (value.StartsWith("{")) return; // theme resources
            int dot = name.IndexOf('.');
            if (dot >= 0)
            {
                var owner = ResolveType(XName.Get(name.Substring(0, dot), a.Name.NamespaceName == "" ? e.Name.NamespaceName : a.Name.NamespaceName));
                var setter = owner?.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
                setter?.Invoke(null, new[] { obj, Convert(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            var ev = obj.GetType().GetEvent(name);
            if (ev != null)
            {
                var method = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new InvalidOperationException(root.GetType().Name + " has no method " + value + " for " + name);
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, method));
                return;
            }
            var prop = obj.GetType().GetProperty(name);
            // Unlike the phone's parser, which raises a XamlParseException for an attribute with
            // no settable public property, this one ignores it.
            if (prop == null || prop.SetMethod == null || !prop.SetMethod.IsPublic) return; // looks only
            prop.SetValue(obj, Convert(value, prop.PropertyType));
            if (name == "Name") SetName(obj, value, root);
        }

        static void SetName(object obj, string name, object root)
        {
            if (obj is FrameworkElement fe) fe.Name = name;
            if (root is FrameworkElement scope) scope.NameScope[name] = obj;
        }

        static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                string full = ns.Substring(14).Split(';')[0] + "." + name.LocalName;
                return AppDomain.CurrentDomain.GetAssemblies().Select(asm => asm.GetType(full)).FirstOrDefault(t => t != null);
            }
            var assembly = typeof(UIElement).Assembly;
            return DefaultNamespaces.Select(n => assembly.GetType(n + "." + name.LocalName)).FirstOrDefault(t => t != null);
        }

        static object Convert(string v, Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(string) || t == typeof(object)) return v;
            if (t == typeof(double)) return v == "Auto" ? double.NaN : double.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(int)) return int.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(Thickness))
            {
                var n = v.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (t == typeof(Color)) return ParseColor(v);
            if (t.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush(ParseColor(v));
            if (t.IsAssignableFrom(typeof(BitmapImage))) return new BitmapImage(new Uri(v, UriKind.RelativeOrAbsolute));
            if (t == typeof(Uri)) return new Uri(v, UriKind.RelativeOrAbsolute);
            if (t == typeof(FontFamily)) return new FontFamily(v);
            if (t == typeof(FontWeight)) return typeof(FontWeights).GetProperty(v).GetValue(null);
            throw new NotSupportedException("XAML value '" + v + "' for " + t.Name);
        }

        static Color ParseColor(string v)
        {
            if (!v.StartsWith("#"))
                return (Color)(typeof(Colors).GetProperty(v) ?? throw new NotSupportedException("Colour " + v)).GetValue(null);
            uint n = uint.Parse(v.Substring(1), NumberStyles.HexNumber);
            if (v.Length == 7) n |= 0xFF000000;
            return Color.FromArgb((byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n);
        }
    }
}
