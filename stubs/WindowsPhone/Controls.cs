// Stand-in for the phone SDK (Silverlight for Windows Phone): the controls, shapes and media
// types that the app's pages use. Plain properties and events; nothing is laid out or styled.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PhoneStandIn;

namespace System.Windows.Controls
{
    /// <summary>A panel's children. As on the phone, an element can have one parent only.</summary>
    public class UIElementCollection : IEnumerable<UIElement>
    {
        readonly Panel owner;
        readonly List<UIElement> items = new List<UIElement>();
        internal UIElementCollection(Panel owner) { this.owner = owner; }

        public int Count { get { return items.Count; } }

        public void Add(UIElement element)
        {
            var fe = element as FrameworkElement;
            if (fe != null && fe.Parent != null)
                throw new InvalidOperationException("Element is already the child of another element.");
            items.Add(element);
            if (fe != null) fe.Parent = owner;
        }

        public bool Remove(UIElement element)
        {
            if (element == null || !items.Remove(element)) return false;
            ((FrameworkElement)element).Parent = null;
            return true;
        }

        public IEnumerator<UIElement> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> ChildElements { get { return Children; } }
    }

    public class Grid : Panel { }
    public class Canvas : Panel { }
    public class StackPanel : Panel { }

    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set
            {
                if (content is FrameworkElement old) old.Parent = null;
                content = value;
                if (value is FrameworkElement fe) fe.Parent = this;
            }
        }
        internal override IEnumerable<UIElement> ChildElements
        {
            get { return Content is UIElement e ? new[] { e } : Enumerable.Empty<UIElement>(); }
        }
    }

    public class UserControl : ContentControl { }
    public class Page : UserControl { }
    public class ScrollViewer : ContentControl { }
    public class Button : ButtonBase { }
    public class HyperlinkButton : ButtonBase { }
    public class CheckBox : ToggleButton { }
    public class ProgressBar : Control { }

    /// <summary>
    /// Checking a RadioButton here leaves the others in its group checked, while Silverlight
    /// unchecks the rest of the group itself. In this stub, grouping happens only through
    /// PhoneDevice.Check.
    /// </summary>
    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; } = 20;
        public Brush Foreground { get; set; }
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontFamily FontFamily { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public Thickness Padding { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal override bool RaiseTap()
        {
            bool any = base.RaiseTap() | Click != null;
            Click?.Invoke(this, new RoutedEventArgs());
            return any;
        }
    }

    /// <summary>
    /// A tap on a ToggleButton in this stub raises Click but leaves IsChecked unchanged, while
    /// Silverlight flips IsChecked on each click.
    /// </summary>
    public class ToggleButton : ButtonBase
    {
        bool? isChecked = false;
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                // Setting null raises Unchecked in this stub, while Silverlight raises
                // Indeterminate for null. As in Silverlight, setting the value it already has
                // raises nothing.
                isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;
    }

    public class Rectangle : Shape { }

    public class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}

namespace System.Windows.Media
{
    public class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; }
    }

    public abstract class ImageSource : DependencyObject { }

    public class Transform { }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        internal string TargetName;
        internal string TargetProperty;
    }

    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }
    }

    /// <summary>Begin() sets each animation's target property to its To value at once.</summary>
    public class Storyboard : Timeline
    {
        internal FrameworkElement NameScopeOwner;
        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTargetName(Timeline element, string name) { element.TargetName = name; }
        public static void SetTargetProperty(Timeline element, string path) { element.TargetProperty = path; }

        /// <summary>
        /// Silverlight runs an animation over its Duration and raises Completed. This stub has
        /// neither, and only DoubleAnimations with To set have any effect.
        /// </summary>
        public void Begin()
        {
            foreach (var animation in Children.OfType<DoubleAnimation>().Where(a => a.To.HasValue))
            {
                var target = NameScopeOwner.FindName(animation.TargetName);
                target.GetType().GetProperty(animation.TargetProperty).SetValue(target, animation.To.Value);
            }
        }
    }
}
