// Stand-in for the Silverlight core of the Windows Phone 7.1 runtime (System.Windows): the
// application object, dependency properties, the element tree and the message box.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
            var light = Environment.GetEnvironmentVariable("PHONE_THEME") == "light";
            // Only PhoneBackgroundBrush goes into the resources here, taken from PHONE_THEME,
            // where the phone runtime supplies many theme resources such as PhoneForegroundBrush.
            Resources["PhoneBackgroundBrush"] = new SolidColorBrush { Color = light ? Colors.White : Colors.Black };
        }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, resourceLocator);
        }

        internal bool Report(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        /// <summary>
        /// Setting it shows nothing here, where the runtime draws frame-rate counters on screen.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; internal set; }
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class DependencyProperty
    {
        internal Type PropertyType;

        /// <summary>
        /// Name, owner type and metadata are ignored, so no default value or changed callback from
        /// the metadata ever applies.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { PropertyType = propertyType };
        }
    }

    /// <summary>
    /// Unlike the runtime's class, this one has no constructors taking a default value or a
    /// PropertyChangedCallback.
    /// </summary>
    public class PropertyMetadata
    {
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            // An unset value-type property gives that type's default, and any other gives null,
            // where the runtime gives the default value from the property's metadata.
            return values.TryGetValue(dp, out var value) ? value
                : dp.PropertyType.IsValueType ? Activator.CreateInstance(dp.PropertyType) : null;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            // Stores the value with no callback and no check against the property's type.
            values[dp] = value;
        }
    }

    public enum Visibility { Visible, Collapsed }

    public enum TextWrapping { NoWrap, Wrap }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class UIElement : DependencyObject
    {
        public double Opacity { get; set; } = 1;
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }
        public event EventHandler<Input.GestureEventArgs> Tap;
        public event EventHandler<Input.ManipulationCompletedEventArgs> ManipulationCompleted;

        internal virtual void Touch()
        {
            Tap?.Invoke(this, new Input.GestureEventArgs());
            ManipulationCompleted?.Invoke(this, new Input.ManipulationCompletedEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        internal readonly Dictionary<PropertyInfo, string> Bindings = new Dictionary<PropertyInfo, string>();

        public string Name { get; set; }
        public object DataContext { get; set; }
        public Thickness Margin { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event EventHandler<RoutedEventArgs> Loaded;

        internal virtual IEnumerable<FrameworkElement> Items
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        public object FindName(string name)
        {
            return Names.TryGetValue(name, out var found) ? found
                : Items.Select(item => item.FindName(name)).FirstOrDefault(item => item != null);
        }

        /// <summary>Reads each binding's path from the data context, then raises Loaded, down the tree.</summary>
        internal void Load(object dataContext)
        {
            dataContext = DataContext ?? dataContext;
            foreach (var binding in Bindings)
            {
                var source = dataContext?.GetType().GetProperty(binding.Value);
                if (source != null)
                    binding.Key.SetValue(this, source.GetValue(dataContext));
            }
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (var item in Items.ToList())
                item.Load(dataContext);
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        /// <summary>Prints the box and waits on the UI thread until the host answers it.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Effects.Print("message box: " + caption + ": " + messageBoxText + (button == MessageBoxButton.OK ? " [OK]" : " [OK] [Cancel]"));
            var answer = Deployment.Current.Dispatcher.Ask();
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : answer;
        }
    }

    /// <summary>Where everything that happens outside the page is printed, one line each.</summary>
    internal static class Effects
    {
        internal static TextWriter Out = Console.Out;

        internal static void Print(string line)
        {
            lock (Out)
                Out.WriteLine(Regex.Replace(line.TrimEnd(), @"\s*\r?\n\s*", " | "));
        }
    }
}

namespace System.Windows.Ink
{
    /// <summary>Only here so that the namespace the files import exists.</summary>
    internal class Stroke
    {
    }
}

namespace System.Windows.Resources
{
    /// <summary>Only here so that the namespace the files import exists.</summary>
    internal class StreamResourceInfo
    {
    }
}
