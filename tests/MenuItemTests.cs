/*
 * Tests rules of BHMainItem and Utils that need no MediaPortal folder: the placeholders of a
 * removed button, the copy made by Clone, and the turning of layout names into file names. It also
 * checks how an image path is made relative to the Media folder.
 */
using System.IO;
using Xunit;

namespace PureVision_BasicHome_Editor.Tests
{
    /// <summary>
    /// Editing, removing and saving menu buttons: the rules that need no MediaPortal folder.
    /// </summary>
    public class MenuItemTests
    {
        [Fact]
        public void RemovedButtonShowsThePlaceholders()
        {
            BHMainItem item = new BHMainItem { Label = "Movies", NoFocusImage = "a.png", FocusImage = "b.png" };
            item.Visible = true;

            item.Visible = false;

            // Once hidden, the button is expected to replace its own label and both images with
            // these placeholder values.
            Assert.Equal("(Empty)", item.Label);
            Assert.Equal("tb-infonofocus.png", item.NoFocusImage);
            Assert.Equal("tb-infofocus.png", item.FocusImage);
        }

        [Fact]
        public void EditedCopyKeepsLabelAndImages()
        {
            BHMainItem item = new BHMainItem();
            item.Visible = true;
            item.Label = "Movies";
            item.NoFocusImage = "a.png";
            item.FocusImage = "b.png";
            item.HoverImage = "c.png";
            item.Backdrop = "d.jpg";

            // Clone returns object, so the copy is cast back to BHMainItem before its properties
            // are checked.
            BHMainItem copy = (BHMainItem)item.Clone();

            Assert.True(copy.Visible);
            Assert.Equal(new[] { "Movies", "a.png", "b.png", "c.png", "d.jpg" },
                new[] { copy.Label, copy.NoFocusImage, copy.FocusImage, copy.HoverImage, copy.Backdrop });
        }

        [Theory]
        [InlineData("my:layout?", "my_layout_")]
        [InlineData("", "")]
        public void LayoutNameBecomesAFileName(string name, string fileName)
        {
            Assert.Equal(fileName, Utils.Utils.MakeFileName(name));
        }

        [Fact]
        public void ImageInsideTheMediaFolderIsKeptRelative()
        {
            // The folder is never created, so IsRelativePath is tested on the path strings alone.
            string media = Path.Combine(Path.GetTempPath(), "skin", "Media");
            string relativePath;

            Assert.True(Utils.Utils.IsRelativePath(media, Path.Combine(media, "icons", "a.png"), out relativePath));
            Assert.Equal(Path.Combine("icons", "a.png"), relativePath);
            // A file outside the Media folder is expected to give false and an empty relativePath,
            // not null.
            Assert.False(Utils.Utils.IsRelativePath(media, Path.Combine(Path.GetTempPath(), "a.png"), out relativePath));
            Assert.Equal(string.Empty, relativePath);
        }
    }
}
