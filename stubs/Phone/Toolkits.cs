// Stand-ins for Coding4Fun's ToastPrompt, AdRotator's control (an ad service: it shows no ad) and
// the SDK's XmlXapResolver, which opens package files from the package root.
using System;
using System.IO;
using System.Windows;

namespace Coding4Fun.Phone.Controls
{
    public class ToastPrompt
    {
        /// <summary>The toast on screen and when it hides, for the host's screen.</summary>
        internal static ToastPrompt Shown;
        internal DateTime HiddenAt;

        public string Message { get; set; }
        public int MillisecondsUntilHidden { get; set; }
        public TextWrapping TextWrapping { get; set; }

        public void Show()
        {
            HiddenAt = DateTime.Now.AddMilliseconds(MillisecondsUntilHidden);
            Shown = this;
            Effects.Print("toast: " + Message);
        }
    }
}

namespace AdRotator
{
    public class AdRotatorControl : FrameworkElement
    {
        public Uri DefaultSettingsFileUri { get; set; }
    }
}

namespace System.Xml
{
    public class XmlXapResolver : XmlResolver
    {
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            return new Uri(Path.Combine(AppContext.BaseDirectory, relativeUri));
        }

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            return File.OpenRead(absoluteUri.LocalPath);
        }
    }
}
