/*
 * These tests call the helper library directly, without launching the app, so the class needs no
 * phone host. They check that IsoStoreHelper saves, loads and deletes in isolated storage, that
 * WmAppManifestHelper reads the manifest's title and version, and that OneTimeMessage remembers
 * which ids it has shown.
 */
using System.IO;
using System.IO.IsolatedStorage;
using Welmenex.Silverlight.WindowsPhone;
using Xunit;

namespace RoseColoredGlasses.Tests
{
    public class HelperTests
    {
        [Fact]
        public void IsoStoreHelperSavesLoadsAndDeletes()
        {
            // The file is deleted first, so a leftover from an earlier run cannot affect the test.
            // Saving an empty array returns false and writes no file.
            IsoStoreHelper.DeleteFile("helper.bin");
            Assert.False(IsoStoreHelper.Save(new byte[0], "helper.bin"));
            Assert.False(IsoStoreHelper.Exists("helper.bin"));
            Assert.Null(IsoStoreHelper.Load("helper.bin"));
            Assert.Null(IsoStoreHelper.LoadFromStream("helper.bin"));

            Assert.True(IsoStoreHelper.Save(new byte[] { 1, 2, 3 }, "helper.bin"));
            Assert.True(IsoStoreHelper.Exists("helper.bin"));
            Assert.Equal(new byte[] { 1, 2, 3 }, IsoStoreHelper.Load("helper.bin"));
            using (var stream = IsoStoreHelper.LoadFromStream("helper.bin"))
                Assert.Equal(3, stream.Length);
            IsoStoreHelper.DeleteFile("helper.bin");
            Assert.False(IsoStoreHelper.Exists("helper.bin"));

            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                iso.CreateDirectory("helper");
                // The file is saved inside a subfolder, and DeleteDirectory must then remove the
                // folder with the file still in it.
                Assert.True(IsoStoreHelper.Save(new byte[] { 1 }, Path.Combine("helper", "a.bin")));
                IsoStoreHelper.DeleteDirectory("helper");
                Assert.False(iso.DirectoryExists("helper"));
            }
        }

        [Fact]
        public void ManifestGivesTitleAndMajorMinorVersion()
        {
            Assert.Equal("Rose Colored Glasses", WmAppManifestHelper.GetApplicationTitle());
            Assert.Equal("1.0", WmAppManifestHelper.GetVersionMajorMinor());
        }

        [Fact]
        public void OneTimeMessageIsShownOnceAndAgainWhileItFails()
        {
            // Shown ids are kept in this file, so deleting it makes "helper-id" count as never
            // shown.
            IsoStoreHelper.DeleteFile("OneTimeMessages.txt");
            var calls = 0;
            // The first callback returns false (calls 1 is not above 1), so the message is shown
            // again next time. The second returns true and the id is recorded, so the third call
            // does not run the callback, leaving calls at 2.
            OneTimeMessage.Show(m => ++calls > 1, "hello", "helper-id");
            OneTimeMessage.Show(m => ++calls > 1, "hello", "helper-id");
            OneTimeMessage.Show(m => ++calls > 1, "hello", "helper-id");
            Assert.Equal(2, calls);
        }
    }
}
