using System;
using System.IO;
using System.Threading;
using PhoneHost;
using RoseColoredGlasses;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RoseColoredGlasses.Tests
{
    /// <summary>Launches the app in the phone stand-in as the host does and reads what it prints.</summary>
    public abstract class PhoneTest
    {
        private readonly StringWriter output = new StringWriter();
        protected int? ExitCode;

        protected PhoneTest()
        {
            Phone.Output = output;
            Phone.Ended = code => ExitCode = code;
        }

        protected string Output
        {
            get { lock (output) return output.ToString(); }
        }

        protected void Launch()
        {
            Phone.Launch(() => new App());
        }

        /// <summary>Sends a command and returns what it printed.</summary>
        protected string Send(string line)
        {
            var before = Output.Length;
            Phone.Send(line);
            return Output.Substring(before);
        }

        protected static void Until(Func<bool> condition)
        {
            for (var waited = 0; !condition(); waited += 20)
            {
                Assert.True(waited < 5000, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>Waits until MainPage's camera has raised Initialized and the page has taken note.</summary>
        protected void UntilCameraReady()
        {
            Until(() => Microsoft.Devices.PhotoCamera.Current?.HasRaisedInitialized == true);
            Phone.Run(() => { });
        }
    }
}
