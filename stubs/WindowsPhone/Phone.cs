// Stand-in for the phone SDK: pages, the frame and its navigation, the application service and
// bar, and the launchers and choosers (camera, photo chooser, e-mail, share), which are handed to
// the phone stand-in program (PhoneStandIn.PhoneDevice) that answers or prints them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using PhoneStandIn;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Carries nothing here, while on the phone it also gives the Uri, the NavigationMode and the
    /// new page as Content.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }
        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        internal void RaiseNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
    }

    /// <summary>
    /// Navigation by URI (/Assembly;component/X.xaml?query or /X.xaml?query) with a back stack.
    /// A navigation runs on the dispatcher after the current work, as on the phone.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() =>
            {
                PhoneApplicationPage page;
                try
                {
                    page = XamlLoader.CreatePage(source, out var query);
                    page.NavigationService = new NavigationService(this);
                    page.NavigationContext = new NavigationContext(query);
                }
                catch (Exception)
                {
                    var args = new NavigationFailedEventArgs();
                    NavigationFailed?.Invoke(this, args);
                    if (!args.Handled) throw;
                    return;
                }
                if (Content is PhoneApplicationPage current) backStack.Push(current);
                Arrive(page, source);
            });
            return true;
        }

        public void GoBack()
        {
            Dispatcher.BeginInvoke(() =>
            {
                // With an empty back stack this stub ends the app, as the phone's Back key does on
                // the first page. The phone's frame GoBack throws InvalidOperationException in
                // that case instead.
                if (backStack.Count == 0) { PhoneDevice.CloseApp(); return; }
                var page = backStack.Pop();
                Arrive(page, null);
            });
        }

        void Arrive(PhoneApplicationPage page, Uri source)
        {
            Content = page;
            PhoneDevice.Print("page: " + page.GetType().Name + (source != null && source.OriginalString.Contains("?") ? " " + source.OriginalString.Substring(source.OriginalString.IndexOf('?')) : ""));
            var e = new NavigationEventArgs();
            page.RaiseNavigatedTo(e);
            Navigated?.Invoke(this, e);
            page.RaiseLoaded();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        /// <summary>
        /// Only Launching and Closing are ever raised in this stub. Activated and Deactivated,
        /// which the phone raises when the app is switched away and back, never fire.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
    }

    public enum ApplicationBarMode { Default, Minimized }

    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public ApplicationBarMode Mode { get; set; }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>
    /// The phone's PhotoResult also has TaskResult, which reports a cancel, and OriginalFileName.
    /// This stub has neither, so a cancel shows only as a null ChosenPhoto.
    /// </summary>
    public class PhotoResult : EventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    /// <summary>The camera and the chooser open on Show(); the host answers them with a photo or a cancel.</summary>
    public abstract class ChooserBase<T> where T : EventArgs
    {
        public event EventHandler<T> Completed;
        internal void RaiseCompleted(T result) { Completed?.Invoke(this, result); }
    }

    public class CameraCaptureTask : ChooserBase<PhotoResult>
    {
        public void Show() { PhoneDevice.OpenChooser(this, "camera opened"); }
    }

    public class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        public void Show() { PhoneDevice.OpenChooser(this, "photo chooser opened"); }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public void Show() { PhoneDevice.Print("e-mail sheet: to " + To + ", subject " + Subject); }
    }

    public class ShareMediaTask
    {
        public string FilePath { get; set; }
        public void Show() { PhoneDevice.Print("share sheet: " + FilePath); }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Wireless80211 }

    public static class NetworkInterface
    {
        /// <summary>The device's network, switched by the host's "network on|off".</summary>
        public static NetworkInterfaceType NetworkInterfaceType { get; internal set; } = NetworkInterfaceType.Wireless80211;
    }
}
