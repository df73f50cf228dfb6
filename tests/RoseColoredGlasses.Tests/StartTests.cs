/*
 * Each test launches the app through the PhoneTest base, sends text commands such as screen, menu,
 * rotate and back, and checks the printed screen description or the recorded exit code. The tests
 * cover the main page contents, the glasses toggle and its theme-dependent pictures, the one-time
 * welcome toast, viewport rotation, and the trip to About and back.
 */
using System;
using System.Threading;
using Welmenex.Silverlight.WindowsPhone;
using Xunit;

namespace RoseColoredGlasses.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void LaunchShowsMainPageWithOverlayAdSpaceAndMenu()
        {
            Launch();
            var screen = Send("screen");
            Assert.StartsWith("MainPage", screen);
            Assert.Contains("Image Overlay data/heart_sunglasses.png\n", screen);
            Assert.Contains("ad space, settings /RoseColoredGlasses;component/data/adSettings.xml (found)", screen);
            Assert.Contains("menu: hide glasses | trigger autofocus | turn flashlight on | about", screen);
        }

        [Fact]
        public void MenuTogglesGlassesAndTheThemePicksThePictures()
        {
            Launch();
            Send("menu hide glasses");
            var screen = Send("screen");
            Assert.Contains("Overlay data/rect.png", screen);
            Assert.Contains("menu: show glasses", screen);
            Send("menu show glasses");
            Assert.Contains("Overlay data/heart_sunglasses.png", Send("screen"));

            // The variable is cleared in finally so the tests that follow, which run one at a
            // time, see the default theme again.
            Environment.SetEnvironmentVariable("PHONE_THEME", "light");
            try
            {
                // A second launch under the light theme expects the white variants of both
                // pictures.
                Launch();
                Assert.Contains("Overlay data/heart_sunglasses_white.png", Send("screen"));
                Send("menu hide glasses");
                Assert.Contains("Overlay data/rect_white.png", Send("screen"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_THEME", null);
            }
        }

        [Fact]
        public void WelcomeToastComesOnceAfterASecond()
        {
            // Deleting this isolated-storage file lets the first launch show the toast, while the
            // second launch, with the file left in place, must not.
            IsoStoreHelper.DeleteFile("OneTimeMessages.txt");
            Launch();
            Assert.DoesNotContain("toast on screen: Welcome!", Send("screen"));
            // Until polls every 20 ms and fails the test after about 5 s without the toast line.
            Until(() => Output.Contains("toast: Welcome!"));
            Assert.Contains("toast on screen: Welcome!", Send("screen"));

            Launch();
            // Waiting 1.5 s, longer than the one-second delay, means an absent toast was
            // suppressed and not just still pending.
            Thread.Sleep(1500);
            Assert.DoesNotContain("toast: Welcome!", Send("screen"));
        }

        [Fact]
        public void LandscapeRightTurnsTheViewport()
        {
            Launch();
            Send("rotate LandscapeRight");
            Assert.Contains("Rectangle Viewport filled by VideoBrush rotated 180", Send("screen"));
            Send("rotate LandscapeLeft");
            Assert.DoesNotContain("rotated", Send("screen"));
        }

        [Fact]
        public void AboutThenBackReturnsAndBackOnMainPageCloses()
        {
            Launch();
            // Hiding the glasses before About shows that the main page comes back after back with
            // glasses and the full menu restored.
            Send("menu hide glasses");
            Send("menu about");
            Assert.Contains("AboutPage\n  Grid LayoutRoot\n    AboutUserControl AboutCtrl", Send("screen"));
            Send("back");
            var screen = Send("screen");
            Assert.StartsWith("MainPage", screen);
            Assert.Contains("Overlay data/heart_sunglasses.png", screen);
            Assert.Contains("menu: hide glasses | trigger autofocus | turn flashlight on | about", screen);
            // ExitCode stays null until Phone.Ended reports a code, so back on MainPage must end
            // the app with 0.
            Assert.Null(ExitCode);
            Send("back");
            Assert.Equal(0, ExitCode);
        }
    }
}
