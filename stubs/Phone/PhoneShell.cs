// Stand-in for the Windows Phone 7.1 SDK's phone parts (Microsoft.Phone.*): the frame and its pages,
// the application bar and lifecycle service, the launchers, the store licence and the device facts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None, Portrait, Landscape, PortraitUp, PortraitDown, LandscapeLeft, LandscapeRight }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; }
    }

    public class PhoneApplicationPage : UserControl
    {
        public IApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public PageOrientation Orientation { get; internal set; }
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }

        internal void Rotate(PageOrientation orientation)
        {
            Orientation = orientation;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs(orientation));
        }
    }

    public class PhoneApplicationFrame : FrameworkElement
    {
        /// <summary>The frame that the app made last; the host navigates it to the first page.</summary>
        internal static PhoneApplicationFrame Made;

        private readonly Stack<PhoneApplicationPage> pages = new Stack<PhoneApplicationPage>();
        private readonly NavigationService navigationService;

        public PhoneApplicationFrame()
        {
            Made = this;
            navigationService = new NavigationService(this);
        }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public PhoneApplicationPage Content
        {
            get { return pages.Count > 0 ? pages.Peek() : null; }
        }

        internal override IEnumerable<FrameworkElement> Items
        {
            get { return pages.Take(1); }
        }

        /// <summary>
        /// The runtime's navigation is asynchronous, while here the page is built and
        /// NavigatedFrom, NavigatedTo, Navigated and Loaded all run before Navigate returns.
        /// </summary>
        public bool Navigate(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                page = (PhoneApplicationPage)Xaml.Create(source);
            }
            catch (Exception e)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(e is TargetInvocationException ? e.InnerException : e));
                return false;
            }
            page.NavigationService = navigationService;
            Content?.NavigatedFrom(new NavigationEventArgs());
            pages.Push(page);
            Arrive();
            return true;
        }

        /// <summary>Returns to the previous page; false when the page left was the first one.</summary>
        internal bool GoBack()
        {
            var left = pages.Pop();
            left.NavigatedFrom(new NavigationEventArgs());
            if (Content == null)
                return false;
            Arrive();
            return true;
        }

        private void Arrive()
        {
            var e = new NavigationEventArgs();
            Content.NavigatedTo(e);
            Navigated?.Invoke(this, e);
            Content.Load(null);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    /// <summary>
    /// The SDK's interface also has members such as IsVisible and IsMenuEnabled; only Buttons and
    /// MenuItems are here.
    /// </summary>
    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public event EventHandler Click;

        internal void Choose()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The SDK's arguments have IsApplicationInstancePreserved; this stub's have no members.
    /// </summary>
    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        /// <summary>
        /// Nothing in this class raises Activated or Deactivated, where the SDK raises them as the
        /// app returns from or leaves for the background.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void Launch()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// Only prints a line, where the SDK's task opens the mail composer; the launchers below
        /// likewise only print.
        /// </summary>
        public void Show()
        {
            Effects.Print("mail: to " + To + "; subject " + Subject + "; body " + Body);
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Effects.Print("browser: " + Uri);
        }
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Effects.Print("store detail: " + ContentIdentifier);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Effects.Print("store review");
        }
    }

    public class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }

        public void Show()
        {
            Effects.Print("store search: " + SearchTerms);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>The store answers unpaid; only a test's own call sets Full.</summary>
    public class LicenseInformation
    {
        internal static bool Full;

        public bool IsTrial()
        {
            return !Full;
        }
    }
}

namespace Microsoft.Phone.Info
{
    public enum PowerSource { Battery, External }

    /// <summary>This machine's facts where .NET tells them, else plain stand-in values.</summary>
    public static class DeviceStatus
    {
        public static long ApplicationCurrentMemoryUsage
        {
            get { return Environment.WorkingSet; }
        }

        public static long ApplicationPeakMemoryUsage
        {
            get { return System.Diagnostics.Process.GetCurrentProcess().PeakWorkingSet64; }
        }

        public static long DeviceTotalMemory
        {
            get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        }

        public static long ApplicationMemoryUsageLimit
        {
            // A fixed 90 MB, where the SDK reports the limit that the phone sets for the app.
            get { return 90L * 1024 * 1024; }
        }

        public static string DeviceHardwareVersion
        {
            get { return "stand-in"; }
        }

        public static string DeviceFirmwareVersion
        {
            get { return "stand-in"; }
        }

        public static string DeviceManufacturer
        {
            get { return "phone stand-in"; }
        }

        public static string DeviceName
        {
            get { return Environment.MachineName; }
        }

        public static bool IsKeyboardPresent
        {
            // Always true, where the SDK reports whether the phone has a hardware keyboard.
            get { return true; }
        }

        public static PowerSource PowerSource
        {
            get { return PowerSource.External; }
        }
    }

    public static class DeviceExtendedProperties
    {
        /// <summary>DeviceUniqueId is a hash of this machine's id.</summary>
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = null;
            // Any name but DeviceUniqueId gives false here, although the SDK also answers names
            // such as DeviceManufacturer and DeviceName.
            if (propertyName != "DeviceUniqueId" || !File.Exists("/etc/machine-id"))
                return false;
            propertyValue = SHA1.HashData(File.ReadAllBytes("/etc/machine-id"));
            return true;
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    /// <summary>
    /// The SDK's enum also has values such as Wireless80211 and MobileBroadbandGsm; this one has
    /// only None and Ethernet.
    /// </summary>
    public enum NetworkInterfaceType { None, Ethernet }

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkInterfaceType.Ethernet : NetworkInterfaceType.None; }
        }
    }
}
