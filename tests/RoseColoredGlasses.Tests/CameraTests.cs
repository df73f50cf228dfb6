/*
 * These tests drive the camera page through the phone host with shutter, tap and menu commands.
 * They read the stub camera's flash mode and its count of focus runs. The snapshot test points
 * saved pictures at a fresh temporary folder through the PHONE_PICTURES environment variable, then
 * decodes the saved JPEG to check its size and tint. Steps that depend on timing wait for a
 * condition. The exception is AssertFocusStops, which samples the focus count twice, 50 ms apart.
 */
using System;
using System.IO;
using System.Threading;
using FlashMode = Microsoft.Devices.FlashMode;
using PhotoCamera = Microsoft.Devices.PhotoCamera;
using SkiaSharp;
using Xunit;

namespace RoseColoredGlasses.Tests
{
    public class CameraTests : PhoneTest
    {
        [Fact]
        public void SnapshotSavesPreviewCentredUnderTheOverlay()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The variable is cleared in the finally block, so later tests do not write into this
            // folder.
            Environment.SetEnvironmentVariable("PHONE_PICTURES", folder);
            try
            {
                Launch();
                Send("shutter full");
                // A full shutter press before the camera is ready saves nothing, and the folder is
                // not even created.
                Assert.False(Directory.Exists(folder));
                UntilCameraReady();
                Send("tap Viewport");
                Until(() => Output.Contains("toast: The snapshot was saved."));
                var file = Assert.Single(Directory.GetFiles(folder));
                // The file name carries the date and time of the snapshot, with dashes in place of
                // colons.
                Assert.Matches(@"RoseColoredGlasses_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.jpg$", file);
                using (var picture = SKBitmap.Decode(file))
                {
                    Assert.Equal(800, picture.Width);
                    Assert.Equal(480, picture.Height);
                    // Pixels at x 400 and x 90 are tinted red, while those at x 70 and x 730 are
                    // nearly black. So the tinted part of the 800 by 480 picture begins between x
                    // 70 and x 90 and ends before x 730.
                    Assert.InRange(picture.GetPixel(400, 240).Red, 120, 136);
                    Assert.InRange(picture.GetPixel(90, 240).Red, 120, 136);
                    Assert.InRange(picture.GetPixel(70, 240).Red, 0, 8);
                    Assert.InRange(picture.GetPixel(730, 240).Red, 0, 8);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_PICTURES", null);
            }
        }

        [Fact]
        public void AutofocusWaitsForTheCamera()
        {
            Launch();
            // An autofocus chosen before the camera is ready does nothing, so the count below is
            // still 0.
            Send("menu trigger autofocus");
            UntilCameraReady();
            Assert.Equal(0, PhotoCamera.Current.Focused);
            Send("menu trigger autofocus");
            Send("shutter half");
            // Once the camera is ready, the menu item and the half press each focus once, giving
            // 2.
            Assert.Equal(2, PhotoCamera.Current.Focused);
        }

        [Fact]
        public void FlashlightKeepsFocusingUntilTurnedOffOrLeft()
        {
            Launch();
            UntilCameraReady();
            var camera = PhotoCamera.Current;
            Send("menu turn flashlight on");
            Assert.Equal(FlashMode.On, camera.FlashMode);
            // While the flashlight is on, focusing repeats on its own, so the count keeps rising
            // past 100.
            Until(() => camera.Focused > 100);
            Send("menu turn flashlight off");
            Assert.Equal(FlashMode.Off, camera.FlashMode);
            // Turning the flashlight off gives its menu item the "turn flashlight on" text again.
            Assert.Contains("menu: hide glasses | trigger autofocus | turn flashlight on | about", Send("screen"));
            AssertFocusStops(camera);

            Send("menu turn flashlight on");
            Send("menu about");
            // Leaving for the about page releases the camera, and the repeated focusing must stop
            // as well.
            Assert.Null(PhotoCamera.Current);
            AssertFocusStops(camera);
        }

        private static void AssertFocusStops(PhotoCamera camera)
        {
            // The first sleep lets any focus run already under way finish. An equal count across
            // the second sleep then shows that no new focusing took place.
            Thread.Sleep(50);
            var focused = camera.Focused;
            Thread.Sleep(50);
            Assert.Equal(focused, camera.Focused);
        }
    }
}
