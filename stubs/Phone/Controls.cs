// Stand-in for the runtime's controls, shapes, brushes, bitmaps, animations, input and navigation
// types (System.Windows.*). Nothing is drawn: the phone's host prints the tree instead.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();

        internal override IEnumerable<FrameworkElement> Items
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }

        internal override IEnumerable<FrameworkElement> Items
        {
            get { return Content is FrameworkElement content ? new[] { content } : Enumerable.Empty<FrameworkElement>(); }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Button : FrameworkElement
    {
        public object Content { get; set; }
        public event EventHandler<RoutedEventArgs> Click;

        internal override void Touch()
        {
            base.Touch();
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}

namespace System.Windows.Media
{
    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }
    }

    public class VideoBrush : Brush
    {
        internal object Source;

        public void SetSource(Microsoft.Devices.PhotoCamera camera)
        {
            Source = camera;
        }
    }

    /// <summary>
    /// Unlike the runtime's Color, this one has no FromArgb factory, so callers set A, R, G and B
    /// one by one.
    /// </summary>
    public struct Color
    {
        public byte A, R, G, B;

        public static bool operator ==(Color a, Color b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Color a, Color b)
        {
            return !a.Equals(b);
        }

        public override bool Equals(object obj)
        {
            return obj is Color c && c.A == A && c.R == R && c.G == G && c.B == B;
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }
    }

    /// <summary>
    /// Only White and Black are offered, where the runtime's Colors has many more named colours.
    /// </summary>
    public static class Colors
    {
        public static Color White
        {
            get { return new Color { A = 255, R = 255, G = 255, B = 255 }; }
        }

        public static Color Black
        {
            get { return new Color { A = 255 }; }
        }
    }

    public class Transform : DependencyObject
    {
    }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        internal string TargetName;
        internal string TargetProperty;

        public TimeSpan Duration { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double From { get; set; }
        public double To { get; set; }
    }

    /// <summary>A renderer is not rebuilt: Begin shows nothing.</summary>
    public class Storyboard : Timeline
    {
        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTargetName(Timeline element, string name)
        {
            element.TargetName = name;
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.TargetProperty = path;
        }

        public void Begin()
        {
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }
}
