/*
 * Editor panel bound to one BHMainItem that shows either the top-level or the sub-level field
 * grid. CheckValues trims and validates the label and the window ID, and reports the first problem
 * in a tooltip above the offending box. Each browse button opens an image picker seeded from the
 * current text. A file chosen inside the skin's Media folder is stored as a relative path, and a
 * cloned item with the new path replaces the DataContext. A small ShortPath type is also declared
 * here; it returns its name unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using MediaPortal.GUI.Library;
using System.IO;
using PureVision_BasicHome_Editor.Utils;
using System.Windows.Controls.Primitives;

namespace PureVision_BasicHome_Editor.ItemEditor
{
    /// <summary>
    /// Interaction logic for ItemEditorMain.xaml
    /// </summary>
    public partial class ItemEditorMain : UserControl
    {
        public ItemEditorMain(BHMainItem item, bool topLevel)
        {
            InitializeComponent();
            DataContext = item;

            // All four browse buttons share one style object as their DataContext, so they do not
            // bind to the item.
            FancyStyle style = new FancyStyle();
            nfBrowseButton.DataContext = style;
            fBrowseButton.DataContext = style;
            backdropBrowseButton.DataContext = style;
            hoverBrowseButton.DataContext = style;

            // Only one of the two grids is made visible here; the other keeps the visibility its
            // markup gives it.
            if (topLevel)
                topLevelGrid.Visibility = Visibility.Visible;
            else
                subLevelGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: an empty label, the label "(empty)"
        /// in any letter case (the placeholder of a hidden item), an empty window ID, and a
        /// non-numeric window ID. For example, " 35x " is trimmed to "35x", which fails TryParse.
        /// The method returns true only when every check passes.
        /// </summary>
        internal bool CheckValues()
        {
            UIElement control = null;
            string errorMsg = string.Empty;

            // The trimmed text is written back, so both the boxes and the later checks use it.
            labelTextBox.Text = labelTextBox.Text.Trim();
            hyperlinkTextBox.Text = hyperlinkTextBox.Text.Trim();

            if (string.IsNullOrEmpty(labelTextBox.Text))
            {
                errorMsg = "Label must not be empty.";
                control = labelTextBox;
            }
            else if (labelTextBox.Text.ToLowerInvariant() == "(empty)")
            {
                errorMsg = "Invalid Label.";
                control = labelTextBox;
            }
            else if (string.IsNullOrEmpty(hyperlinkTextBox.Text))
            {
                errorMsg = "Window ID must not be empty.";
                control = hyperlinkTextBox;
            }
            else
            {
                int id;
                if (!int.TryParse(hyperlinkTextBox.Text, out id))
                {
                    errorMsg = "Window ID must be a number.";
                    control = hyperlinkTextBox;
                }
            }


            if (control != null)
            {
                // StaysOpen set to false lets the tip close on the next click outside it, and no
                // reference to it is kept.
                ToolTip tip = new ToolTip();
                tip.Content = errorMsg;
                tip.StaysOpen = false;
                tip.PlacementTarget = control;
                tip.Placement = PlacementMode.Top;
                tip.IsOpen = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows a live preview of the label as it will read after localization in the current
        /// language.
        /// </summary>
        private void labelTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string label = labelTextBox.Text;
            GUILocalizeStrings.LocalizeLabel(ref label);
            localizedLabel.Content = label;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // browse for image
            Button button = sender as Button;
            if (button == null)
                return;

            string file = string.Empty;

            // The button's name selects which text box seeds the dialog, and an unknown button
            // does nothing.
            switch(button.Name)
            {
                case "nfBrowseButton":
                    file = noFocusTextBox.Text;
                    break;
                case "fBrowseButton":
                    file = focusTextBox.Text;
                    break;
                case "hoverBrowseButton":
                    file = hoverTextBox.Text;
                    break;
                case "backdropBrowseButton":
                    file = backdropTextBox.Text;
                    break;
                default:
                    return;
            }

            // Uses the same rule as BHMainItem's image paths: a bare or relative name is taken to
            // lie inside App.MediaPath.
            if (!string.IsNullOrEmpty(file))
            {
                string directory = Path.GetDirectoryName(file);
                if (string.IsNullOrEmpty(directory) || (!Path.IsPathRooted(directory)))
                    file = Path.Combine(App.MediaPath, file);
            }

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

            try
            {
                ofd.DefaultExt = ".png";
                ofd.Filter = "Image files (*.PNG;*.JPG;*.BMP)|*.PNG;*.JPG;*.BMP";
                // The dialog opens at the current file when there is one, and otherwise in the
                // Media folder.
                if (!string.IsNullOrEmpty(file))
                {
                    ofd.InitialDirectory = Path.GetDirectoryName(file);
                    ofd.FileName = Path.GetFileName(file);
                }
                else
                    ofd.InitialDirectory = App.MediaPath;

                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    file = ofd.FileName;
                    string relativePath;
                    // A file under the Media folder is stored as a relative path, so
                    // MediaPath\icons\a.png becomes icons\a.png. A file anywhere else keeps its
                    // full path.
                    if (Utils.Utils.IsRelativePath(App.MediaPath, file, out relativePath))
                        file = relativePath;

                    var data = DataContext as BHMainItem;
                    // The item is replaced with a clone so the bindings refresh with the new path.
                    var item = data.Clone() as BHMainItem;
                    // This switch mirrors the first one, so each button writes the same field it
                    // read from.
                    switch (button.Name)
                    {
                        case "nfBrowseButton":
                            item.NoFocusImage = file;
                            break;
                        case "fBrowseButton":
                            item.FocusImage = file;
                            break;
                        case "hoverBrowseButton":
                            item.HoverImage = file;
                            break;
                        case "backdropBrowseButton":
                            item.Backdrop = file;
                            break;
                    }
                    DataContext = item;
                }
            }
            finally
            {
                // Disposing in finally releases the dialog even if ShowDialog throws.
                if (ofd != null)
                    ofd.Dispose();
            }
        }
    }

    /// <summary>
    /// Unlike the Utils ShortPath, this type returns the name exactly as given.
    /// </summary>
    public class ShortPath
    {
        public string Name { get; set; }

        public ShortPath(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
