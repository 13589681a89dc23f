/*
 * Tests the parts that read MediaPortal's folder. Each test points MEDIAPORTAL_DIR at a fresh
 * temporary folder, so Config.GetSubFolder finds MediaPortal.xml and language files there. Dispose
 * clears the variable again. The variable is shared by the whole process, so tests that set it
 * must not run alongside each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MediaPortal.GUI.Library;
using Xunit;

namespace PureVision_BasicHome_Editor.Tests
{
    /// <summary>
    /// Editing a button with what MediaPortal's folder holds: the plugins its config enables and
    /// the translated labels. All tests that set MEDIAPORTAL_DIR stay in this class, which xunit
    /// runs one test at a time.
    /// </summary>
    public class MediaPortalFolderTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public MediaPortalFolderTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "language"));
            Environment.SetEnvironmentVariable("MEDIAPORTAL_DIR", _folder);
        }

        public void Dispose()
        {
            // Clearing the variable comes before deleting the folder, so no later reader is left
            // pointing at a folder that no longer exists.
            Environment.SetEnvironmentVariable("MEDIAPORTAL_DIR", null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PluginIsEnabledOnlyWhenTheConfigSaysYes()
        {
            // Written in the profile/section/entry form that Settings reads, in the "plugins"
            // section, where "yes" counts as enabled.
            File.WriteAllText(Path.Combine(_folder, "MediaPortal.xml"),
                "<profile><section name=\"plugins\"><entry name=\"My Music\">yes</entry>" +
                "<entry name=\"My Weather\">no</entry></section></profile>");

            Assert.True(Utils.Utils.IsPluginEnabled("My Music"));
            Assert.False(Utils.Utils.IsPluginEnabled("My Weather"));
            // "My Pictures" has no entry at all and is expected to be disabled, the same as an
            // explicit "no".
            Assert.False(Utils.Utils.IsPluginEnabled("My Pictures"));
            Assert.True(new BHMainItem { InternalName = "My Music" }.Enabled);
        }

        [Fact]
        public void PluginsAreSortedByTheirLocalizedLabel()
        {
            File.WriteAllText(Path.Combine(_folder, "language", "strings_english.xml"),
                "<strings><string id=\"5\">Movies</string></strings>");
            // ChangeLanguage reads the file once into its table, so it must run after the file is
            // written; from then on the label "5" localizes to "Movies".
            GUILocalizeStrings.ChangeLanguage("english");
            List<BHMainItem> items = new List<BHMainItem>
            {
                new BHMainItem { Label = "Zoo" },
                new BHMainItem { Label = "5" },
                new BHMainItem { Label = "Audio" }
            };

            // A plain string sort would put "5" first, because digits come before letters. The
            // expected order Audio, Movies, Zoo shows that the sort is expected to compare
            // localized labels.
            items.Sort();

            Assert.Equal(new[] { "Audio", "Movies", "Zoo" }, items.ConvertAll(item => item.LocalizedLabel));
        }
    }
}
