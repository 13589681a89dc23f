/*
 * Models one menu button: navigation IDs, the window it links to, its label and image file names,
 * and a sub-item list used by the hover list. Image names are resolved against the skin's Media
 * folder on each read, and labels are translated through GUILocalizeStrings, so App must load the
 * translations first. GetSupportedPlugins builds items from SupportedPlugins.xml in the layouts
 * folder. Items sort by localized label, and Clone produces an editable copy.
 */
using System.Xml;
using System.IO;
using MediaPortal.GUI.Library;
using System.Collections.Generic;
using PureVision_BasicHome_Editor.Utils;
using System;

namespace PureVision_BasicHome_Editor
{
    public class BHMainItem : IComparable<BHMainItem>, ICloneable
    {
        /// <summary>
        /// Backing field for Visible. Setting Visible to false also overwrites the label and
        /// images.
        /// </summary>
        private bool _visible;

        public int ID { get; set; }
        public int OnUp { get; set; }
        public int OnDown { get; set; }
        public int OnLeft { get; set; }
        public int OnRight { get; set; }
        public string HyperLink { get; set; }
        public string Label { get; set; }
        public string Backdrop { get; set; }
        public string NoFocusImage { get; set; }
        public string FocusImage { get; set; }
        public string HoverImage { get; set; }
        public int PosX { get; set; }
        public string InternalName { get; set; }

        /// <summary>
        /// Hiding an item turns it into a placeholder with the info images and the "(Empty)" label,
        /// a label that ItemEditorMain rejects. Setting it to true leaves every other field
        /// unchanged.
        /// </summary>
        public bool Visible
        {
            get{ return _visible;}
            set 
            { 
                if (!value)
                {
                    NoFocusImage = "tb-infonofocus.png";
                    FocusImage = "tb-infofocus.png";
                    Label = "(Empty)";
                }
                _visible = value;
            }
        }

        /// <summary>
        /// The focused ID is the button ID plus 9; for example, ID 101 gives 109.
        /// </summary>
        public int FocusedID { get { return ID + 9; } }
        public string FullNoFocusImage { get { return GetFullImagePath(NoFocusImage); } }
        public string FullFocusImage { get { return GetFullImagePath(FocusImage); } }
        public string FullHoverImage { get { return GetFullImagePath(HoverImage); } }
        public string FullBackdropImage { get { return GetFullImagePath(Backdrop); } }
        /// <summary>
        /// Works on a local copy because LocalizeLabel takes the string by ref, so Label itself
        /// keeps the untranslated text.
        /// </summary>
        public string LocalizedLabel { get { string label = Label; GUILocalizeStrings.LocalizeLabel(ref label); return label; } }

        // this is used in the hover list
        public List<BHMainItem> subItems;

        /// <summary>
        /// New items start hidden, so they carry the placeholder label and images until other
        /// values are assigned.
        /// </summary>
        public BHMainItem()
        {
            Visible = false;
        }

        public override string ToString()
        {
            return LocalizedLabel;
        }

        /// <summary>
        /// A bare or relative name is joined to App.MediaPath, so "home.png" becomes
        /// MediaPath\home.png, while a rooted path is used as given. The method returns an empty
        /// string when the file does not exist, so bindings get no image rather than a path that
        /// cannot load.
        /// </summary>
        private string GetFullImagePath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            string directory = Path.GetDirectoryName(fileName);
            if (string.IsNullOrEmpty(directory) || (!Path.IsPathRooted(directory)))
                fileName = Path.Combine(App.MediaPath, fileName);

            if (File.Exists(fileName))
                return fileName;

            return string.Empty;
        }

        public bool Enabled
        {
            // Looked up in MediaPortal's plugin settings by InternalName each time the property is
            // read.
            get { return Utils.Utils.IsPluginEnabled(InternalName); }
        }

        public string Name { get { return LocalizedLabel; } }

        /// <summary>
        /// Returns null when the file is missing or cannot be loaded. Otherwise it creates one item
        /// for each child element that has a label. The items stay hidden, because the constructor
        /// sets Visible to false, so an item whose button nodes are missing keeps the placeholder
        /// image names.
        /// </summary>
        public static List<BHMainItem> GetSupportedPlugins()
        {
            List<BHMainItem> plugins = new List<BHMainItem>();
            XmlDocument doc = new XmlDocument();
            string file = Path.Combine(MainWindow.LayoutsPath, "SupportedPlugins.xml");

            if (!File.Exists(file))
                return null;

            try
            {
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.Load(file);
                // get the documentElement
                XmlElement root = doc.DocumentElement;

                if (root != null)
                {
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (node != null)
                        {
                            BHMainItem item = new BHMainItem();
                            XmlNode valueNode;

                            valueNode = node.SelectSingleNode("name");
                            if (valueNode != null)
                                item.InternalName = valueNode.InnerText;

                            // The label is read early but applied last, because it decides whether
                            // the item is added at all.
                            XmlNode labelNode = node.SelectSingleNode("label");

                            valueNode = node.SelectSingleNode("hover");
                            if (valueNode != null)
                                item.HoverImage = valueNode.InnerText;

                            valueNode = node.SelectSingleNode("buttonFocus");
                            if (valueNode != null)
                                item.FocusImage = valueNode.InnerText;

                            valueNode = node.SelectSingleNode("buttonNoFocus");
                            if (valueNode != null)
                                item.NoFocusImage = valueNode.InnerText;

                            valueNode = node.SelectSingleNode("hyperlink");
                            if (valueNode != null)
                                item.HyperLink = valueNode.InnerText;

                            valueNode = node.SelectSingleNode("backdrop");
                            if (valueNode != null)
                                item.Backdrop = valueNode.InnerText;

                            // An element without a label is dropped, even when its other values
                            // were read.
                            if (labelNode != null)
                            {
                                item.Label = labelNode.InnerText;
                                plugins.Add(item);
                            }
                        }
                    }
                }

                return plugins;
            }
            catch (Exception) { }
            return null;
        }

        public int CompareTo(BHMainItem other)
        {
            // Uses culture-sensitive string comparison of the translated labels. The other item
            // must not be null, because its label is read directly.
            return this.LocalizedLabel.CompareTo(other.LocalizedLabel);
        }

        public object Clone()
        {
            BHMainItem item = new BHMainItem();

            // Visible is copied first, so the copied label and images are not replaced by
            // placeholders. subItems is shared with the original, not copied.
            item.Visible = Visible;
            item.Backdrop = Backdrop;
            item.FocusImage = FocusImage;
            item.HoverImage = HoverImage;
            item.HyperLink = HyperLink;
            item.ID = ID;
            item.InternalName = InternalName;
            item.Label = Label;
            item.NoFocusImage = NoFocusImage;
            item.PosX = PosX;
            item.OnUp = OnUp;
            item.OnDown = OnDown;
            item.OnLeft = OnLeft;
            item.OnRight = OnRight;
            item.subItems = subItems;
            return item;
        }
    }
}
