/*
 * Represents one menu layout folder: its full path, a lower-cased name taken from the last path
 * segment, and whether it is reserved. The reserved flag is read once, in the constructor, from
 * the folder's BasicHome.xml.
 */
using System.Xml;
using System.IO;
using PureVision_BasicHome_Editor.Utils;

namespace PureVision_BasicHome_Editor
{
    public class BHLayout
    {
        public string Name { get; set; }
        public bool Reserved { get; set; }
        public string FullPath { get; set; }

        public BHLayout(string path)
        {
            FullPath = path;
            // The name comes from the Utils ShortPath, so a folder path ending in MyMenu gives the
            // name "mymenu".
            Name = (new ShortPath(path)).ToString();

            GetReservedStatus();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Reads controls/settings/reserved under the root element. Only the exact text "yes" sets
        /// Reserved, and a missing node leaves it false.
        /// </summary>
        private void GetReservedStatus()
        {
            // load BasicHome.xml file
            XmlDocument doc = new XmlDocument();
            try
            {
                string file = Path.Combine(FullPath, "BasicHome.xml");

                // With no resolver, external DTDs and entities are not fetched while loading.
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.Load(file);

                // get the documentElement
                XmlElement root = doc.DocumentElement;

                // get the controls node
                if (root != null)
                {
                    XmlNode controlsNode = root.SelectSingleNode("controls");

                    if (controlsNode != null)
                    {
                        XmlNode settingsNode = controlsNode.SelectSingleNode("settings");
                        if (settingsNode != null)
                        {
                            XmlNode reservedNode = settingsNode.SelectSingleNode("reserved");
                            if (reservedNode != null)
                                Reserved = reservedNode.InnerText == "yes";
                        }
                    }
                }
            }
            catch
            {
                // A missing or unreadable BasicHome.xml marks the layout as reserved.
                Reserved = true;
            }
            finally
            {
                doc = null;
            }
        }
    }
}
