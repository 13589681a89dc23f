/*
 * Lets the user choose what fills one menu slot: the passed item itself or one of the enabled
 * plugins. A choice in the combo box replaces theItem but keeps the slot's ID. An optional nested
 * editor works on a clone of theItem, and OK takes its result only after CheckValues passes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PureVision_BasicHome_Editor.ItemEditor
{
    public partial class ItemEditorBase : Window
    {
        /// <summary>
        /// Combo box source: the passed item at index 0, then each enabled plugin in sorted order.
        /// </summary>
        private       List<BHMainItem>  availableItems;

        public       BHMainItem  theItem;
        private      ItemEditorMain editorControl;

        private      bool       topLevel;


        public ItemEditorBase(BHMainItem item, bool topLevel)
        {
            theItem = item;
            this.topLevel = topLevel;
            // Setup Background
            this.DataContext = new FancyStyle();

            // Load Window
            InitializeComponent();

            var supportedPlugins = BHMainItem.GetSupportedPlugins();
            supportedPlugins.Sort();
            availableItems = new List<BHMainItem>();
            availableItems.Add(theItem);
            foreach (BHMainItem plugin in supportedPlugins)
            {
                if (plugin.Enabled)
                    availableItems.Add(plugin);
            }
            windowComboBox.ItemsSource = availableItems;
            windowComboBox.SelectedItem = theItem;
        }

        /// <summary>
        /// Adds up explicit Height values through nested Grid and StackPanel children. An unset
        /// Height (NaN, i.e. Auto) counts as 0, e.g. a 30-high Grid holding a 20-high child and an
        /// Auto child gives 50.
        /// </summary>
        private double AddControlHeight(FrameworkElement element)
        {
            double height = 0;
            if (!double.IsNaN(element.Height))
                height = element.Height;
            Grid grid = element as Grid;
            StackPanel sp = element as StackPanel;

            if (grid != null)
            {
                foreach (FrameworkElement child in grid.Children)
                {
                    height += AddControlHeight(child);
                }
            }
            else if (sp != null)
            {
                foreach (FrameworkElement child in sp.Children)
                {
                    height += AddControlHeight(child);
                }
            }
            return height;
        }
        #region <buttons>
        void exitButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        void advancedButton_Click(object sender, RoutedEventArgs e)
        {
            // The editor works on a clone, so leaving with Exit leaves theItem unchanged.
            // Disabling the button keeps a second editor from being stacked into editorGrid.
            editorControl = new ItemEditorMain((BHMainItem)theItem.Clone(), topLevel);
            editorGrid.Children.Add(editorControl);
            Top -= 100;
            advancedButton.IsEnabled = false;
        }

        private void windowComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int oldID = theItem.ID;
            theItem = (BHMainItem)windowComboBox.SelectedItem;
            // The chosen list entry takes over the slot's ID. An open editor gets a fresh clone so
            // its edits stay off the list entry.
            theItem.ID = oldID;
            if (editorControl != null)
                editorControl.DataContext = theItem.Clone();
        }

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (editorControl == null)
            {
                // Without the editor, choosing the "(Empty)" entry closes with a false result.
                if (theItem.Label != "(Empty)")
                {
                    theItem.Visible = true;
                    DialogResult = true;
                }
                else DialogResult = false;
                Close();
                return;
            }
            
            if (editorControl.CheckValues())
            {
                DialogResult = true;
                var item = editorControl.DataContext as BHMainItem;
                // The edited clone replaces theItem, so the subItems are carried over from the
                // current item.
                item.subItems = theItem.subItems;
                theItem = item;
                theItem.Visible = true;
                Close();
            }       
        }
        #endregion
    }
}
