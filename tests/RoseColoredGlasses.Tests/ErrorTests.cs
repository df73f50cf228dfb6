/*
 * These tests check the app's handling of unhandled exceptions through the phone host. An error
 * brings up a message box offering to mail error details. Answering "ok" sends a mail that carries
 * the exception and system infos, "cancel" sends nothing, and the app keeps running with MainPage
 * on screen. The last test walks through EmailExceptionSubmitter's rules: per-type texts, platform
 * errors, library errors that are ignored, and an OutOfMemoryException that ends the app.
 */
using System;
using System.Reflection;
using System.Windows;
using PhoneHost;
using Welmenex.Silverlight.WindowsPhone;
using Xunit;

namespace RoseColoredGlasses.Tests
{
    public class ErrorTests : PhoneTest
    {
        /// <summary>
        /// This is the exact text the host prints for the error question: title, message, then the
        /// two buttons and a newline.
        /// </summary>
        private const string Question = "message box: Oops!: An error occured. Would you like to send an email with error infos so this can be fixed? | [OK] [Cancel]\n";

        [Fact]
        public void UnhandledExceptionAsksToMailItAndTheAppGoesOn()
        {
            Launch();
            // Turning the flashlight on right after launch throws the NullReferenceException named
            // in the mail below.
            Assert.Equal(Question, Send("menu turn flashlight on"));
            // While the box is up, the line "ok" answers it rather than running as a command, and
            // what it prints is the mail.
            var mail = Send("ok");
            Assert.StartsWith("mail: to feedback@mail.example; subject Rose Colored Glasses Error; body Please describe what you did right before the error occured. Provide as much information as you can. | ... | System.NullReferenceException: ", mail);
            Assert.Contains("***** System Infos *****", mail);

            Assert.Equal(Question, Send("menu turn flashlight off"));
            // Cancel sends nothing, and a null exit code shows the host never reported the app as
            // ended.
            Assert.Equal("", Send("cancel"));
            Assert.StartsWith("MainPage", Send("screen"));
            Assert.Null(ExitCode);
        }

        [Fact]
        public void FailedNavigationIsReported()
        {
            Launch();
            // The navigation fails in the XAML loader on the UI thread and reaches the same
            // question. The loader's message then appears in the mail.
            Phone.Run(() => ((App)Application.Current).RootFrame.Navigate(new Uri("/Missing.xaml", UriKind.Relative)));
            Assert.Contains(Question, Output);
            Assert.Contains("InvalidOperationException: No XAML was found at the location '/Missing.xaml'.", Send("ok"));
            Assert.StartsWith("MainPage", Send("screen"));
        }

        [Fact]
        public void SubmitterRulesPickTheMessage()
        {
            Launch();
            // The text table is static and is cleared in the finally block. A type listed there
            // gets its own text with a single OK button and no mail offer.
            EmailExceptionSubmitter.ExceptionSpecificTexts[typeof(TimeoutException)] = "Too slow.";
            try
            {
                Assert.Equal("message box: Oops!: Too slow. [OK]\n", Report(new TimeoutException()));
                Send("ok");
            }
            finally
            {
                EmailExceptionSubmitter.ExceptionSpecificTexts.Clear();
            }
            // MissingMethodException and TypeLoadException both get the platform error text with
            // only an OK button.
            Assert.Equal("message box: Oops!: " + EmailExceptionSubmitter.PlatformErrorText + " [OK]\n", Report(new MissingMethodException()));
            Send("ok");
            Assert.Equal("message box: Oops!: " + EmailExceptionSubmitter.PlatformErrorText + " [OK]\n", Report(new TypeLoadException()));
            Send("ok");
            // A NullReferenceException whose message names one of these libraries, and a
            // ReflectionTypeLoadException, are passed over, and nothing is printed.
            Assert.Equal("", Report(new NullReferenceException("in Coding4Fun.Phone.Controls")));
            Assert.Equal("", Report(new NullReferenceException("in Clarity.Phone")));
            Assert.Equal("", Report(new NullReferenceException("in Microsoft.Advertising.Mobile")));
            Assert.Equal("", Report(new ReflectionTypeLoadException(new Type[0], new Exception[0])));
            Assert.Null(ExitCode);

            // An OutOfMemoryException ends the app, and the host reports exit code 1.
            Report(new OutOfMemoryException());
            Assert.Equal(1, ExitCode);
        }

        /// <summary>Throws the exception on the UI thread and returns what the phone printed for it.</summary>
        private string Report(Exception exception)
        {
            var before = Output.Length;
            // Throwing inside the work leaves the exception unhandled on the UI thread. Run
            // returns once the phone is idle or a box is asking, so the printout is already there.
            Phone.Run(() => throw exception);
            return Output.Substring(before);
        }
    }
}
