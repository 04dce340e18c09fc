// Stand-in for the phone SDK (Silverlight for Windows Phone): System.Windows, the application,
// the element base classes and the plain value types that the app calls. No dependency-property
// system, no styles, no layout pass: plain auto-properties and plain .NET events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using PhoneStandIn;

namespace System.Windows
{
    public class DependencyObject
    {
        public Dispatcher Dispatcher { get { return Dispatcher.Current; } }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event MouseButtonEventHandler MouseLeftButtonDown;

        /// <summary>The elements drawn inside this one, in order (for the renderer and the host).</summary>
        internal virtual IEnumerable<UIElement> ChildElements { get { yield break; } }

        /// <summary>Raises the gestures that the element has handlers for; false when it has none.</summary>
        internal virtual bool RaiseTap()
        {
            bool any = MouseLeftButtonDown != null || Tap != null;
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
            Tap?.Invoke(this, new GestureEventArgs());
            return any;
        }

        internal bool RaiseGesture(string gesture)
        {
            var handler = gesture == "doubletap" ? DoubleTap : Hold;
            handler?.Invoke(this, new GestureEventArgs());
            return handler != null;
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public DependencyObject Parent { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            for (DependencyObject e = this; e != null; e = (e as FrameworkElement)?.Parent)
            {
                var scope = (e as FrameworkElement)?.NameScope;
                if (scope != null) return scope.TryGetValue(name, out var found) ? found : null;
            }
            return null;
        }

        internal void RaiseLoaded() { Loaded?.Invoke(this, new RoutedEventArgs()); }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>Raises UnhandledException; true when a handler marked it handled.</summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            // No exception reaches the handler: these args have no ExceptionObject, unlike
            // Silverlight's, which carry it.
            var args = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    /// <summary>
    /// Only None and OK exist here, while Silverlight's MessageBoxResult also has Cancel, Yes and
    /// No.
    /// </summary>
    public enum MessageBoxResult { None, OK }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            // The box is only printed and OK comes back at once, where the phone's MessageBox.Show
            // blocks until the user closes it.
            PhoneDevice.Print("message box: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }

    public struct FontWeight
    {
        internal int Weight;
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The one UI thread's queue. BeginInvoke queues; the host pumps the queue on its UI thread.
    /// An exception escaping a queued action raises Application.UnhandledException; if no handler
    /// marks it handled, the app ends as on the phone.
    /// </summary>
    public sealed class Dispatcher
    {
        internal static Dispatcher Current = new Dispatcher();
        readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new System.Collections.Concurrent.BlockingCollection<Action>();

        internal int Pending { get { return queue.Count; } }

        public void BeginInvoke(Action a)
        {
            queue.Add(a);
        }

        /// <summary>Runs the next queued action, waiting up to timeout for one; false when none came.</summary>
        internal bool RunOne(int millisecondsTimeout)
        {
            if (!queue.TryTake(out var action, millisecondsTimeout)) return false;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (PhoneDevice.Ended) return true;
                if (Application.Current == null || !Application.Current.RaiseUnhandledException(ex))
                    PhoneDevice.End(ex);
            }
            return true;
        }
    }
}
