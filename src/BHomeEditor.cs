/*
 * Edits a home-screen layout of nine main slots, each holding eight sub slots, and writes it out
 * as a set of skin XML files. The constructor builds the fixed grid of BHMainItem objects, whose
 * IDs encode their position: main slots are 200, 210 … 280, and each slot's subs are its ID + 1 to
 * + 8. LoadXml then fills the grid from BasicHome.xml and from one BasicHomeButtons<ID>.xml per
 * visible slot. The two list views bind straight to _items and to the selected item's subItems,
 * and the move, edit and remove handlers change those objects in place, swapping IDs so each ID
 * keeps matching its position. SaveItems rebuilds every file from template.xml and links each
 * button's left, right, up and down targets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using PureVision_BasicHome_Editor.ItemEditor;

namespace PureVision_BasicHome_Editor
{
    public partial class BHomeEditor : UserControl
    {
        /// <summary>
        /// Written as the ondown target of a main button with no visible sub items, and of the last
        /// sub button in each column.
        /// </summary>
        private const int weatherID = 1111;
        /// <summary>
        /// This value and the four after it (except firstItemID) are compared with an item's
        /// HyperLink parsed as an integer, to sort main and sub items into the recently-added
        /// groups in SaveItems.
        /// </summary>
        private const int tvSeriesID = 9811;
        private const int movpicsID = 96742;
        private const int recordingsID = 603;
        private const int musicID = 501;
        private const int pictureID = 2;
        /// <summary>
        /// ID of the first main slot. It is written to the skin files as the one-character idPrefix
        /// instead, and LoadXml maps an id of "2" back to slot 0.
        /// </summary>
        private const int firstItemID = 200;

        /// <summary>
        /// Leading digit of every generated ID. LoadXml only accepts ids and conditions whose ID
        /// starts with this character.
        /// </summary>
        private readonly char idPrefix = '2';
        /// <summary>
        /// Number of main slots. Each main slot gets maxNumOfItems - 1 = 8 sub slots, and
        /// SwapMainItems relies on that count when it swaps sub IDs.
        /// </summary>
        private readonly int maxNumOfItems = 9;
        /// <summary>
        /// Digits in a generated ID. LoadXml cuts exactly this many characters after a condition
        /// prefix, uses the second digit as the main slot index and the last digit as the sub slot
        /// number.
        /// </summary>
        private readonly int idLength = 3;
        
        /// <summary>
        /// Compared against the lowercased visible text in LoadXml, so it must itself stay
        /// lowercase.
        /// </summary>
        private readonly string visibleConditionString = "control.isvisible(";
        /// <summary>
        /// Used by LoadXml to find hover conditions and by BuildRAVisibleCondition to build focus
        /// checks.
        /// </summary>
        private readonly string focusConditionString = "control.hasfocus(";
        /// <summary>
        /// Set in the constructor to 10^(idLength - 1) = 100, the place value of the prefix digit,
        /// so main IDs come out as 2 * 100 + i * 10.
        /// </summary>
        private int idLeft = 1;

        private BHLayout _layout;
        /// <summary>
        /// Always holds nine main items in position order, with index i holding ID 200 + 10 * i.
        /// buttonListView is bound directly to this list.
        /// </summary>
        private List<BHMainItem> _items;

        public BHomeEditor(BHLayout layout)
        {
            InitializeComponent();
            // Runs idLength - 1 = 2 times, so idLeft goes 1, 10, 100.
            for (int i = 1; i < idLength; i++)
            {
                idLeft *= 10;
            }
            _layout = layout;
            

            // The slots must exist before LoadXml runs, because it writes into _items by index.
            // The binding comes last so the list view shows the loaded values.
            InitializeItems();
            LoadXml();
            buttonListView.ItemsSource = _items;
        }


        /// <summary>
        /// Creates the nine main items with IDs 200, 210, …, 280. Under each it creates eight sub
        /// items numbered main ID + 1 to + 8; for example, slot 3 gets 230 with subs 231 to 238.
        /// Visibility and content are left at the BHMainItem defaults for LoadXml to fill.
        /// </summary>
        private void InitializeItems()
        {
            _items = new List<BHMainItem>();
            for (int i = 0; i < maxNumOfItems; i++)
            {
                BHMainItem item = new BHMainItem();
                item.ID = int.Parse(idPrefix.ToString()) * this.idLeft + i * 10;

                item.subItems = new List<BHMainItem>();
                for (int k = 1; k < maxNumOfItems; k++)
                {
                    BHMainItem subItem = new BHMainItem();
                    subItem.ID = item.ID + k;
                    item.subItems.Add(subItem);
                }
                _items.Add(item);
            }
        }

        /// <summary>
        /// Reads the saved layout in two passes. First, BasicHome.xml gives each main slot its
        /// backdrop, label, hyperlink and unfocused texture, and any slot with a button is marked
        /// visible. Second, each visible slot's BasicHomeButtons&lt;ID&gt;.xml supplies its focused
        /// texture, hover images and sub buttons. Slot indexes come from the digits of IDs found in
        /// the XML, so those IDs must keep the 2xy form that InitializeItems and SaveItems produce.
        /// </summary>
        private void LoadXml()
        {
            string path = Path.Combine(_layout.FullPath, "BasicHome.xml");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            xmlDoc.PreserveWhitespace = false;

            XmlElement root = xmlDoc.DocumentElement;
            XmlNode mainControls = root.SelectSingleNode("controls");
            // Only direct children of the controls element are examined in this pass; controls
            // nested deeper are not visited.
            foreach (XmlNode mainNode in mainControls.ChildNodes)
            {
                XmlNode control = mainNode.SelectSingleNode("type");
                if (control != null)
                {
                    if (control.InnerText == "image")
                    {
                        XmlAttribute imageStyle = mainNode.Attributes["Style"];
                        if (imageStyle != null)
                        {
                            
                            // Backdrops are recognised by their style, and their slot is read from
                            // the visible condition. For example, "control.isvisible(230)" gives
                            // idNew "230" and slot index 3.
                            if (imageStyle.InnerText == "BasicHomeBackdrop")
                            {
                                XmlNode visibleControl = mainNode.SelectSingleNode("visible");
                                if (visibleControl != null)
                                {
                                    string visible = visibleControl.InnerText.ToLowerInvariant();
                                    
                                    // The text must be longer than the prefix plus three digits
                                    // (more than 21 characters) before three characters are cut
                                    // after the prefix.
                                    if (visible.Length > visibleConditionString.Length + idLength)
                                    {
                                        if (visible.StartsWith(this.visibleConditionString))
                                        {
                                            string idNew = visible.Substring(visible.IndexOf(this.visibleConditionString) + visibleConditionString.Length, idLength);
                                            if (idNew[0] == this.idPrefix)
                                            {
                                                // Only the second digit selects the slot; the third
                                                // digit is not checked here.
                                                int id = int.Parse(idNew[1].ToString());
                                                XmlNode tNode = mainNode.SelectSingleNode("texture");
                                                _items[id].Backdrop = tNode.InnerText;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (control.InnerText == "button")
                    {
                        // Main buttons carry their slot directly in their id, so "240" gives slot
                        // 4.
                        XmlNode id = mainNode.SelectSingleNode("id");
                        if (id != null)
                        {
                            if ((id.InnerText.Length == idLength) && (id.InnerText[0] == idPrefix))
                            {
                                int mainId = int.Parse(id.InnerText[1].ToString());
                                BHMainItem theItem = _items[mainId];
                                theItem.Visible = true;
                                foreach (XmlNode childNode in mainNode.ChildNodes)
                                {
                                    if (childNode.Name == "hyperlink")
                                    {
                                        theItem.HyperLink = childNode.InnerText;
                                    }
                                    else if (childNode.Name == "textureNoFocus")
                                    {
                                        theItem.NoFocusImage = childNode.InnerText;
                                    }
                                }
                            }
                            else if (id.InnerText.Length == 1 && id.InnerText[0] == idPrefix)
                            {
                                // SaveItems writes the ID-200 button with id "2", so a
                                // one-character id equal to the prefix maps back to slot 0.
                                int mainId = 0;
                                BHMainItem theItem = _items[mainId];
                                theItem.Visible = true;
                                foreach (XmlNode childNode in mainNode.ChildNodes)
                                {
                                    if (childNode.Name == "hyperlink")
                                    {
                                        theItem.HyperLink = childNode.InnerText;
                                    }
                                    else if (childNode.Name == "textureNoFocus")
                                    {
                                        theItem.NoFocusImage = childNode.InnerText;
                                    }
                                }
                            }
                        }
                    }
                    else if (control.InnerText == "label")
                    {
                        XmlAttribute imageStyle = mainNode.Attributes["Style"];
                        if (imageStyle != null)
                        {
                            // Labels are matched by style and use the same visible-condition
                            // parsing as backdrops, filling Label instead of Backdrop.
                            if (imageStyle.InnerText == "BasicHomeLabel")
                            {
                                XmlNode visibleControl = mainNode.SelectSingleNode("visible");
                                if (visibleControl != null)
                                {
                                    string visible = visibleControl.InnerText.ToLowerInvariant();
                                    if (visible.Length > visibleConditionString.Length + idLength)
                                    {
                                        if (visible.StartsWith(this.visibleConditionString))
                                        {
                                            string idNew = visible.Substring(visible.IndexOf(this.visibleConditionString) + visibleConditionString.Length, idLength);
                                            if (idNew[0] == this.idPrefix)
                                            {
                                                int id = int.Parse(idNew[1].ToString());
                                                XmlNode tNode = mainNode.SelectSingleNode("label");
                                                _items[id].Label = tNode.InnerText;
                                            }
                                        }
                                    }
                                    else if ( visible.Length > visibleConditionString.Length)
                                    {
                                        if (visible.StartsWith(this.visibleConditionString))
                                        {
                                            // Conditions of 19 to 21 characters, such as
                                            // "control.isvisible(2)", name the first slot by its
                                            // one-character id; only the single character after
                                            // the prefix is checked.
                                            string idNew = visible.Substring(visible.IndexOf(this.visibleConditionString) + visibleConditionString.Length, 1);
                                            if (idNew[0] == this.idPrefix)
                                            {
                                                int id = 0;
                                                XmlNode tNode = mainNode.SelectSingleNode("label");
                                                _items[id].Label = tNode.InnerText;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Second pass. A visible slot whose buttons file is missing is hidden again, so
            // SaveItems will not write it.
            foreach (BHMainItem item in _items)
            {
                if (item.Visible)
                {
                    path = Path.Combine(_layout.FullPath, "BasicHomeButtons" + item.ID.ToString() + ".xml");
                    if (!File.Exists(path))
                    {
                        item.Visible = false;
                        continue;
                    }

                    xmlDoc = new XmlDocument();
                    xmlDoc.Load(path);
                    xmlDoc.PreserveWhitespace = false;

                    root = xmlDoc.DocumentElement;
                    mainControls = root.SelectSingleNode("controls");
                    foreach (XmlNode mainNode in mainControls.ChildNodes)
                    {
                        XmlNode control = mainNode.SelectSingleNode("type");
                        if (control != null)
                        {
                            if (control.InnerText == "image")
                            {
                                XmlNode idNode = mainNode.SelectSingleNode("id");
                                int id;
                                if (idNode != null && int.TryParse(idNode.InnerText, out id))
                                {
                                    // The image whose id equals the slot's FocusedID supplies the
                                    // focused texture. If it has no texture element, the whole
                                    // slot is hidden.
                                    if (id == item.FocusedID)
                                    {
                                        XmlNode tNode = mainNode.SelectSingleNode("texture");
                                        if (tNode == null)
                                        {
                                            item.Visible = false;
                                        }
                                        else
                                        {
                                            item.FocusImage = tNode.InnerText;
                                        }
                                    }
                                    else if (id == 1)
                                    {
                                        // Images with id 1 and style BasicHomeHover are hover
                                        // textures, with the sub slot read from a hasfocus
                                        // condition. For example, "control.hasfocus(213)" in the
                                        // file of slot 210 sets subItems[3 - 1] = subItems[2],
                                        // provided 213 lies between 210 and FocusedID.
                                        XmlAttribute imageStyle = mainNode.Attributes["Style"];
                                        if (imageStyle != null)
                                        {
                                            if (imageStyle.InnerText == "BasicHomeHover")
                                            {
                                                XmlNode visibleControl = mainNode.SelectSingleNode("visible");
                                                if (visibleControl != null)
                                                {
                                                    string visible = visibleControl.InnerText.ToLowerInvariant();
                                                    if (visible.Length > this.focusConditionString.Length + idLength)
                                                    {
                                                        if (visible.StartsWith(this.focusConditionString))
                                                        {
                                                            string idNew = visible.Substring(visible.IndexOf(this.focusConditionString) + this.focusConditionString.Length, idLength);
                                                            if (idNew[0] == this.idPrefix)
                                                            {
                                                                id = int.Parse(idNew);
                                                                // The range check keeps only IDs that lie between
                                                                // this slot's main ID and its FocusedID, that is,
                                                                // IDs belonging to its own sub items.
                                                                if (id > item.ID && id < item.FocusedID)
                                                                {
                                                                    XmlNode tNode = mainNode.SelectSingleNode("texture");
                                                                    item.subItems[int.Parse(idNew[idLength - 1].ToString()) - 1].HoverImage = tNode.InnerText;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (control.InnerText == "group")
                            {
                                // Sub buttons sit inside a group control. Each child with style
                                // BasicHomeButton is mapped by the last digit of its id, so id 245
                                // goes to subItems[4].
                                foreach (XmlNode groupNode in mainNode.ChildNodes)
                                {
                                    XmlAttribute imageStyle = groupNode.Attributes["Style"];
                                    if (imageStyle != null)
                                    {
                                        if (imageStyle.InnerText == "BasicHomeButton")
                                        {
                                            XmlNode id = groupNode.SelectSingleNode("id");
                                            if (id != null)
                                            {
                                                int idParsed = int.Parse(id.InnerText);
                                                if (idParsed > item.ID && idParsed < item.FocusedID)
                                                {
                                                    int subIndex = int.Parse(id.InnerText[idLength - 1].ToString()) - 1;
                                                    XmlNode label = groupNode.SelectSingleNode("label");
                                                    // A missing or empty label hides the sub slot, and a
                                                    // labelled one is shown. Sub slots with no matching
                                                    // button are not touched and keep whatever state
                                                    // they already had.
                                                    if (label == null || string.IsNullOrEmpty(label.InnerText))
                                                    {
                                                        item.subItems[subIndex].Visible = false;
                                                    }
                                                    else
                                                    {
                                                        item.subItems[subIndex].Label = label.InnerText;
                                                        item.subItems[subIndex].Visible = true;
                                                    }

                                                    XmlNode hyperlink = groupNode.SelectSingleNode("hyperlink");
                                                    if (hyperlink != null)
                                                    {
                                                        item.subItems[subIndex].HyperLink = hyperlink.InnerText;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes BasicHome.xml, one BasicHomeButtons&lt;ID&gt;.xml per visible main item, the
        /// recently-added file and common.rss.xml into layout.FullPath, all built from
        /// template.xml. Hidden main items and hidden sub items are left out; with no visible main
        /// item the layout is saved without buttons.
        /// </summary>
        internal void SaveItems(BHLayout layout)
        {
            // Collects clones of the visible main items in list order. Each clone's hidden sub
            // items are removed from its sub list, so only visible entries are numbered and linked
            // below.
            List<BHMainItem> items = new List<BHMainItem>();

            foreach (BHMainItem item in _items)
            {
                if (item.Visible)
                {
                    BHMainItem newItem = item.Clone() as BHMainItem;
                    // Loops over an array copy, because removing from the list while enumerating
                    // that same list would throw.
                    BHMainItem[] subItemsCopy = new BHMainItem[newItem.subItems.Count];
                    newItem.subItems.CopyTo(subItemsCopy);
                    foreach (BHMainItem theItem in subItemsCopy)
                    {
                        if (!theItem.Visible)
                        {
                            newItem.subItems.Remove(theItem);
                        }
                    }
                    items.Add(newItem);
                }
            }


            // The first visible button is written with the id "2" when it has ID 200, otherwise
            // with its ID; with no visible button it is "2".
            int firstID = items.Count > 0 && items[0].ID != firstItemID ? items[0].ID : int.Parse(idPrefix.ToString());

            // OnLeft and OnRight
            for (int i = 0; i < items.Count; i++)
            {
                // Builds horizontal navigation as a ring over the visible buttons. For example,
                // visible IDs 200, 220 and 250 are written as ids 2, 220 and 250, with left
                // targets 250, 2, 220 and right targets 220, 250, 2.
                BHMainItem theItem = items[i];
                if (i == 0)
                {
                    // The first button's left target wraps to the last visible button; with a
                    // single button that is its own ID.
                    theItem.OnLeft = items[items.Count - 1].ID;
                }
                else if (i == 1)
                {
                    // The second button's left target uses firstID, because the first button may
                    // be written as "2" rather than as its ID.
                    theItem.OnLeft = firstID;
                }
                else
                {
                    theItem.OnLeft = items[i - 1].ID;
                }

                // Right of the last button wraps to the first visible button.
                if (i == items.Count - 1)
                {
                    theItem.OnRight = firstID;
                }
                else
                {
                    theItem.OnRight = items[i + 1].ID;
                }

                // A main button's down target is its first visible sub item.
                if (theItem.subItems.Count > 0)
                {
                    theItem.OnDown = theItem.subItems[0].ID;
                }
                else
                {
                    // weatherID is used when there are no sub items, and as the down target of
                    // the last sub item.
                    theItem.OnDown = weatherID;
                }

                for (int k = 0; k < theItem.subItems.Count; k++)
                {
                    BHMainItem theSubItem = theItem.subItems[k];
                    if (k == 0)
                    {
                        // The first sub item of the first visible main item points up at that
                        // button's written id; all others point up at their own main ID.
                        if (i == 0)
                        {
                            theSubItem.OnUp = firstID;
                        }
                        else
                        {
                            theSubItem.OnUp = theItem.ID;
                        }
                    }
                    else
                    {
                        // Sub items form a vertical chain: each points up to the previous sub item
                        // and down to the next, and the last one points down to weatherID.
                        theSubItem.OnUp = theItem.subItems[k - 1].ID;
                    }

                    if (k == theItem.subItems.Count - 1)
                    {
                        theSubItem.OnDown = weatherID;
                    }
                    else
                    {
                        theSubItem.OnDown = theItem.subItems[k + 1].ID;
                    }
                }
            }


            // The target folder is emptied of its files before anything is written; subdirectories
            // are left alone. The imports step relies on this, because it lists every file then in
            // the folder.
            string directoryPath = layout.FullPath;
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            else
            {
                foreach (string file in Directory.GetFiles(directoryPath))
                {
                    File.Delete(file);
                }
            }

            string path = Path.Combine(directoryPath, "BasicHome.xml");
            XmlDocument newDoc = new XmlDocument();

            XmlDocument skeletonDoc = new XmlDocument();
            skeletonDoc.PreserveWhitespace = false;
            // All output is built from sections of template.xml in the shared layouts folder.
            // Nothing below checks these SelectSingleNode results for null, so the sections are
            // expected to exist.
            skeletonDoc.Load(Path.Combine(MainWindow.LayoutsPath, "template.xml"));
            XmlNode outerWindow = skeletonDoc.DocumentElement.SelectSingleNode("skeletonMain/outer/window");
            XmlNode buttonsSkeleton = skeletonDoc.DocumentElement.SelectSingleNode("skeletonMain/menubuttons");
            XmlNode labelsSkeleton = skeletonDoc.DocumentElement.SelectSingleNode("skeletonMain/labels");
            XmlNode static1Skeleton = skeletonDoc.DocumentElement.SelectSingleNode("skeletonMain/static1");
            XmlNode static2Skeleton = skeletonDoc.DocumentElement.SelectSingleNode("skeletonMain/static2");
            XmlNode imports = skeletonDoc.DocumentElement.SelectSingleNode("skeletonMain/imports");

            // The sections are imported into newDoc, filled while the items are processed, and
            // only copied into the controls element at the end.
            XmlNode root = newDoc.ImportNode(outerWindow, true);
            XmlNode buttonsSkeletonNew = newDoc.ImportNode(buttonsSkeleton, true);
            XmlNode labelsSkeletonNew = newDoc.ImportNode(labelsSkeleton, true);
            XmlNode static1SkeletonNew = newDoc.ImportNode(static1Skeleton, true);
            XmlNode static2SkeletonNew = newDoc.ImportNode(static2Skeleton, true);
            XmlNode importsNew = newDoc.ImportNode(imports, true);

            newDoc.AppendChild(root);
            root = newDoc.DocumentElement;

            // With no visible items, the template's own defaultcontrol text is kept.
            if (items.Count > 0)
            {
                root.SelectSingleNode("defaultcontrol").InnerText = firstID.ToString();
            }

            XmlNode rootControls = root.SelectSingleNode("controls");

            // Button x positions step across the screen. With posX 100 and stepX 150, the third
            // visible button (counter 2) gets 400, and its focused button in the sub file gets the
            // same value.
            int posX = int.Parse(skeletonDoc.DocumentElement.SelectSingleNode("values/posX").InnerText);
            int stepX = int.Parse(skeletonDoc.DocumentElement.SelectSingleNode("values/stepX").InnerText);
            int counter = 0;
            foreach (BHMainItem item in items)
            {
                // Main items on top
                XmlNode template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/unfocusedbutton/control");
                XmlNode control = newDoc.ImportNode(template, true);
                if (item.ID == firstItemID)
                {
                    control.SelectSingleNode("id").InnerText = this.idPrefix.ToString();
                }
                else
                {
                    control.SelectSingleNode("id").InnerText = item.ID.ToString();
                }

                control.SelectSingleNode("hyperlink").InnerText = item.HyperLink;
                control.SelectSingleNode("textureNoFocus").InnerText = item.NoFocusImage;

                control.SelectSingleNode("onleft").InnerText = item.OnLeft.ToString();
                control.SelectSingleNode("onright").InnerText = item.OnRight.ToString();
                control.SelectSingleNode("ondown").InnerText = item.OnDown.ToString();
                control.SelectSingleNode("posX").InnerText = (posX + stepX * counter).ToString();

                XmlNode description = control.SelectSingleNode("description");
                // The template's description text is kept, with the item's localized label
                // prefixed to it.
                description.InnerText = item.LocalizedLabel + " " + description.InnerText;

                buttonsSkeletonNew.AppendChild(control);

                // Label
                template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/buttonlabel/control");
                control = newDoc.ImportNode(template, true);
                control.SelectSingleNode("label").InnerText = item.Label;

                description = control.SelectSingleNode("description");
                description.InnerText = item.LocalizedLabel + " " + description.InnerText;

                XmlNode visibleCondition = control.SelectSingleNode("visible");
                // The "xyz" placeholder in the label's visible text becomes the slot's FocusedID.
                // The backdrop below gets the same substitution.
                visibleCondition.InnerText = visibleCondition.InnerText.Replace("xyz", item.FocusedID.ToString());

                labelsSkeletonNew.AppendChild(control);
                template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/backdrop/control");
                control = newDoc.ImportNode(template, true);
                control.SelectSingleNode("texture").InnerText = item.Backdrop;
                visibleCondition = control.SelectSingleNode("visible");
                visibleCondition.InnerText = visibleCondition.InnerText.Replace("xyz", item.FocusedID.ToString());

                // Each backdrop is inserted before the second child of controls. Backdrops
                // therefore follow the template's first control and end up in reverse item order.
                rootControls.InsertBefore(control, rootControls.ChildNodes[1]);


                // Sub items
                string filePath = Path.Combine(directoryPath, "BasicHomeButtons" + item.ID.ToString() + ".xml");
                // Each visible main item gets its own file named by its ID, which is what LoadXml
                // reads back. The ID-200 button, although written as "2", still gets
                // BasicHomeButtons200.xml.
                XmlDocument newBHomeDoc = new XmlDocument();
                XmlNode outerWindowSub = skeletonDoc.DocumentElement.SelectSingleNode("skeletonSub/outer/window");
                XmlNode rootSub = newBHomeDoc.ImportNode(outerWindowSub, true);
                newBHomeDoc.AppendChild(rootSub);

                rootSub = newBHomeDoc.DocumentElement;
                XmlNode rootControlsSub = rootSub.SelectSingleNode("controls");

                template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/focusedbutton/control");
                control = newBHomeDoc.ImportNode(template, true);
                control.SelectSingleNode("id").InnerText = item.FocusedID.ToString();
                control.SelectSingleNode("posX").InnerText = (posX + stepX * counter).ToString();
                control.SelectSingleNode("texture").InnerText = item.FocusImage;

                description = control.SelectSingleNode("description");
                description.InnerText = item.LocalizedLabel + " " + description.InnerText;

                visibleCondition = control.SelectSingleNode("visible");
                string visibleConditionNew = visibleCondition.InnerText;
                // In the focused button's visible text, "abc" becomes the unfocused button's
                // written id and, when sub items exist, "xyz" becomes the first sub item's ID.
                if (item.ID == firstItemID)
                {
                    visibleConditionNew = visibleConditionNew.Replace("abc", this.idPrefix.ToString());
                }
                else
                {
                    visibleConditionNew = visibleConditionNew.Replace("abc", item.ID.ToString());
                }

                // No subitems
                if (item.subItems.Count == 0)
                {
                    // Without sub items, the visible text is cut at its first '|', which drops the
                    // part of the template that refers to a sub item.
                    visibleConditionNew = visibleConditionNew.Remove(visibleConditionNew.IndexOf('|'));
                }
                else
                {
                    visibleConditionNew = visibleConditionNew.Replace("xyz", item.subItems[0].ID.ToString());
                }

                // Appends a negated visibility check for the FocusedID of every other saved item;
                // with three visible items, each file gets two "+!control.isVisible(...)" terms.
                // Items are told apart by reference, and the clones are distinct objects.
                string additionalsRaw = "+!control.isVisible(xyz)";
                StringBuilder sb = new StringBuilder();
                foreach (BHMainItem theItem in items)
                {
                    if (theItem != item)
                    {
                        string s = additionalsRaw.Replace("xyz", theItem.FocusedID.ToString());
                        sb.Append(s);
                    }
                }
                visibleConditionNew += sb.ToString();

                visibleCondition.InnerText = visibleConditionNew;


                rootControlsSub.AppendChild(control);

                if (item.subItems != null && item.subItems.Count > 0)
                {
                    template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/SubBG/control");
                    control = newBHomeDoc.ImportNode(template, true);

                    XmlNode heightNode = control.SelectSingleNode("height");
                    int height = int.Parse(heightNode.InnerText);
                    // The background height scales with the number of rows, counting the main
                    // button plus its subs. For example, template height 40 with three sub items
                    // gives 40 * 4 = 160.
                    height *= item.subItems.Count + 1;
                    heightNode.InnerText = height.ToString();



                    visibleCondition = control.SelectSingleNode("visible");
                    visibleCondition.InnerText = visibleCondition.InnerText.Replace("xyz", item.FocusedID.ToString());

                    rootControlsSub.AppendChild(control);

                    XmlNode subTemplate = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/SubGroup/control");
                    XmlNode subGroup = newBHomeDoc.ImportNode(subTemplate, true);

                    // Hover images are collected in the imported hovers node and copied in after
                    // the sub group, so they follow it in the controls list.
                    XmlNode hoverSkeleton = skeletonDoc.DocumentElement.SelectSingleNode("skeletonSub/hovers");
                    XmlNode hovers = newBHomeDoc.ImportNode(hoverSkeleton, true);



                    visibleCondition = subGroup.SelectSingleNode("visible");
                    visibleCondition.InnerText = visibleCondition.InnerText.Replace("xyz", item.FocusedID.ToString());


                    foreach (BHMainItem subItem in item.subItems)
                    {
                        template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/SubButton/control");
                        control = newBHomeDoc.ImportNode(template, true);
                        control.SelectSingleNode("id").InnerText = subItem.ID.ToString();
                        control.SelectSingleNode("hyperlink").InnerText = subItem.HyperLink.ToString();
                        control.SelectSingleNode("label").InnerText = subItem.Label.ToString();
                        // Left from any sub button goes back to the main button, using that
                        // button's written id.
                        control.SelectSingleNode("onleft").InnerText = item.ID != firstItemID ? item.ID.ToString() : this.idPrefix.ToString();
                        control.SelectSingleNode("onup").InnerText = subItem.OnUp.ToString();
                        control.SelectSingleNode("ondown").InnerText = subItem.OnDown.ToString();

                        description = control.SelectSingleNode("description");
                        description.InnerText = subItem.LocalizedLabel + " " + description.InnerText;
                        subGroup.AppendChild(control);

                        template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/hovercontrol/control");
                        control = newBHomeDoc.ImportNode(template, true);
                        control.SelectSingleNode("texture").InnerText = subItem.HoverImage;
                        visibleCondition = control.SelectSingleNode("visible");
                        visibleCondition.InnerText = visibleCondition.InnerText.Replace("xyz", subItem.ID.ToString());

                        hovers.AppendChild(control);
                    }

                    rootControlsSub.AppendChild(subGroup);
                    AppendChildNodes(rootControlsSub, hovers);
                }

                template = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/hoverimage/control");
                control = newBHomeDoc.ImportNode(template, true);
                visibleCondition = control.SelectSingleNode("visible");
                // The hover image's visible text gets one "|control.hasfocus(ID)" per sub item.
                // For example, subs 211 and 212 append
                // "|control.hasfocus(211)|control.hasfocus(212)".
                visibleConditionNew = "|control.hasfocus(xyz)";
                if (item.subItems.Count > 0)
                {
                    sb = new StringBuilder();
                    foreach (BHMainItem theItem in item.subItems)
                    {
                        string s = visibleConditionNew.Replace("xyz", theItem.ID.ToString());
                        sb.Append(s);
                    }
                    visibleCondition.InnerText += sb.ToString();
                }

                rootControlsSub.AppendChild(control);
                // The sub file is saved at once, because the folder listing in the imports step
                // only finds files already on disk.
                newBHomeDoc.Save(filePath);

                counter++;
            }

            // Imports
            foreach (string file in Directory.GetFiles(directoryPath))
            {
                // The folder was emptied earlier, and BasicHome.xml, the recently-added file and
                // common.rss.xml are saved later. So this listing yields the BasicHomeButtons
                // files written above, and each one gets an import element holding its file name.
                if (file == path)
                {
                    continue;
                }

                XmlElement imp = newDoc.CreateElement("import");
                imp.InnerText = Path.GetFileName(file);
                importsNew.AppendChild(imp);
            }


            // Recently Added
            List<BHMainItem> picts = new List<BHMainItem>();
            List<BHMainItem> movpics = new List<BHMainItem>();
            List<BHMainItem> music = new List<BHMainItem>();
            List<BHMainItem> shows = new List<BHMainItem>();
            List<BHMainItem> recs = new List<BHMainItem>();
            // Main and sub items whose hyperlink parses to one of the five IDs are grouped; all
            // other hyperlinks are skipped.
            foreach (BHMainItem item in items)
            {
                int id = 0;
                if (int.TryParse(item.HyperLink, out id))
                {
                    switch (id)
                    {
                        case BHomeEditor.pictureID:
                            picts.Add(item);
                            break;
                        case BHomeEditor.movpicsID:
                            movpics.Add(item);
                            break;
                        case BHomeEditor.musicID:
                            music.Add(item);
                            break;
                        case BHomeEditor.recordingsID:
                            recs.Add(item);
                            break;
                        case BHomeEditor.tvSeriesID:
                            shows.Add(item);
                            break;
                    }
                }

                if (item.subItems != null)
                {
                    foreach (BHMainItem subItem in item.subItems)
                    {
                        if (int.TryParse(subItem.HyperLink, out id))
                        {
                            switch (id)
                            {
                                case BHomeEditor.pictureID:
                                    picts.Add(subItem);
                                    break;
                                case BHomeEditor.movpicsID:
                                    movpics.Add(subItem);
                                    break;
                                case BHomeEditor.musicID:
                                    music.Add(subItem);
                                    break;
                                case BHomeEditor.recordingsID:
                                    recs.Add(subItem);
                                    break;
                                case BHomeEditor.tvSeriesID:
                                    shows.Add(subItem);
                                    break;
                            }
                        }
                    }
                }
            }

            string pathRA = Path.Combine(directoryPath, "BasicHomeInfoRecentlyAdded.xml");
            XmlDocument newDocRA = new XmlDocument();
            XmlNode skeletonRA = skeletonDoc.DocumentElement.SelectSingleNode("skeletonRA/window");
            XmlNode rootRA = newDocRA.ImportNode(skeletonRA, true);
            newDocRA.AppendChild(rootRA);
            rootRA = newDocRA.DocumentElement;

            string visiblePictures = skeletonDoc.DocumentElement.SelectSingleNode("values/visiblepictures").InnerText;
            string visibleMovPics = skeletonDoc.DocumentElement.SelectSingleNode("values/visiblemovpics").InnerText;
            string visibleRecordings = skeletonDoc.DocumentElement.SelectSingleNode("values/visiblerecordings").InnerText;
            string visibleTVSeries = skeletonDoc.DocumentElement.SelectSingleNode("values/visibletvseries").InnerText;
            string visibleMusic = skeletonDoc.DocumentElement.SelectSingleNode("values/visiblemusic").InnerText;
            XmlNode controls = rootRA.SelectSingleNode("controls");
            // In the recently-added skeleton, each control's visible text is a keyword. It is
            // replaced by a condition from BuildRAVisibleCondition, or by "no" when no item links
            // to that group.
            foreach (XmlNode imageNode in controls.ChildNodes)
            {
                XmlNode visibleNode = imageNode.SelectSingleNode("visible");
                if (visibleNode != null)
                {
                    switch (visibleNode.InnerText)
                    {
                        case "pictures":
                            visibleNode.InnerText = this.BuildRAVisibleCondition(picts, visiblePictures);
                            break;
                        case "movpics":
                            visibleNode.InnerText = this.BuildRAVisibleCondition(movpics, visibleMovPics);
                            break;
                        case "music":
                            visibleNode.InnerText = this.BuildRAVisibleCondition(music, visibleMusic);
                            break;
                        case "tvrecordings":
                            visibleNode.InnerText = this.BuildRAVisibleCondition(recs, visibleRecordings);
                            break;
                        case "tvseries":
                            visibleNode.InnerText = this.BuildRAVisibleCondition(shows, visibleTVSeries);
                            break;
                        // The "all" control combines the movpics, music, recordings and TV series
                        // conditions, but not pictures. Each is wrapped in brackets and they are
                        // joined by '|', as in "[A]|[B]". Groups that returned "no" are skipped,
                        // and if none remain the text becomes "no".
                        case "all":
                            string[] visibilityConditions = new string[] { visibleMovPics, visibleMusic, visibleRecordings, visibleTVSeries };
                            List<BHMainItem>[] itemsLists = new List<BHMainItem>[]{ movpics, music, recs, shows};

                            StringBuilder sb = new StringBuilder();
                            bool isFirst = true;
                            for (int k = 0; k<visibilityConditions.Length;k++)
                            {
                                string visibilityCondition = this.BuildRAVisibleCondition(itemsLists[k], visibilityConditions[k]);
                                if (visibilityCondition != "no")
                                {
                                    if (!isFirst)
                                    {
                                        sb.Append("|[" + visibilityCondition + "]");
                                    }
                                    else
                                    {
                                        sb.Append("[" + visibilityCondition + "]");
                                    }
                                    isFirst = false;
                                }
                            }

                            visibleNode.InnerText = sb.ToString();
                            if (string.IsNullOrEmpty(visibleNode.InnerText))
                            {
                                visibleNode.InnerText = "no";
                            }
                            break;
                    }

                    // Text that still starts with "movpics" after the switch has every occurrence
                    // of that word replaced by the movpics condition.
                    if (visibleNode.InnerText.StartsWith("movpics"))
                    {
                        visibleNode.InnerText = visibleNode.InnerText.Replace("movpics", this.BuildRAVisibleCondition(movpics, visibleMovPics));
                    }
                }

            }

            // The recently-added file gets its import element here, because it did not exist yet
            // when the folder was listed.
            XmlElement impRA = newDoc.CreateElement("import");
            impRA.InnerText = "BasicHomeInfoRecentlyAdded.xml";
            importsNew.AppendChild(impRA);
            newDocRA.Save(pathRA);



            // Common RSS
            string pathRSS = Path.Combine(directoryPath, "common.rss.xml");
            XmlDocument newDocRss = new XmlDocument();
            XmlNode skeletonRss = skeletonDoc.DocumentElement.SelectSingleNode("skeletonrss/window");
            XmlNode rootRss = newDocRss.ImportNode(skeletonRss, true);
            newDocRss.AppendChild(rootRss);
            rootRss = newDocRss.DocumentElement;
            XmlNode rssControls = rootRss.SelectSingleNode("controls");
            XmlNode rssTemplate = skeletonDoc.DocumentElement.SelectSingleNode("controltemplates/rsscontrol/control");
            XmlNode rssControl = newDocRss.ImportNode(rssTemplate, true);

            // Both the up and down targets of the RSS control point to the first button's written
            // id.
            XmlNode upNode = rssControl.SelectSingleNode("onup");
            upNode.InnerText = firstID.ToString();

            XmlNode downNode = rssControl.SelectSingleNode("ondown");
            downNode.InnerText = firstID.ToString();

            rssControls.AppendChild(rssControl);
            newDocRss.Save(pathRSS);



            // Append skeletons with added main items
            AppendChildNodes(rootControls, buttonsSkeletonNew);
            // After the buttons section, the labels, static1, imports and static2 sections are
            // copied in, in that order, each after the children controls already holds, including
            // the backdrops.
            AppendChildNodes(rootControls, labelsSkeletonNew);
            AppendChildNodes(rootControls, static1SkeletonNew);
            AppendChildNodes(rootControls, importsNew);
            AppendChildNodes(rootControls, static2SkeletonNew);


            // BasicHome.xml is saved last; the imports loop also skips its path, so it never
            // imports itself.
            newDoc.Save(path);
        }

        /// <summary>
        /// Appends a deep copy of each child of childNode to pNode. childNode is left unchanged, so
        /// the index loop stays valid. Both nodes must belong to the same XmlDocument, because the
        /// clones are appended without being imported.
        /// </summary>
        private void AppendChildNodes(XmlNode pNode, XmlNode childNode)
        {
            if (childNode.HasChildNodes)
            {
                for (int i = 0; i < childNode.ChildNodes.Count; i++)
                {
                    pNode.AppendChild(childNode.ChildNodes[i].Clone());
                }
            }
        }

        /// <summary>
        /// Returns "no" for an empty list. Otherwise it returns the base condition and the focus
        /// checks of all listed items, e.g. base "X" with IDs 210 and 223 gives
        /// "X+[control.hasfocus(210)|control.hasfocus(223)]". The ID-200 button is checked under
        /// the id "2" it is saved under.
        /// </summary>
        private string BuildRAVisibleCondition(List<BHMainItem> items, string visibleCondition)
        {
            // The literal "no" is also the value the "all" case in SaveItems tests for when
            // deciding which groups to leave out.
            string condition = "no";
            if (items.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                bool isFirst = true;
                string focusCondition = string.Empty;
                foreach (BHMainItem item in items)
                {
                    focusCondition = this.focusConditionString + (item.ID != firstItemID ? item.ID.ToString() : this.idPrefix.ToString()) + ")";
                    if (!isFirst)
                    {
                        sb.Append("|" + focusCondition);
                    }
                    else
                    {
                        sb.Append(focusCondition);
                    }

                    isFirst = false;
                }

                condition = visibleCondition + "+[" + sb.ToString() + "]";
            }

            return condition;
        }

        /// <summary>
        /// Sets the toolbar buttons from both lists' selections. Remove is enabled only for a
        /// visible selected item, left/up only when the selection is not the first row, right/down
        /// only when a row is selected and is not the last, and edit whenever a row is selected.
        /// The move handlers rely on this to keep their indexes in range.
        /// </summary>
        private void UpdateButtonStates()
        {
            BHMainItem item = buttonListView.SelectedItem as BHMainItem;
            int index = buttonListView.SelectedIndex;
            if (item != null)
            {
                removeMainButton.IsEnabled = item.Visible;
            }
            else
            {
                removeMainButton.IsEnabled = false;
            }

            leftButton.IsEnabled = index > 0;
            rightButton.IsEnabled = index > -1 && (index < buttonListView.Items.Count - 1);
            editMainButton.IsEnabled = index >= 0;

            item = labelListView.SelectedItem as BHMainItem;
            index = labelListView.SelectedIndex;
            if (item != null)
            {
                removeSubButton.IsEnabled = item.Visible;
            }
            else
            {
                removeSubButton.IsEnabled = false;
            }

            upButton.IsEnabled = index > 0;
            downButton.IsEnabled = index > -1 && (index < labelListView.Items.Count - 1);
            editSubButton.IsEnabled = index >= 0;
        }


        /// <summary>
        /// Swaps two main items' positions in _items and exchanges their IDs and their sub items'
        /// IDs, so IDs stay tied to position. For example, moving slot 1 (210) left makes it 200
        /// with subs 201 to 208, and the former 200 becomes 210 with subs 211 to 218. The sub loop
        /// expects both items to still hold eight sub items.
        /// </summary>
        private void SwapMainItems(BHMainItem item1, BHMainItem item2, int prevIndex, int newIndex)
        {
            if (item1 == null || item2 == null)
            {
                return;
            }

            buttonListView.BeginInit();


            int temp = item1.ID;
            item1.ID = item2.ID;
            item2.ID = temp;
            _items[newIndex] = item1;
            _items[prevIndex] = item2;

            List<BHMainItem> subItems1 = item1.subItems;
            List<BHMainItem> subItems2 = item2.subItems;

            for (int i = 0; i < (this.maxNumOfItems - 1); i++)
            {
                temp = subItems1[i].ID;
                subItems1[i].ID = subItems2[i].ID;
                subItems2[i].ID = temp;
            }

            buttonListView.EndInit();

            UpdateButtonStates();
        }

        /// <summary>
        /// Swaps two sub items within the selected main item's list and exchanges their IDs. For
        /// example, moving the sub at index 2 (ID 213) up gives it ID 212 at index 1, which keeps
        /// the last digit equal to index + 1 as LoadXml expects.
        /// </summary>
        private void SwapSubItems(BHMainItem item1, BHMainItem item2, int prevIndex, int newIndex)
        {
            BHMainItem selectedItem = buttonListView.SelectedItem as BHMainItem;
            if (selectedItem == null || item1 == null || item2 == null)
            {
                return;
            }

            labelListView.BeginInit();
            List<BHMainItem> subItems = selectedItem.subItems;

            int temp = item1.ID;
            item1.ID = item2.ID;
            item2.ID = temp;

            subItems[newIndex] = item1;
            subItems[prevIndex] = item2;


            labelListView.EndInit();
            UpdateButtonStates();
        }

        /// <summary>
        /// Edits a clone of the selected sub item in a modal ItemEditorBase dialog, showing
        /// rec_overlay while the dialog is open. Only when ShowDialog returns true does the
        /// returned item replace the sub item at the same index and become the selection; otherwise
        /// the list keeps the original object.
        /// </summary>
        private void EditSubItem()
        {
            BHMainItem item = (BHMainItem)labelListView.SelectedItem;
            if (item == null)
            {
                return;
            }

            BHMainItem newitem = (BHMainItem)item.Clone();
            ItemEditorBase ie = new ItemEditorBase(newitem, false);
            Window parentWindow = Utils.Utils.FindParentWindow(this);
            if (parentWindow != null)
            {
                ie.Owner = parentWindow;
            }
            rec_overlay.Visibility = Visibility.Visible;
            if (ie.ShowDialog() == true)
            {
                labelListView.BeginInit();
                // The index is taken from the sub list, while the parent is the main item selected
                // in buttonListView.
                int index = labelListView.SelectedIndex;
                BHMainItem selectedItem = buttonListView.SelectedItem as BHMainItem;
                selectedItem.subItems[index] = ie.theItem;
                labelListView.SelectedItem = ie.theItem;
                labelListView.EndInit();
            }
            rec_overlay.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Rebinds the sub list to the newly selected main item's subItems, so sub-level moves,
        /// edits and removals act on that list directly.
        /// </summary>
        private void buttonListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BHMainItem item = buttonListView.SelectedItem as BHMainItem;
            buttonLabel.Content = item.LocalizedLabel;

            labelListView.BeginInit();
            labelListView.ItemsSource = item.subItems;
            labelListView.EndInit();

            UpdateButtonStates();
        }

        /// <summary>
        /// Removing hides rather than deletes. The main item and all its sub items are marked not
        /// visible, so SaveItems skips them, while the slot and its IDs stay in place.
        /// </summary>
        private void removeMainButton_Click(object sender, RoutedEventArgs e)
        {
            BHMainItem item = buttonListView.SelectedItem as BHMainItem;
            if (item== null)
            {
                return;
            }

            buttonListView.BeginInit();
            labelListView.BeginInit();
            item.Visible = false;
            foreach (BHMainItem subItem in item.subItems)
            {
                subItem.Visible = false;
            }
            labelListView.EndInit();
            buttonListView.EndInit();
            buttonLabel.Content = item.LocalizedLabel;
            UpdateButtonStates();
        }

        /// <summary>
        /// Hides the selected sub item. SaveItems drops hidden sub items before linking navigation.
        /// </summary>
        private void removeSubButton_Click(object sender, RoutedEventArgs e)
        {
            BHMainItem item = labelListView.SelectedItem as BHMainItem;
            if (item == null)
            {
                return;
            }

            labelListView.BeginInit();
            item.Visible = false;
            labelListView.EndInit();
           
            UpdateButtonStates();
        }

        private void labelListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonStates();
        }

        /// <summary>
        /// This button is only enabled when the selection is not the first row, so index - 1 is a
        /// valid index.
        /// </summary>
        private void leftButton_Click(object sender, RoutedEventArgs e)
        {
            int index = buttonListView.SelectedIndex;
            int previousIndex = index - 1;
            BHMainItem currentItem = buttonListView.Items[index] as BHMainItem;
            BHMainItem previousItem = buttonListView.Items[previousIndex] as BHMainItem;
            this.SwapMainItems(currentItem, previousItem, index, previousIndex);
        }

        /// <summary>
        /// This button is only enabled when a row is selected and is not the last, so index + 1 is
        /// a valid index.
        /// </summary>
        private void rightButton_Click(object sender, RoutedEventArgs e)
        {
            int index = buttonListView.SelectedIndex;
            int nextIndex = index + 1;
            BHMainItem currentItem = buttonListView.Items[index] as BHMainItem;
            BHMainItem nextItem = buttonListView.Items[nextIndex] as BHMainItem;
            this.SwapMainItems(currentItem, nextItem, index, nextIndex);
        }

        /// <summary>
        /// This button is only enabled when the sub selection is not the first row.
        /// </summary>
        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            int index = labelListView.SelectedIndex;
            int previousIndex = index - 1;
            BHMainItem currentItem = labelListView.Items[index] as BHMainItem;
            BHMainItem previousItem = labelListView.Items[previousIndex] as BHMainItem;
            this.SwapSubItems(currentItem, previousItem, index, previousIndex);
        }

        /// <summary>
        /// This button is only enabled when a sub row is selected and is not the last.
        /// </summary>
        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            int index = labelListView.SelectedIndex;
            int nextIndex = index + 1;
            BHMainItem currentItem = labelListView.Items[index] as BHMainItem;
            BHMainItem nextItem = labelListView.Items[nextIndex] as BHMainItem;
            this.SwapSubItems(currentItem, nextItem, index, nextIndex);
        }

        private void editMainButton_Click(object sender, RoutedEventArgs e)
        {
            this.EditMainItem();
        }



        /// <summary>
        /// Like EditSubItem, but for the selected main slot. When the dialog returns true, the
        /// returned item replaces the slot in _items, the list view is rebound to _items and the
        /// returned item is selected again.
        /// </summary>
        private void EditMainItem()
        {
            BHMainItem item = (BHMainItem)buttonListView.SelectedItem;
            if (item == null)
            {
                return;
            }

            BHMainItem newitem = (BHMainItem)item.Clone();
            ItemEditorBase ie = new ItemEditorBase(newitem, true);
            Window parentWindow = Utils.Utils.FindParentWindow(this);
            if (parentWindow != null)
            {
                ie.Owner = parentWindow;
            }
            rec_overlay.Visibility = Visibility.Visible;
            if (ie.ShowDialog() == true)
            {
                buttonListView.BeginInit();
                // The sub list is taken from the clone that was passed to the editor, overriding
                // any list on the returned item.
                ie.theItem.subItems = newitem.subItems;
                _items[buttonListView.SelectedIndex] = ie.theItem;
                buttonListView.ItemsSource = _items;
                buttonListView.SelectedItem = ie.theItem;
                buttonListView.EndInit();
            }
            rec_overlay.Visibility = Visibility.Hidden;
        }

        private void editSubButton_Click(object sender, RoutedEventArgs e)
        {
            this.EditSubItem();
        }

        /// <summary>
        /// Double-clicking a sub row opens the same editor as the sub edit button.
        /// </summary>
        private void labelListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.EditSubItem();
        }

        /// <summary>
        /// Double-clicking a main row opens the same editor as the main edit button.
        /// </summary>
        private void buttonListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.EditMainItem();
        }
    }
}
