// Stand-in for MediaPortal: the translations of the current language, read from
// language/strings_<language>.xml in the form <strings><string id="N">text</string></strings>.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using MediaPortal.Configuration;

namespace MediaPortal.GUI.Library
{
    public static class GUILocalizeStrings
    {
        private static Dictionary<int, string> _strings = new Dictionary<int, string>();

        public static void ChangeLanguage(string language)
        {
            var strings = new Dictionary<int, string>();
            string fileName = Config.GetSubFolder(Config.Dir.Language, "strings_" + language + ".xml");
            if (File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                foreach (XmlElement node in doc.DocumentElement.SelectNodes("string"))
                {
                    int id;
                    if (TryParseId(node.GetAttribute("id"), out id))
                        strings[id] = node.InnerText;
                }
            }
            _strings = strings;
        }

        /// <summary>
        /// A label that is a whole number found in the strings becomes its text; any other label
        /// stays as it is.
        /// </summary>
        public static void LocalizeLabel(ref string label)
        {
            int id;
            string text;
            if (TryParseId(label, out id) && _strings.TryGetValue(id, out text))
                label = text;
        }

        private static bool TryParseId(string value, out int id)
        {
            return int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out id);
        }
    }
}
