// The host's part of the phone stand-in: launches the app as the phone runtime does and turns
// command lines into the phone's input; the tests drive the app through the same calls.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using AdRotator;
using Coding4Fun.Phone.Controls;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public static class Phone
    {
        /// <summary>Called with the host's exit code when the app ends.</summary>
        public static Action<int> Ended = code => { };

        public static TextWriter Output
        {
            get { return Effects.Out; }
            set { Effects.Out = value; }
        }

        private static Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }

        /// <summary>Creates the app on a new UI thread, raises Launching and shows the manifest's first page.</summary>
        public static void Launch(Func<Application> createApp)
        {
            Deployment.Current?.Dispatcher.Stop();
            CameraButtons.Reset();
            PhotoCamera.Current = null;
            ToastPrompt.Shown = null;
            Deployment.Current = new Deployment();
            Dispatcher.Ended = e =>
            {
                Effects.Print("the app ended: " + e);
                Ended(1);
            };
            Run(() =>
            {
                createApp();
                PhoneApplicationService.Current.Launch();
                var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
                var page = manifest.Descendants("DefaultTask").Single().Attribute("NavigationPage").Value;
                PhoneApplicationFrame.Made.Navigate(new Uri("/" + page, UriKind.Relative));
            });
        }

        /// <summary>Runs work on the UI thread and waits until the phone is idle or asks a question.</summary>
        public static void Run(Action work)
        {
            Dispatcher.BeginInvoke(work);
            Dispatcher.WaitIdle();
        }

        /// <summary>Handles one command line; while a message box is up, the line answers it.</summary>
        public static void Send(string line)
        {
            if (Dispatcher.Asking)
            {
                Dispatcher.Answer(line == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel);
                Dispatcher.WaitIdle();
                return;
            }
            var words = line.Split(new[] { ' ' }, 2);
            var argument = words.Length > 1 ? words[1] : "";
            Run(() =>
            {
                var frame = Application.Current.RootVisual as PhoneApplicationFrame;
                var page = frame?.Content;
                switch (words[0])
                {
                    case "screen":
                        Screen(page);
                        break;
                    case "menu":
                        var item = page?.ApplicationBar?.MenuItems.OfType<ApplicationBarMenuItem>().FirstOrDefault(i => i.Text == argument);
                        if (item == null)
                            Effects.Print("no menu item " + argument);
                        else
                            item.Choose();
                        break;
                    case "tap":
                        if (page?.FindName(argument) is UIElement element)
                            element.Touch();
                        else
                            Effects.Print("nothing named " + argument);
                        break;
                    case "shutter":
                        CameraButtons.Press(argument == "full");
                        break;
                    case "rotate":
                        page?.Rotate((PageOrientation)Enum.Parse(typeof(PageOrientation), argument));
                        break;
                    case "back":
                        if (frame != null && !frame.GoBack())
                        {
                            PhoneApplicationService.Current.Close();
                            Ended(0);
                            Dispatcher.Stop();
                        }
                        break;
                    default:
                        Effects.Print("commands: screen, menu <text>, tap <name>, shutter half|full, rotate <orientation>, back, quit");
                        break;
                }
            });
        }

        private static void Screen(PhoneApplicationPage page)
        {
            if (page == null)
            {
                Effects.Print("(nothing on screen)");
                return;
            }
            Print(page, "");
            if (page.ApplicationBar != null)
                Effects.Print("menu: " + string.Join(" | ", page.ApplicationBar.MenuItems.OfType<ApplicationBarMenuItem>().Select(i => i.Text)));
            var toast = ToastPrompt.Shown;
            if (toast != null && toast.HiddenAt > DateTime.Now)
                Effects.Print("toast on screen: " + toast.Message);
            var camera = PhotoCamera.Current;
            Effects.Print(camera == null ? "camera: none" : "camera: flash " + camera.FlashMode + ", focused " + camera.Focused + " times");
        }

        private static void Print(FrameworkElement element, string indent)
        {
            var line = indent + element.GetType().Name + (element.Name == null ? "" : " " + element.Name);
            switch (element)
            {
                case TextBlock text:
                    line += " \"" + text.Text + "\"";
                    break;
                case Button button:
                    line += " [" + button.Content + "]";
                    break;
                case Image image when image.Source is BitmapImage bitmap:
                    var source = bitmap.UriSource.OriginalString;
                    line += " " + source + (File.Exists(Path.Combine(AppContext.BaseDirectory, source)) ? "" : " (not in the package)");
                    break;
                case Rectangle rectangle when rectangle.Fill != null:
                    line += " filled by " + (rectangle.Fill is VideoBrush video && video.Source != null ? "the camera" : rectangle.Fill.GetType().Name);
                    break;
                case AdRotatorControl ad:
                    line += " ad space, settings " + ad.DefaultSettingsFileUri + (Xaml.Open(ad.DefaultSettingsFileUri) == null ? " (missing)" : " (found)");
                    break;
            }
            if (element.Opacity != 1)
                line += " opacity " + element.Opacity;
            if (element.Visibility != Visibility.Visible)
                line += " " + element.Visibility;
            if (element.RenderTransform is RotateTransform rotation)
                line += " rotated " + rotation.Angle;
            Effects.Print(line);
            foreach (var item in element.Items)
                Print(item, indent + "  ");
        }
    }
}
