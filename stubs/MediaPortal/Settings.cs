// Stand-in for MediaPortal: a settings file in the form
// <profile><section name=".."><entry name="..">value</entry></section></profile>.
// Booleans are stored as yes/no; Dispose writes what was set.
using System;
using System.IO;
using System.Xml;

namespace MediaPortal.Profile
{
    /// <summary>
    /// The isCached argument is ignored in this stub, so every instance loads the file anew;
    /// MediaPortal itself can keep a cached copy of the settings when it is true.
    /// </summary>
    public class Settings : IDisposable
    {
        private readonly string _fileName;
        private readonly XmlDocument _document = new XmlDocument();
        private bool _changed;

        public Settings(string fileName, bool isCached)
        {
            _fileName = fileName;
            if (File.Exists(fileName))
                _document.Load(fileName);
            else
                _document.AppendChild(_document.CreateElement("profile"));
        }

        public string GetValueAsString(string section, string entry, string strDefault)
        {
            XmlElement node = FindEntry(section, entry, false);
            return node == null ? strDefault : node.InnerText;
        }

        public bool GetValueAsBool(string section, string entry, bool bDefault)
        {
            XmlElement node = FindEntry(section, entry, false);
            return node == null ? bDefault : string.Equals(node.InnerText, "yes", StringComparison.OrdinalIgnoreCase);
        }

        public void SetValue(string section, string entry, string value)
        {
            FindEntry(section, entry, true).InnerText = value;
            _changed = true;
        }

        public void SetValueAsBool(string section, string entry, bool bValue)
        {
            SetValue(section, entry, bValue ? "yes" : "no");
        }

        public void Dispose()
        {
            if (_changed)
                _document.Save(_fileName);
            _changed = false;
        }

        private XmlElement FindEntry(string section, string entry, bool create)
        {
            XmlElement sectionNode = FindChild(_document.DocumentElement, "section", section, create);
            return sectionNode == null ? null : FindChild(sectionNode, "entry", entry, create);
        }

        private XmlElement FindChild(XmlElement parent, string elementName, string name, bool create)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == elementName && element.GetAttribute("name") == name)
                    return element;
            }
            if (!create)
                return null;

            XmlElement child = _document.CreateElement(elementName);
            child.SetAttribute("name", name);
            parent.AppendChild(child);
            return child;
        }
    }

    /// <summary>
    /// MediaPortal's own configuration, MediaPortal.xml in the config folder.
    /// </summary>
    public class MPSettings : Settings
    {
        public MPSettings()
            : base(Configuration.Config.GetSubFolder(Configuration.Config.Dir.Config, "MediaPortal.xml"), true)
        {
        }
    }
}
