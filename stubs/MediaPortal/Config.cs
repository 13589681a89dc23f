// Stand-in for MediaPortal: the installation's folders. The MediaPortal folder is the environment
// variable MEDIAPORTAL_DIR when set, else the folder the program runs from.
using System;
using System.IO;

namespace MediaPortal.Configuration
{
    public static class Config
    {
        public enum Dir
        {
            Config,
            Skin,
            Language
        }

        public static string GetSubFolder(Dir directory, string subDirectory)
        {
            string baseFolder = Environment.GetEnvironmentVariable("MEDIAPORTAL_DIR");
            if (string.IsNullOrEmpty(baseFolder))
                baseFolder = AppDomain.CurrentDomain.BaseDirectory;

            switch (directory)
            {
                case Dir.Skin:
                    baseFolder = Path.Combine(baseFolder, "skin");
                    break;
                case Dir.Language:
                    baseFolder = Path.Combine(baseFolder, "language");
                    break;
            }
            return Path.Combine(baseFolder, subDirectory);
        }
    }
}
