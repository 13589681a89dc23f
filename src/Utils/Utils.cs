/*
 * Static helpers for the editor: detecting MediaPortal or a second copy of this process, copying
 * folder trees, reading and writing plugin enabled flags in MediaPortal settings, and making names
 * filename-safe. They also find the enclosing MainWindow and express a path relative to a base
 * folder. The file also holds a converter that turns a string or Uri into a BitmapImage for XAML
 * bindings, and the ShortPath type that BHLayout uses to get the lower-cased last path segment as
 * a layout name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows;
using MediaPortal.Profile;

namespace PureVision_BasicHome_Editor.Utils
{
    class Utils
    {
        internal static Process PriorProcess()
        {
            // Returns a System.Diagnostics.Process pointing to
            // a pre-existing process with the same name as the
            // current one, if any; or null if the current process
            // is unique.
            Process curr = Process.GetCurrentProcess();
            // Another program can share the process name, so comparing main module paths keeps
            // only copies of this same executable.
            Process[] procs = Process.GetProcessesByName(curr.ProcessName);
            foreach (Process p in procs)
            {
                if ((p.Id != curr.Id) &&
                    (p.MainModule.FileName ==
                     curr.MainModule.FileName))
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Shows the warning itself, so callers only need to exit. The name match ignores case.
        /// </summary>
        internal static Boolean MPRunning()
        {
            Process[] arrProcess = Process.GetProcesses();
            foreach (Process proc in arrProcess)
            {
                // A process that exits or denies access while being read is skipped.
                try
                {
                    if (proc.ProcessName.ToLower() == "mediaportal")
                    {
                        MessageBox.Show("Close MediaPortal before running this application.", App.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return true;
                    }
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Files are copied with overwrite, skipping hidden files, system files and Thumbs.db. Each
        /// non-hidden subfolder is created under nPath and copied into, so path\Media goes to
        /// nPath\Media. nPath itself must already exist, because only the subfolders are created.
        /// </summary>
        public static void CopyFiles(string path, string nPath, bool recursive)
        {
            // copy the contents of the folder to the new location
            foreach (string file in Directory.GetFiles(path))
            {
                if ((File.GetAttributes(file) & FileAttributes.Hidden) != FileAttributes.Hidden && 
                        (File.GetAttributes(file) & FileAttributes.System) != FileAttributes.System &&
                        !file.EndsWith(@"Thumbs.db"))
                {
                    string tNewFile = Path.Combine(nPath, Path.GetFileName(file));
                    File.Copy(file, tNewFile, true);
                }
            }

            // recursively copy directories..
            if (recursive)
            {
                // for all directories under the current
                foreach (string directory in Directory.GetDirectories(path))
                {
                    if ((File.GetAttributes(directory) & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        // get the new path
                        string newPath = Path.Combine(nPath, directory.Substring(directory.LastIndexOf(Path.DirectorySeparatorChar) + 1));
                        // create the dir before copying its files
                        Directory.CreateDirectory(newPath);
                        // do drill-down
                        CopyFiles(directory, newPath);
                    }
                }
            }
        }

        /// <summary>
        /// Always recursive, so nested levels below the first are copied as well.
        /// </summary>
        public static void CopyFiles(string path, string nPath)
        {
            CopyFiles(path, nPath, true);
        }

        internal static bool IsPluginEnabled(string name)
        {
            using (Settings xmlreader = new MPSettings()) // read plugin status from MP config
            {
                // A plugin with no entry counts as disabled.
                bool enabled = xmlreader.GetValueAsBool("plugins", name, false);
                xmlreader.Dispose();
                return enabled;
            }
        }

        /// <summary>
        /// Writes the same flag under the friendly name in "plugins" and under the DLL name in
        /// "pluginsdlls", keeping both sections in step.
        /// </summary>
        internal static void SetPluginStatus(string friendlyName, string dllName, bool enable)
        {
            using (Settings xmlwriter = new MPSettings()) // write settings to MP config
            {
                xmlwriter.SetValueAsBool("plugins", friendlyName, enable);
                xmlwriter.SetValueAsBool("pluginsdlls", dllName, enable);
                xmlwriter.Dispose();
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string. The nine reserved Windows filename characters
        /// are first replaced with '_'. The loop then rescans the whole string after each
        /// replacement until no character from GetInvalidFileNameChars remains. For example,
        /// "a:b?c" becomes "a_b_c".
        /// </summary>
        internal static String MakeFileName(String strText)
        {
            if (strText == null) return String.Empty;

            if (strText.Length == 0) return String.Empty;

            String strNew = strText.Replace(':', '_');
            strNew = strNew.Replace('/', '_');
            strNew = strNew.Replace('\\', '_');
            strNew = strNew.Replace('*', '_');
            strNew = strNew.Replace('?', '_');
            strNew = strNew.Replace('"', '_');
            strNew = strNew.Replace('<', '_');
            strNew = strNew.Replace('>', '_');
            strNew = strNew.Replace('|', '_');

            Boolean bExit = true;
            char[] charInvalidFileChars = Path.GetInvalidFileNameChars();
            while (bExit)
            {
                bExit = false;
                char[] c = strNew.ToCharArray();

                if (!bExit)
                    foreach (char c1 in c)
                    {
                        if (!bExit)
                            foreach (char c2 in charInvalidFileChars)
                            {
                                if (c1 == c2)
                                {
                                    bExit = true;
                                    strNew = strNew.Replace(c1, '_');
                                    break;
                                }
                            }
                    }
            }

            return strNew;
        }

        /// <summary>
        /// Walks up the logical parents and returns the first MainWindow it finds, passing over any
        /// other Window type. It returns null once an element has no parent.
        /// </summary>
        internal static Window FindParentWindow(FrameworkElement control)
        {
            // Loop until we find the parent window.
            while (true)
            {
                DependencyObject parent = control.Parent;

                // Have we reached the top without finding it -> no parent window.
                if (parent == null)
                    return null;

                // Did we find the window -> return it.
                Window window = parent as Window;
                if (window != null && window.GetType() == typeof(MainWindow))
                    return window;

                // Continue with the next parent.
                control = (FrameworkElement)parent;
            }
        }

        /// <summary>
        /// Climbs the directory chain of fileName until a level equals baseDir, ignoring case, or
        /// no directory is left, in which case it returns false with an empty path. For example,
        /// base C:\Skin\Media and file C:\Skin\Media\icons\a.png give icons\a.png. baseDir matches
        /// only when it is written the way GetDirectoryName returns a path, without a trailing
        /// separator.
        /// </summary>
        internal static bool IsRelativePath(string baseDir, string fileName, out string relativePath)
        {
            relativePath = string.Empty;
            bool isRelativePath = false;
            string fullBaseDir = baseDir;
            string fullFile = fileName;
            do
            {
                fullFile = Path.GetDirectoryName(fullFile);
                if (string.IsNullOrEmpty(fullFile))
                {
                    relativePath = string.Empty;
                    isRelativePath = false;
                    return isRelativePath;
                }
            }
            while (!string.Equals(fullFile, fullBaseDir, StringComparison.InvariantCultureIgnoreCase));

            if (string.Equals(fullFile, fullBaseDir, StringComparison.InvariantCultureIgnoreCase))
            {
                isRelativePath = true;
                // Removes the base folder plus its separator, leaving the part below it.
                relativePath = fileName.Remove(0, fullFile.Length + 1);
            }
            return isRelativePath;
        }
    }

    /// <summary>
    /// One-way converter for image bindings: a null or unsupported value gives null.
    /// </summary>
    public class UriToImageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts a Uri path to an image to be used for given element's binding.
        /// </summary>
        /// <returns>The image created by given Uri path.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value is string)
            {
                // The string is parsed as a Uri, so it has to be an absolute path or URI.
                value = new Uri((string)value);
            }

            if (value is Uri)
            {
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.UriSource = (Uri)value;
                image.EndInit();
                return image;
            }
            return null;
        }

        /// <summary>
        /// Converts a System.Windows.Media.Imaging.BitmapImage to a Uri.
        /// </summary>
        /// <returns>The Uri path generated from Binded element.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported and always throws, so bindings can only use it one
            // way.
            throw new Exception("The method or operation is not implemented.");
        }
    }

    class ShortPath
    {
        string fullPath;
        string sPath;

        public string FullPath { get { return fullPath; } }
        public ShortPath(string path)
        {
            fullPath = path;
            // For example, C:\Layouts\MyMenu gives "MyMenu". A path without a separator is kept
            // whole, because LastIndexOf returns -1 and the substring starts at 0.
            sPath = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
        }

        public override string ToString()
        {
            // The name is lower-cased only here; FullPath keeps the path as given.
            return sPath.ToLowerInvariant();
        }
    }
}
