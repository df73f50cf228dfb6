/*
 * Shows the live camera preview behind an overlay image and saves the combined picture to the
 * phone's media library. OnNavigatedTo builds the menu and picks the overlay. After a short delay
 * it creates the PhotoCamera and wires up its preview and the hardware shutter events.
 * OnNavigatedFrom detaches those handlers and disposes the camera. The isInitialized flag keeps
 * focusing and capturing off until the camera reports ready. The isFlashOn flag is shared by the
 * menu, the navigation handlers, the camera callback and a background focus loop, and capturing,
 * blending and saving are queued onto the UI thread through DispatcherHelper.
 */
using System.IO;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Devices;
using Microsoft.Xna.Framework.Media;
using Welmenex.Silverlight.WindowsPhone;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System;
using System.Threading;
using System.Windows.Navigation;

namespace RoseColoredGlasses
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// A new camera is created on each visit to the page and disposed when the page is left;
        /// the field is null before the first delayed setup runs.
        /// </summary>
        private PhotoCamera photoCamera;
        /// <summary>
        /// Set to true only from the camera's Initialized callback. BeginFocus and TakeSnapshot do
        /// nothing while it is false.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Marks the light as meant to be on. It also keeps the background focus loop running, and
        /// it outlives a page visit so the light can be turned on again afterwards.
        /// </summary>
        private bool isFlashOn = false;
        /// <summary>
        /// Both items are kept as fields because their text doubles as state: SetOverlay reads the
        /// glasses item's text to pick the image, and SwitchFlash rewrites the flash item's label.
        /// </summary>
        private ApplicationBarMenuItem menuItemFlash;
        private ApplicationBarMenuItem menuItemRemoveGlasses;

        public MainPage()
        {
            InitializeComponent();
            // The ad control reads its settings from a resource inside the app's own assembly,
            // found by a relative component URI.
            AdRotatorCtrl.DefaultSettingsFileUri = new Uri("/RoseColoredGlasses;component/data/adSettings.xml", UriKind.Relative);
            AdRotatorCtrl.Visibility = Visibility.Visible;
        }

        #region app bar and menu

        /// <summary>
        /// Runs on every navigation to the page, so both lists are cleared first to keep items from
        /// piling up. The glasses item starts as "show glasses", so the SetOverlay call that
        /// follows in OnNavigatedTo loads the glasses image and changes the label to "hide
        /// glasses".
        /// </summary>
        private void CreateAppBar()
        {
            ApplicationBar.Buttons.Clear();
            ApplicationBar.MenuItems.Clear();
            menuItemRemoveGlasses = new ApplicationBarMenuItem("show glasses");
            menuItemRemoveGlasses.Click += (s, e) =>
                                   {
                                       SetOverlay();
                                   };
            ApplicationBar.MenuItems.Add(menuItemRemoveGlasses);

            // The autofocus item goes through BeginFocus, so a tap is ignored until the camera is
            // ready.
            var menuItemAutoFocus = new ApplicationBarMenuItem("trigger autofocus");
            menuItemAutoFocus.Click += (s, e) =>
            {
                BeginFocus();
            };
            ApplicationBar.MenuItems.Add(menuItemAutoFocus);

            menuItemFlash = new ApplicationBarMenuItem("turn flashlight on");
            menuItemFlash.Click += (s, e) =>
                                       {
                                           SwitchFlash();
                                       };
            ApplicationBar.MenuItems.Add(menuItemFlash);


            var menuItemAbout = new ApplicationBarMenuItem("about");
            menuItemAbout.Click += (s, e) =>
                                   {
                                       NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));
                                   };
            ApplicationBar.MenuItems.Add(menuItemAbout);
        }

        /// <summary>
        /// Toggles between the heart glasses image and a plain rectangle image, using the menu
        /// item's text as the state. Text containing "show" loads the glasses and becomes "hide
        /// glasses"; any other text loads the rectangle and goes back to "show glasses". Each
        /// branch picks the white variant of its image when the theme background is white.
        /// </summary>
        private void SetOverlay()
        {
            // Returns early if this is called before CreateAppBar has created the item.
            if(menuItemRemoveGlasses == null)
            {
                return;
            }
            if(menuItemRemoveGlasses.Text.Contains("show"))
            {
                string glassesOverlay = IsWhiteTheme() ? "data/heart_sunglasses_white.png" : "data/heart_sunglasses.png";
                Overlay.Source = new BitmapImage(new Uri(glassesOverlay, UriKind.Relative));
                menuItemRemoveGlasses.Text = "hide glasses";
            }
            else
            {
                string rectOverlay = IsWhiteTheme() ? "data/rect_white.png" : "data/rect.png";
                Overlay.Source = new BitmapImage(new Uri(rectOverlay, UriKind.Relative));
                menuItemRemoveGlasses.Text = "show glasses";
            }
        }

        private bool IsWhiteTheme()
        {
            // Only a solid, pure white background brush counts as the white theme; a missing or
            // non-solid brush is treated as dark.
            var backgroundBrush = Application.Current.Resources["PhoneBackgroundBrush"] as SolidColorBrush;
            return backgroundBrush != null && backgroundBrush.Color == Colors.White;
        }

        /// <summary>
        /// Flips the light. Turning it off clears isFlashOn, which ends the focus loop at its next
        /// check. Turning it on sets FlashMode to On where the camera supports it, then starts a
        /// background thread that calls Focus over and over while isFlashOn stays true and the
        /// camera field is not null. The menu label changes in both directions even when the flash
        /// mode is not supported.
        /// </summary>
        private void SwitchFlash()
        {
            if(isFlashOn)
            {
                menuItemFlash.Text = "turn flashlight on";
                isFlashOn = false;
                if(photoCamera.IsFlashModeSupported(FlashMode.Off))
                {
                    photoCamera.FlashMode = FlashMode.Off;
                }
            }
            else
            {
                menuItemFlash.Text = "turn flashlight off";
                if(photoCamera.IsFlashModeSupported(FlashMode.On))
                {
                    photoCamera.FlashMode = FlashMode.On;
                }

// ReSharper disable AccessToModifiedClosure
                ThreadStart focusLoop = delegate
                                      {
                                          try
                                          {
                                              while (isFlashOn && (photoCamera != null))
                                              {
                                                  photoCamera.Focus();
                                              }
                                          }
                                          catch (Exception)
                                          {
                                              // Any failure from Focus leaves the loop and marks
                                              // the light as off.
                                              isFlashOn = false;
                                          }
                                      };
// ReSharper restore AccessToModifiedClosure

                var focusThread = new Thread(focusLoop);
                // The flag is set before Start, so the loop's first check already sees true; in
                // the other order the thread could exit at once.
                isFlashOn = true;
                focusThread.Start();
            }
        }

        /// <summary>
        /// Turns the light off before the page is left, then queues isFlashOn back to true. The
        /// flag is restored only after the current UI work has finished, and the next camera's
        /// Initialized turns the light on again.
        /// </summary>
        private void DisableFlashIfOn()
        {
            // Nothing to do when the light is already off.
            if (!isFlashOn)
            {
                return;
            }
            SwitchFlash();
            DispatcherHelper.BeginInvoke(() => isFlashOn = true);
        }

        #endregion


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The menu must exist before SetOverlay runs, because SetOverlay reads the glasses
            // item's text.
            CreateAppBar();
            SetOverlay();
			
            // well, the solution is not beautiful but it works
            // the camera sometimes isn't ready on navigated to
            DispatcherHelper.BeginInvokeDelayed(200, () =>
                                                     {
                                                         // Camera setup runs 200 ms after navigation, unless
                                                         // the page was left by then. Every handler attached
                                                         // here is detached again in OnNavigatedFrom.
                                                         if (((App) Application.Current).RootFrame.Content != this)
                                                         {
                                                             return;
                                                         }
                                                         // A fresh camera for this visit; the previous one
                                                         // was disposed in OnNavigatedFrom.
                                                         photoCamera = new PhotoCamera();
                                                         photoCamera.Initialized += PhotoCameraInitialized;
                                                         CameraButtons.ShutterKeyHalfPressed += PhotoCameraButtonHalfPress;
                                                         CameraButtons.ShutterKeyPressed += PhotoCameraButtonFullPress;
                                                         // Reset so that focus and capture wait for this new
                                                         // camera's Initialized event.
                                                         isInitialized = false;
                                                         // Binding the camera to a VideoBrush that fills the
                                                         // Viewport is what shows the live preview.
                                                         videoBrush = new VideoBrush();
                                                         videoBrush.SetSource(photoCamera);

                                                         Viewport.Fill = videoBrush;
                                                     });

            OneTimeMessage.ShowToast(1000, 15000, "Welcome! ) Just look around with your camera.\r\nPress the device's shutter button or just tap on the screen to take a snapshot.\r\nOpen the about page for more details (tap on the ... dots at the side).");
        }

        /// <summary>
        /// Does its work only if a camera was created. If the page is left within the 200 ms delay,
        /// the delayed setup finds another page as the frame's content and creates no camera.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (photoCamera != null)
            {
                // The preview is taken off the viewport before the camera is disposed.
                Viewport.Fill = null;
                // The light is switched off while the camera is still alive, so SwitchFlash can
                // still set its FlashMode.
                DisableFlashIfOn();
                // Remove event handlers
                photoCamera.Initialized -= PhotoCameraInitialized;
                CameraButtons.ShutterKeyHalfPressed -= PhotoCameraButtonHalfPress;
                CameraButtons.ShutterKeyPressed -= PhotoCameraButtonFullPress;

                photoCamera.Dispose();
                isInitialized = false;
            }

            base.OnNavigatedFrom(e);
        }

        private void PhotoCameraInitialized(object sender, CameraOperationCompletedEventArgs e)
        {
            // Initialized may arrive off the UI thread, so the flag is written through the
            // dispatcher. A light still marked on from the last visit is turned on again.
            DispatcherHelper.BeginInvoke(() =>
                                             {
                                                 isInitialized = true;
                                                 if (isFlashOn)
                                                 {
                                                     // Clearing the flag first sends SwitchFlash into its
                                                     // turn-on branch, which sets FlashMode and starts a
                                                     // new focus loop for this camera.
                                                     isFlashOn = false;
                                                     SwitchFlash();
                                                 }
                                             });
        }

        /// <summary>
        /// A full press of the shutter and a tap on the preview both take a snapshot; a half press
        /// only focuses.
        /// </summary>
        private void PhotoCameraButtonFullPress(object sender, EventArgs e)
        {
            TakeSnapshot();
        }

        private void PhotoCameraButtonHalfPress(object sender, EventArgs e)
        {
            BeginFocus();
        }

        private void ViewportTap(object sender, GestureEventArgs e)
        {
            TakeSnapshot();
        }

        private void BeginFocus()
        {
            // Ignored until the camera is ready, and on cameras that cannot focus.
            if (!isInitialized || !photoCamera.IsFocusSupported)
            {
                return;
            }

            photoCamera.Focus();
        }

        private void TakeSnapshot()
        {
            if (!isInitialized)
            {
                return;
            }
            // The flash animation starts at once; capture and saving are queued after it on the
            // UI thread, which alone may use the bitmaps.
            FlashlightRectStoryboard.Begin();
            // The preview resolution sets the size of the camera frame. The overlay bitmap is
            // rendered from the whole CompositionGrid at its on-screen size, and the saved image
            // takes the overlay's size.
            double width = photoCamera.PreviewResolution.Width;
            double height = photoCamera.PreviewResolution.Height;

            var snapshot = new WriteableBitmap((int) width, (int) height);
            var overlayRendered = new WriteableBitmap(CompositionGrid, null);
            WriteableBitmap bufferForBlit = new WriteableBitmap(overlayRendered.PixelWidth, overlayRendered.PixelHeight);

            // The viewport's right margin, negated, goes into the horizontal centring below.
            var margin = -Viewport.Margin.Right;

            DispatcherHelper.BeginInvoke(() =>
            {
                photoCamera.GetPreviewBufferArgb32(snapshot.Pixels);
                var snapshotSourceRect = new Rect(0, 0, width, height);
                // Centres the camera frame horizontally in the output. For example, with an
                // overlay 800 pixels wide, a 640-pixel frame and a margin of 0, X = (800 - 640 +
                // 0) * 0.5 = 80. Y stays at 0.
                var snapshotTargetRect = new Rect((overlayRendered.PixelWidth - snapshot.PixelWidth + margin)*0.5, 0, width, height);
                // BlendMode.None copies the camera pixels as they are into the empty buffer.
                bufferForBlit.Blit(snapshotTargetRect, snapshot, snapshotSourceRect, WriteableBitmapExtensions.BlendMode.None);

                // do alpha blend of both layers (camera preview and overlay)
                var bufferForBlitRect = new Rect()
                                        {
                                            Width = bufferForBlit.PixelWidth,
                                            Height = bufferForBlit.PixelHeight,
                                            X = 0,
                                            Y = 0
                                        };
                // The overlay is then drawn over the whole buffer with alpha blending, so the
                // camera picture shows through its transparent areas.
                bufferForBlit.Blit(bufferForBlitRect, overlayRendered, bufferForBlitRect, WriteableBitmapExtensions.BlendMode.Alpha);

                using (var stream = new MemoryStream())
                {
                    // The arguments after the size are orientation 0 and quality 100. The stream
                    // is rewound afterwards so SavePicture reads from the start.
                    bufferForBlit.SaveJpeg(stream, bufferForBlit.PixelWidth, bufferForBlit.PixelHeight, 0, 100);
                    stream.Seek(0, SeekOrigin.Begin);

                    // Save image to the camera roll or saved pictures album.
                    string filename = string.Format("RoseColoredGlasses_{0:yyyy-MM-dd_HH-mm-ss}.jpg", DateTime.Now);

                    // Add to camera roll.
                    var library = new MediaLibrary();
                    // The timestamped name has one-second resolution.
                    library.SavePicture(filename, stream);
                }

                // The toast is queued to show once the save has finished.
                DispatcherHelper.BeginInvoke(() => new ToastPrompt { Message = "The snapshot was saved.", MillisecondsUntilHidden = 2000 }.Show());
            });
        }

        private void PhoneApplicationPageOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Landscape right rotates the preview by 180 degrees; every other orientation clears
            // the transform.
            Viewport.RenderTransform = e.Orientation == PageOrientation.LandscapeRight
                ? new RotateTransform { Angle = 180 }
                : null;
        }
    }
}
