// Stand-in for the phone's camera (Microsoft.Devices), bitmaps and the JPEG encoder of the SDK
// (System.Windows.Media.Imaging, encoding through SkiaSharp), WriteableBitmapEx's Blit, and the
// picture library (Microsoft.Xna.Framework.Media).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using SkiaSharp;

namespace Microsoft.Devices
{
    /// <summary>
    /// The SDK's FlashMode also has Auto and RedEyeReduction; this stub has only On and Off.
    /// </summary>
    public enum FlashMode { On, Off }

    public enum DeviceType { Emulator, Device }

    public static class Environment
    {
        public static DeviceType DeviceType
        {
            // The SDK's property reports Device on a phone and Emulator on the emulator; here it
            // always gives Emulator.
            get { return DeviceType.Emulator; }
        }
    }

    /// <summary>
    /// The SDK's arguments carry Succeeded and Exception, which tell whether the operation worked;
    /// this stub's carry nothing.
    /// </summary>
    public class CameraOperationCompletedEventArgs : EventArgs
    {
    }

    public class PhotoCamera : IDisposable
    {
        /// <summary>The camera in use, for the host's screen; null once it is disposed.</summary>
        internal static PhotoCamera Current;

        private bool disposed;
        private FlashMode flashMode = FlashMode.Off;
        internal int Focused;
        internal bool HasRaisedInitialized;

        public PhotoCamera()
        {
            Current = this;
            Task.Delay(50).ContinueWith(_ =>
            {
                if (!disposed)
                    Initialized?.Invoke(this, new CameraOperationCompletedEventArgs());
                HasRaisedInitialized = true;
            });
        }

        public event EventHandler<CameraOperationCompletedEventArgs> Initialized;

        public bool IsFocusSupported
        {
            // Always true while the camera is not disposed, where the SDK's answer depends on the
            // phone's camera.
            get { return Use(true); }
        }

        public FlashMode FlashMode
        {
            get { return Use(flashMode); }
            set { flashMode = Use(value); }
        }

        public Size PreviewResolution
        {
            get { return Use(new Size(640, 480)); }
        }

        public bool IsFlashModeSupported(FlashMode value)
        {
            // The mode asked about is ignored and true comes back, where the SDK answers for that
            // mode on the phone's hardware.
            return Use(true);
        }

        public void Focus()
        {
            // Only counts the call in Focused; the SDK's Focus starts autofocus and later raises
            // AutoFocusCompleted, which this stub has no event for.
            Use(Interlocked.Increment(ref Focused));
        }

        /// <summary>The picture that PHONE_CAMERA_PICTURE names, scaled to the preview, else plain grey.</summary>
        public void GetPreviewBufferArgb32(int[] pixelData)
        {
            Use(0);
            var path = System.Environment.GetEnvironmentVariable("PHONE_CAMERA_PICTURE");
            if (string.IsNullOrEmpty(path))
            {
                Array.Fill(pixelData, unchecked((int)0xFF808080));
                return;
            }
            using (var picture = SKBitmap.Decode(path))
            using (var preview = picture.Resize(new SKImageInfo(640, 480, SKColorType.Bgra8888, SKAlphaType.Premul), SKSamplingOptions.Default))
                MemoryMarshal.Cast<byte, int>(preview.GetPixelSpan()).CopyTo(pixelData);
        }

        public void Dispose()
        {
            disposed = true;
            if (Current == this)
                Current = null;
        }

        private T Use<T>(T value)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(PhotoCamera));
            return value;
        }
    }

    public static class CameraButtons
    {
        public static event EventHandler ShutterKeyHalfPressed;
        public static event EventHandler ShutterKeyPressed;

        internal static void Press(bool full)
        {
            (full ? ShutterKeyPressed : ShutterKeyHalfPressed)?.Invoke(null, EventArgs.Empty);
        }

        internal static void Reset()
        {
            ShutterKeyHalfPressed = null;
            ShutterKeyPressed = null;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Like every element of the UI, a bitmap may be used from the UI thread alone.</summary>
    public class WriteableBitmap : ImageSource
    {
        private readonly int pixelWidth, pixelHeight;
        private readonly int[] pixels;

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;
            pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>A renderer is not rebuilt: the element renders as a transparent bitmap of its size.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)((FrameworkElement)element).Width, (int)((FrameworkElement)element).Height)
        {
        }

        public int PixelWidth
        {
            get { return Verify(pixelWidth); }
        }

        public int PixelHeight
        {
            get { return Verify(pixelHeight); }
        }

        public int[] Pixels
        {
            get { return Verify(pixels); }
        }

        private static T Verify<T>(T value)
        {
            if (!Deployment.Current.Dispatcher.CheckAccess())
                throw new UnauthorizedAccessException("Invalid cross-thread access.");
            return value;
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (var pixels = new SKBitmap(new SKImageInfo(bitmap.PixelWidth, bitmap.PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                MemoryMarshal.AsBytes(bitmap.Pixels.AsSpan()).CopyTo(pixels.GetPixelSpan());
                using (var sized = pixels.Resize(new SKImageInfo(targetWidth, targetHeight), SKSamplingOptions.Default))
                    sized.Encode(targetStream, SKEncodedImageFormat.Jpeg, quality);
            }
        }
    }

    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// WriteableBitmapEx's BlendMode has further modes such as Additive and Multiply; only None
        /// and Alpha are here.
        /// </summary>
        public enum BlendMode { None, Alpha }

        /// <summary>
        /// Copies sourceRect of source into destRect of bmp, scaling by nearest pixel and clipping to
        /// both; Alpha blends the premultiplied source over what is there, None overwrites it.
        /// </summary>
        public static void Blit(this WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect, BlendMode blendMode)
        {
            int left = (int)destRect.X, top = (int)destRect.Y, width = (int)destRect.Width, height = (int)destRect.Height;
            for (var y = Math.Max(0, -top); y < height && top + y < bmp.PixelHeight; y++)
            {
                var sy = (int)(sourceRect.Y + y * sourceRect.Height / height);
                if (sy < 0 || sy >= source.PixelHeight)
                    continue;
                for (var x = Math.Max(0, -left); x < width && left + x < bmp.PixelWidth; x++)
                {
                    var sx = (int)(sourceRect.X + x * sourceRect.Width / width);
                    if (sx < 0 || sx >= source.PixelWidth)
                        continue;
                    var target = (top + y) * bmp.PixelWidth + left + x;
                    var color = source.Pixels[sy * source.PixelWidth + sx];
                    bmp.Pixels[target] = blendMode == BlendMode.None ? color : Over(color, bmp.Pixels[target]);
                }
            }
        }

        private static int Over(int source, int destination)
        {
            var keep = 255 - ((source >> 24) & 0xFF);
            var result = 0;
            for (var shift = 0; shift < 32; shift += 8)
                result |= (((source >> shift) & 0xFF) + ((destination >> shift) & 0xFF) * keep / 255) << shift;
            return result;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        /// <summary>Writes the picture into the folder PHONE_PICTURES names, else SavedPictures.</summary>
        public void SavePicture(string name, Stream source)
        {
            var folder = System.Environment.GetEnvironmentVariable("PHONE_PICTURES");
            folder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "SavedPictures" : folder);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            using (var file = File.Create(path))
                source.CopyTo(file);
            Effects.Print("saved picture: " + path);
        }
    }
}
