/*
 * Tests the choice of a layout folder and its copy into a skin, each test in its own temporary
 * folder. MakeLayout builds a layout folder with an optional BasicHome.xml. BHLayout is expected
 * to take its name and reserved flag from that folder. Utils.CopyFiles is expected to copy the
 * layout over an existing skin folder.
 */
using System;
using System.IO;
using Xunit;

namespace PureVision_BasicHome_Editor.Tests
{
    /// <summary>
    /// Choosing and applying a layout: a layout folder's name and reserved flag, and the copy of its
    /// files into the skin folder.
    /// </summary>
    public class LayoutTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for each test, so each test gets a fresh random folder, and
        /// Dispose removes it with all its contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public LayoutTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A null basicHome leaves the folder without BasicHome.xml; the third theory case relies
        /// on this and expects such a layout to be reserved.
        /// </summary>
        private string MakeLayout(string name, string basicHome)
        {
            string path = Path.Combine(_folder, name);
            Directory.CreateDirectory(path);
            if (basicHome != null)
                File.WriteAllText(Path.Combine(path, "BasicHome.xml"), basicHome);
            return path;
        }

        [Fact]
        public void LayoutIsNamedByItsLowerCasedFolderName()
        {
            // The folder "My Layout" is expected to give the name "my layout", with only the case
            // changed and the space kept.
            Assert.Equal("my layout", new BHLayout(MakeLayout("My Layout", "<window />")).Name);
        }

        [Theory]
        [InlineData("<window><controls><settings><reserved>yes</reserved></settings></controls></window>", true)]
        [InlineData("<window><controls /></window>", false)]
        [InlineData(null, true)]
        public void LayoutIsReservedWhenMarkedOrWithoutAReadableBasicHome(string basicHome, bool reserved)
        {
            Assert.Equal(reserved, new BHLayout(MakeLayout("layout", basicHome)).Reserved);
        }

        [Fact]
        public void ApplyingCopiesFilesAndSubfoldersButNotHiddenFilesOrThumbs()
        {
            string layout = MakeLayout("layout", "new");
            File.WriteAllText(Path.Combine(layout, "Thumbs.db"), "thumbs");
            File.WriteAllText(Path.Combine(layout, ".hidden"), "hidden");
            // The attribute is set after the file is written because it can only be set on an
            // existing file; on Windows a leading dot alone does not make a file hidden.
            File.SetAttributes(Path.Combine(layout, ".hidden"), FileAttributes.Hidden);
            Directory.CreateDirectory(Path.Combine(layout, "Media"));
            File.WriteAllText(Path.Combine(layout, "Media", "button.png"), "image");
            string skin = Path.Combine(_folder, "skin");
            Directory.CreateDirectory(skin);
            // The skin already holds BasicHome.xml with "old", so the first assert checks that the
            // copy overwrites files rather than skipping them.
            File.WriteAllText(Path.Combine(skin, "BasicHome.xml"), "old");

            Utils.Utils.CopyFiles(layout, skin);

            Assert.Equal("new", File.ReadAllText(Path.Combine(skin, "BasicHome.xml")));
            Assert.Equal("image", File.ReadAllText(Path.Combine(skin, "Media", "button.png")));
            Assert.False(File.Exists(Path.Combine(skin, "Thumbs.db")));
            Assert.False(File.Exists(Path.Combine(skin, ".hidden")));
        }
    }
}
