// The phone stand-in's device side: what the phone itself would do or show. The phone stand-in
// program (stubs/PhoneHost) and the tests drive the app through these members; the app never
// calls them.
using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Linq;
using Coding4Fun.Toolkit.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace PhoneStandIn
{
    public static class PhoneDevice
    {
        static object openChooser;
        static InputPrompt openPrompt;
        static PhoneApplicationFrame frame;

        /// <summary>Where the phone "shows" things: message boxes, prompts, pages, sheets, saved pictures.</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>The picture library's folder.</summary>
        public static string PicturesFolder = "pictures";
        /// <summary>The device's position; null when location is off.</summary>
        public static GeoCoordinate Location;
        /// <summary>Set when the app has ended (crash or Back from its first page).</summary>
        public static readonly ManualResetEventSlim EndedSignal = new ManualResetEventSlim();
        public static bool Ended { get { return EndedSignal.IsSet; } }

        internal static void Print(string text) { Output(text); }

        internal static void OpenChooser(object task, string text) { openChooser = task; Print(text); }

        internal static void OpenPrompt(InputPrompt prompt, string text) { openPrompt = prompt; Print(text); }

        internal static void End(Exception ex)
        {
            Print("crash: " + ex.GetType().FullName + ": " + ex.Message);
            EndedSignal.Set();
        }

        internal static void CloseApp()
        {
            PhoneApplicationService.Current?.RaiseClosing();
            Print("app closed");
            EndedSignal.Set();
        }

        /// <summary>A new phone session: a new UI queue, nothing open; fresh clears the app's isolated store.</summary>
        public static void Reset(bool fresh)
        {
            Dispatcher.Current = new Dispatcher();
            EndedSignal.Reset();
            openChooser = null;
            openPrompt = null;
            if (fresh)
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    foreach (var file in store.GetFileNames())
                        store.DeleteFile(file);
            IsolatedStorageSettings.Forget();
        }

        /// <summary>Queues work for the UI thread.</summary>
        public static void Post(Action action) { Dispatcher.Current.BeginInvoke(action); }

        /// <summary>How many UI actions are queued.</summary>
        public static int Pending { get { return Dispatcher.Current.Pending; } }

        /// <summary>Runs the next queued UI action (waiting up to the timeout); false when none came.</summary>
        public static bool RunOne(int millisecondsTimeout) { return Dispatcher.Current.RunOne(millisecondsTimeout); }

        /// <summary>Raises Launching and navigates the frame to the manifest's start page.</summary>
        public static void Launch(PhoneApplicationFrame rootFrame)
        {
            frame = rootFrame;
            var assembly = Application.Current.GetType().Assembly;
            XElement manifest;
            using (var stream = assembly.GetManifestResourceStream("WMAppManifest.xml"))
                manifest = XDocument.Load(stream).Root;
            var start = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
            Post(() =>
            {
                PhoneApplicationService.Current.RaiseLaunching();
                frame.Navigate(new Uri("/" + start, UriKind.Relative));
            });
        }

        static PhoneApplicationPage Page { get { return frame?.Content as PhoneApplicationPage; } }

        /// <summary>Carries out one host command (on the UI thread); see the README for the list.</summary>
        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "photo": Photo(arg); break;
                case "cancel": Cancel(); break;
                case "answer":
                    if (openPrompt == null) { Print("no prompt is open"); break; }
                    var prompt = openPrompt;
                    openPrompt = null;
                    prompt.Complete(arg);
                    break;
                case "tap":
                case "doubletap":
                case "hold": Gesture(verb, arg); break;
                case "type":
                    var parts = arg.Split(new[] { ' ' }, 2);
                    var box = Find(parts[0]) as TextBox;
                    if (box != null) box.Text = parts.Length > 1 ? parts[1] : "";
                    break;
                case "check":
                case "uncheck": Check(arg, verb == "check"); break;
                case "back":
                    if (openPrompt != null || openChooser != null) Cancel();
                    else frame.GoBack();
                    break;
                case "location":
                    if (arg == "off") Location = null;
                    else
                    {
                        var n = arg.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                        Location = new GeoCoordinate(n[0], n[1]);
                    }
                    break;
                case "network":
                    NetworkInterface.NetworkInterfaceType = arg == "off" ? NetworkInterfaceType.None : NetworkInterfaceType.Wireless80211;
                    break;
                case "screen": Screen(); break;
                default: Print("unknown command: " + line); break;
            }
        }

        static void Photo(string file)
        {
            if (openChooser == null) { Print("no camera or chooser is open"); return; }
            var task = openChooser;
            openChooser = null;
            var photo = new MemoryStream(File.ReadAllBytes(file));
            ((ChooserBase<PhotoResult>)task).RaiseCompleted(new PhotoResult { ChosenPhoto = photo });
        }

        static void Cancel()
        {
            if (openPrompt != null) { openPrompt = null; Print("prompt closed"); return; }
            if (openChooser == null) { Print("nothing to cancel"); return; }
            var task = openChooser;
            openChooser = null;
            ((ChooserBase<PhotoResult>)task).RaiseCompleted(new PhotoResult());
        }

        static object Find(string name)
        {
            var found = Page?.FindName(name);
            if (found == null) Print("no element " + name + " on this page");
            return found;
        }

        static bool Collapsed(UIElement e)
        {
            for (DependencyObject d = e; d != null; d = (d as FrameworkElement)?.Parent)
                if (d is UIElement u && u.Visibility == Visibility.Collapsed) return true;
            return false;
        }

        static void Gesture(string verb, string name)
        {
            if (verb == "tap" && Page?.ApplicationBar != null)
            {
                var item = Page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>()
                    .Concat(Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>()).FirstOrDefault(i => i.Text == name);
                if (item != null) { item.RaiseClick(); return; }
            }
            if (!(Find(name) is UIElement element)) return;
            // Only Visibility is checked before a tap, whereas on the phone a disabled control
            // also ignores taps.
            if (Collapsed(element)) { Print(name + " is collapsed: it can't be tapped"); return; }
            bool handled = verb == "tap" ? element.RaiseTap() : element.RaiseGesture(verb);
            if (!handled) Print(name + " does nothing on " + verb);
        }

        static void Check(string name, bool on)
        {
            if (!(Find(name) is ToggleButton toggle)) return;
            if (Collapsed(toggle)) { Print(name + " is collapsed: it can't be tapped"); return; }
            // Every other RadioButton in the page's name scope with the same GroupName is
            // unchecked, wherever it sits. Silverlight groups buttons with no GroupName by their
            // parent panel. Here, null-group radios under different panels act as one group, and
            // radios without a Name are never unchecked.
            if (on && toggle is RadioButton radio)
                foreach (var other in Page.NameScope.Values.OfType<RadioButton>().Where(r => r != radio && r.GroupName == radio.GroupName))
                    other.IsChecked = false;
            toggle.IsChecked = on;
        }

        static void Screen()
        {
            var sb = new StringBuilder("screen: " + Page?.GetType().Name + "\n");
            void Walk(UIElement e, int depth)
            {
                if (e.Visibility == Visibility.Collapsed) return;
                var fe = e as FrameworkElement;
                string text = (e as TextBlock)?.Text ?? (e as TextBox)?.Text ?? ((e as ContentControl)?.Content as string);
                if (fe?.Name != null || text != null || e is Image)
                {
                    sb.Append(new string(' ', depth * 2)).Append(e.GetType().Name);
                    if (fe?.Name != null) sb.Append(" ").Append(fe.Name);
                    if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                    if (e is ToggleButton t && t.IsChecked == true) sb.Append(" [checked]");
                    if (e is Image img && img.Source is System.Windows.Media.Imaging.BitmapSource bs) sb.Append(" ").Append(bs.PixelWidth).Append('x').Append(bs.PixelHeight);
                    sb.Append('\n');
                    depth++;
                }
                foreach (var c in e.ChildElements) Walk(c, depth);
            }
            if (Page != null) Walk(Page, 1);
            var bar = Page?.ApplicationBar;
            if (bar != null)
                foreach (ApplicationBarMenuItem item in bar.Buttons.Cast<object>().Concat(bar.MenuItems.Cast<object>()))
                    sb.Append("  app bar: ").Append(item.Text).Append('\n');
            Print(sb.ToString().TrimEnd());
        }
    }
}
