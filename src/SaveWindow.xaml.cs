/*
 * Dialog that asks for a name under which to save a layout. On confirm, the name is trimmed,
 * lower-cased and made filename-safe, then turned into a BHLayout under the layouts folder and
 * exposed in nLayout. That layout is checked against the known layouts: a reserved name is
 * refused, an existing name needs a Yes to replace it, and any other name closes the dialog with
 * DialogResult true.
 */
using System.Windows;
using MediaPortal.Profile;
using System.Collections.Generic;
using PureVision_BasicHome_Editor.Utils;
using System.IO;

namespace PureVision_BasicHome_Editor
{
    public partial class SaveWindow : Window
    {
        private BHLayout _layout;
        private List<BHLayout> _layouts;
        public BHLayout nLayout;

        public SaveWindow(BHLayout layout, List<BHLayout> layouts)
        {
            _layout = layout;
            _layouts = layouts;

            this.DataContext = new FancyStyle();

            InitializeComponent();
            // The current layout name is prefilled and selected, so typing replaces it.
            layoutTextBox.Text = _layout.Name;
            layoutTextBox.SelectAll();
            layoutTextBox.Focus();
        }

        private void exitButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Lower-cased to match BHLayout names, which ShortPath lower-cases, so the name
            // comparisons below line up.
            string layoutName = layoutTextBox.Text.Trim().ToLowerInvariant();

            if (string.IsNullOrEmpty(layoutName))
            {
                MessageBox.Show("Please enter a valid name.");
                return;
            }

            // use only allowed chars for filename
            layoutName = Utils.Utils.MakeFileName(layoutName);
            layoutTextBox.Text = layoutName;

            nLayout = new BHLayout(Path.Combine(MainWindow.LayoutsPath, layoutName));
            // The constructor reads the target folder's BasicHome.xml, and a folder that does not
            // exist yet comes out as reserved through its catch. The flag is therefore recomputed
            // from the known layouts: the name is reserved only if a listed layout with that name
            // is reserved.
            GetReservedStatus(nLayout);

            if (nLayout.Reserved)
            {
                MessageBox.Show("Can't replace one of the stock layouts. Please specify another name.");
                return;
            }

            // Answering No leaves the dialog open so another name can be entered.
            if (LayoutExists(nLayout))
            {
                // replace the layout?
                MessageBoxResult rc;
                rc = MessageBox.Show(string.Format("A layout named {0} already exists.\nWould you like to replace it?", layoutName), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (rc == MessageBoxResult.Yes)
                {
                    DialogResult = true;
                    Close();
                }
            }
            else
            {
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Case-sensitive exact match, which is safe because both sides are lower-cased names.
        /// </summary>
        private bool LayoutExists(BHLayout layout)
        {
            // get all the layouts in the installation
            // then compare to see if layout name already exists

            foreach (BHLayout l in _layouts)
            {
                if (layout.Name == l.Name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Always overwrites the Reserved value that the BHLayout constructor set.
        /// </summary>
        private void GetReservedStatus(BHLayout layout)
        {
            // get all the layouts in the installation
            // then check whether a layout with this name is reserved

            foreach (BHLayout l in _layouts)
            {
                if (l.Name == layout.Name && l.Reserved)
                {
                    layout.Reserved = true;
                    return;
                }
            }

            layout.Reserved = false;
        }
    }
}
