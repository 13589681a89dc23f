/*
 * Holds the skin name, its derived folder paths and the UI language as shared static values. On
 * startup it exits with code -1 when MediaPortal or another copy of this editor is running, or
 * when the skin folder is missing. It then reads the skin language from the MediaPortal settings
 * and loads the matching translations.
 */
using System.Windows;
using MediaPortal.GUI.Library;
using MediaPortal.Configuration;
using MediaPortal.Profile;
using System.IO;

namespace PureVision_BasicHome_Editor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string SkinName = "PureVisionHD";
        public static string AppName = SkinName + " Menu Editor";
        /// <summary>
        /// SkinPath is the skin's subfolder under MediaPortal's skin directory, and MediaPath is
        /// its Media folder, against which relative image names are resolved.
        /// </summary>
        public static string SkinPath = Config.GetSubFolder(Config.Dir.Skin, SkinName);
        public static string MediaPath = Path.Combine(SkinPath, "Media");
        /// <summary>
        /// Default only; startup replaces it with the configured skin language.
        /// </summary>
        public static string Language = "english";

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (Utils.Utils.MPRunning() || Utils.Utils.PriorProcess() != null)
            {
                Application.Current.Shutdown(-1);
            }

            if (!System.IO.Directory.Exists(SkinPath))
            {
                MessageBox.Show(string.Format("{0} skin folder does not exist. Please reinstall {0}.", SkinName), App.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                Current.Shutdown(-1);
            }

            using (MPSettings xmlreader = new MPSettings())
            {
                // Falls back to english when the settings have no skin language entry.
                Language = xmlreader.GetValueAsString("skin", "language", "english");
            }

            // Must follow the language read, because labels are later localized through
            // GUILocalizeStrings.
            GUILocalizeStrings.ChangeLanguage(Language);    // load translations
        }
    }
}
