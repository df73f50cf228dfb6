/*
 * These tests drive the about screen through the phone host. They launch the app, open the "about"
 * menu item, print the screen and tap named elements, then compare what each command printed with
 * the expected texts and store, browser or mail lines. The licence is switched through the static
 * LicenseInformation.Full. Every test that sets it puts it back to false in a finally block, so
 * the other tests still start in trial mode. One test builds an AboutUserControl directly on the
 * UI thread to check properties set in code. Another checks the LicenseService trial flags without
 * launching the app.
 */
using Microsoft.Phone.Marketplace;
using PhoneHost;
using Welmenex.Silverlight.WindowsPhone;
using Xunit;

namespace RoseColoredGlasses.Tests
{
    public class AboutTests : PhoneTest
    {
        [Fact]
        public void AboutPageShowsManifestTextsAndTheButtonsTheLicenceLeaves()
        {
            Launch();
            Send("menu about");
            var screen = Send("screen");
            // The four texts must follow each other, each on its own line and indented eight
            // spaces. The screen printout adds two spaces per level, so this checks both their
            // order and that they sit four levels deep.
            Assert.Contains("TextBlock \"Rose Colored Glasses\"\n        TextBlock \"1.0\"\n        TextBlock \"how to use\"\n        TextBlock \"Self explaining.\"", screen);
            Assert.Contains("TextBlock TxtAuthor \"Welmenex Software Development\"", screen);
            Assert.Contains("Button BtnTrial [buy it]", screen);
            // In trial mode the review button is missing from the printout altogether, not merely
            // hidden.
            Assert.DoesNotContain("BtnMarketplaceReview", screen);

            // The licence flag is static, so it is reset in the finally block even when an
            // assertion fails.
            LicenseInformation.Full = true;
            try
            {
                // The about page is left and opened anew, so it is shown again after the licence
                // has become full.
                Send("back");
                Send("menu about");
                screen = Send("screen");
                Assert.Contains("Button BtnMarketplaceReview [like it? please rate]", screen);
                Assert.DoesNotContain("BtnTrial", screen);
            }
            finally
            {
                LicenseInformation.Full = false;
            }
        }

        [Fact]
        public void AboutButtonsOpenTheStore()
        {
            Launch();
            Send("menu about");
            // Each tap returns only the text printed by that command, so the whole string can be
            // compared exactly.
            Assert.Equal("store detail:\n", Send("tap BtnTrial"));
            Assert.Equal("store search: Welmenex Software Development\n", Send("tap TxtAuthor"));
            LicenseInformation.Full = true;
            try
            {
                Send("back");
                Send("menu about");
                Assert.Equal("store review\n", Send("tap BtnMarketplaceReview"));
            }
            finally
            {
                LicenseInformation.Full = false;
            }
        }

        [Fact]
        public void PropertiesThatAPageSetsOpenLinksAndFeedbackMail()
        {
            Launch();
            AboutUserControl control = null;
            Phone.Run(() =>
            {
                control = new AboutUserControl { Twitter = "@name", Website = "host/path", EmailSubject = "Hi", EmailBody = "Body" };
                // The control is on no page here, so Load is called by hand before its elements
                // are tapped.
                control.Load(null);
            });
            Assert.Equal("browser: http://www.twitter.com/name\n", Tap(control, "TxtTwitter"));
            Assert.Equal("browser: http://host/path\n", Tap(control, "TxtWeb"));
            var mail = Tap(control, "BtnFeedback");
            // Only the stable parts of the mail are checked, because time, culture, manufacturer
            // and free space vary. "Trial: True" holds because the licence is still the trial one.
            Assert.StartsWith("mail: to feedback@mail.example; subject Hi; body Body | ***** System Infos ***** | Time: ", mail);
            Assert.Contains(" | Culture: ", mail);
            Assert.Contains(" | App Version: 1.0.0.0 | Trial: True | Manufacturer: ", mail);
            Assert.Contains(" | ApplicationMemoryUsageLimit: 90.000 MB | Iso Storage AvailableFreeSpace: ", mail);

            Phone.Run(() =>
            {
                control = new AboutUserControl();
                control.Load(null);
            });
            // With no mail properties set, the feedback button is made fully transparent, and
            // tapping it prints nothing.
            Assert.Equal(0, ((System.Windows.UIElement)control.FindName("BtnFeedback")).Opacity);
            Assert.Equal("", Tap(control, "BtnFeedback"));
        }

        [Fact]
        public void IsTrialAsksTheStoreEachTimeAndIsTrialCachedReusesTheAnswer()
        {
            // IsTrialCached gives the answer of the last IsTrial call. After IsTrial returns true,
            // going full still leaves the cached value true until IsTrial is asked again and gives
            // false. Going back to trial then leaves the cached value false.
            Assert.True(LicenseService.IsTrial);
            LicenseInformation.Full = true;
            try
            {
                Assert.True(LicenseService.IsTrialCached);
                Assert.False(LicenseService.IsTrial);
                LicenseInformation.Full = false;
                Assert.False(LicenseService.IsTrialCached);
                Assert.True(LicenseService.IsTrial);
            }
            finally
            {
                LicenseInformation.Full = false;
            }
        }

        private string Tap(AboutUserControl control, string name)
        {
            // Remembering the output length lets the method return just the text this one tap
            // printed. Run waits until the phone is idle, so that text is complete.
            var before = Output.Length;
            Phone.Run(() => ((System.Windows.UIElement)control.FindName(name)).Touch());
            return Output.Substring(before);
        }
    }
}
