/*
 * Runs the menu editor's main window, which switches mainGrid between a layout chooser and a
 * layout editor. On load it reads the last used layout name from settings.xml, builds one BHLayout
 * per subdirectory of the skin's Layouts folder, and shows the chooser with that layout selected.
 * The chooser's selection sets _selectedLayout, which apply, delete, edit and save act on. Apply
 * copies the layout into the skin folder and records it, and delete removes its folder. Saving
 * from the editor reloads the list and returns to the chooser with the saved layout selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using PureVision_BasicHome_Editor.Utils;

namespace PureVision_BasicHome_Editor
{
    /// <summary>
    /// Serves as the binding DataContext for both windows. Each image property rebuilds its path
    /// under App.MediaPath on every read.
    /// </summary>
    public class FancyStyle
    {
        public string ButtonBackground         { get { return Path.Combine(App.MediaPath, "buttonfocus.png"); } }
        public string WindowBackground         { get { return Path.Combine(App.MediaPath, "background.jpg"); } }
        public string DialogBackground         { get { return Path.Combine(App.MediaPath, "menu.png"); }}
        public string MenuBackground           { get { return Path.Combine(App.MediaPath, "menuBG.png"); }}
        public string MPLogo                   { get { return Path.Combine(App.MediaPath, "MPLogo.png"); } }
        public string DropDownArrowNoFocus     { get { return Path.Combine(App.MediaPath, "scroll-down-nofocus.png"); } }
        public string DropDownArrowFocus       { get { return Path.Combine(App.MediaPath, "scroll-down-focus.png"); } }
        public string LeftArrow                { get { return Path.Combine(App.MediaPath, "scroll-left.png"); } }
        public string RightArrow               { get { return Path.Combine(App.MediaPath, "scroll-right.png"); } } 
        public string UpArrow                  { get { return Path.Combine(App.MediaPath, "scroll-up.png"); } }
        public string DownArrow                { get { return Path.Combine(App.MediaPath, "scroll-down.png"); } }
        public string RemoveIcon               { get { return Path.Combine(App.MediaPath, "playlist_item_delete_nofocus_dimmed.png"); } } 
        public string EditIcon                 { get { return Path.Combine(App.MediaPath, "4TR_Suggestion.png"); } }
        public string ExitIcon                 { get { return Path.Combine(App.MediaPath, "exitNF.png"); } } 
        public string SkinName                 { get { return App.SkinName; } }
    }

    public partial class MainWindow : Window
    {
	    /// <summary>
	    /// Computed once, from App.SkinPath, when the MainWindow type is first used.
	    /// </summary>
	    public static string LayoutsPath = Path.Combine(App.SkinPath, "Layouts");
        
        private LayoutChooser              _layoutGrid;
        private BHomeEditor                _editorGrid;

        /// <summary>
        /// The same instance is kept for the window's life: LoadLayouts clears and refills it
        /// because the chooser's combo box stays bound to this list.
        /// </summary>
        private List<BHLayout>             _layouts;
        private BHLayout                   _selectedLayout;
	    /// <summary>
	    /// Layout name from settings or from the last save; LoadLayouts matches it against
	    /// BHLayout.Name to pick _selectedLayout.
	    /// </summary>
	    private string                     _strSelectedLayout;

        private FancyStyle                 fancystyle = new FancyStyle();

    #region <public things>

        public MainWindow()
        {
            DataContext = fancystyle;
            InitializeComponent();
        }
	
    #endregion
	
	
    #region <private things>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title        += " Menu Editor";
		    label2.Content += " Menu Editor";
            // The calls must run in this order: the stored name has to be read before LoadLayouts
            // resolves it, and the list has to exist before the chooser binds to it. The true flag
            // has no effect here because no chooser exists yet.
            LoadSettings();
            LoadLayouts();
            LoadLayoutGrid(true);
        }
	    	
        private void LoadSettings()
        {
            // Falls back to "Default" when settings.xml is missing or has no lastprofile entry.
            string selProfile = "Default";

		    string fName = Path.Combine(LayoutsPath, "settings.xml");

            if (File.Exists(fName))
            {
                using (var configReader = new MediaPortal.Profile.Settings(fName, false))
				{
					selProfile = configReader.GetValueAsString("general", "lastprofile", "Default");
                }
            }
            _strSelectedLayout = selProfile;
        }

        private void SaveSettings()
        {		
            string fName = Path.Combine(LayoutsPath, "settings.xml");
			
			using (var configWriter = new MediaPortal.Profile.Settings(fName, false))
			{
				// Stores the layout's ToString text, which the next LoadSettings passes to
				// LoadLayouts as the name to match.
				configWriter.SetValue("general", "lastprofile", _selectedLayout.ToString() );
			}				
        }

        private void LoadLayouts()
        {
            if (!Directory.Exists(LayoutsPath))
            { 
                MessageBox.Show(string.Format("Required files are missing. Please reinstall {0}.",App.SkinName), App.AppName, MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                return;
            }

            if (_layouts == null) _layouts = new List<BHLayout>();
            _layouts.Clear();

            string[] layoutsDirs = Directory.GetDirectories(LayoutsPath);

            foreach (string layoutDir in layoutsDirs)
            {
                _layouts.Add(new BHLayout(layoutDir));
            }
		    // Picks the first layout whose Name equals the stored name. With no match,
		    // _selectedLayout keeps its previous value, which is null on the first load.
		    foreach (BHLayout layout in _layouts)
		    {
			    if (_strSelectedLayout == layout.Name)
			    {
				    _selectedLayout = layout;
				    break;
			    }
		    }
        }

        private void LoadLayoutGrid(bool reload)
        {
            // The chooser is built and wired only once and then reused. A freshly bound one needs
            // no refresh, so reload is cleared.
            if (_layoutGrid == null)
            {
                reload = false;

                _layoutGrid = new LayoutChooser();

                _layoutGrid.applyButton.Click      += applyButton_Click;
                _layoutGrid.deleteButton.Click     += deleteButton_Click;
                _layoutGrid.editButton.Click       += editButton_Click;
                _layoutGrid.layoutsComboBox.SelectionChanged += layoutsComboBox_SelectionChanged;

                _layoutGrid.layoutsComboBox.ItemsSource = _layouts;
                // The handler wired above runs on this selection and fills _selectedLayout and the
                // delete button state. Without a stored match, the first layout is selected.
                if (_selectedLayout != null)
                {
                    _layoutGrid.layoutsComboBox.SelectedItem = _selectedLayout;
                }
                else
                {
                    _layoutGrid.layoutsComboBox.SelectedIndex = 0;
                }
            }

            if (reload)
            {
                // The List raises no change notifications and is the same instance, so only the
                // refresh at EndInit shows the refilled list; the selection is set before it, so it
                // already points at the refilled list's layout.
                _layoutGrid.layoutsComboBox.BeginInit();
                _layoutGrid.layoutsComboBox.ItemsSource = _layouts;
                if (_selectedLayout != null)
                {
                    _layoutGrid.layoutsComboBox.SelectedItem = _selectedLayout;
                }
                else
                {
                    _layoutGrid.layoutsComboBox.SelectedIndex = 0;
                }
                _layoutGrid.layoutsComboBox.EndInit();
            }

            // Swaps the editor out for the chooser; the next edit builds a new editor.
            if (_editorGrid != null)
                mainGrid.Children.Remove(_editorGrid);

            mainGrid.Children.Add(_layoutGrid);
        }

        private void LoadEditorGrid()
        {
            _editorGrid = new BHomeEditor(_selectedLayout);

            _editorGrid.cancelButton.Click += cancelButton_Click;
            _editorGrid.saveButton.Click   += saveButton_Click;

            if (_layoutGrid != null)
                mainGrid.Children.Remove(_layoutGrid);

            mainGrid.Children.Add(_editorGrid);
            // Selecting the first button and focusing the list lets keyboard navigation start at
            // once.
            _editorGrid.buttonListView.SelectedIndex = 0;
            Keyboard.Focus(_editorGrid.buttonListView);
            
        }

        private void UpdateButtonStates()
        {
            // A reserved layout cannot be deleted.
            _layoutGrid.deleteButton.IsEnabled = !_selectedLayout.Reserved;
        }
        
        #region Button Events

        void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the chosen layout's files into the skin folder, then records it as the last
            // profile before the window closes.
            Utils.Utils.CopyFiles(_selectedLayout.FullPath, App.SkinPath);
		    SaveSettings();
            Close();
        }

        void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show("Are you sure you want to delete \"" + _selectedLayout.ToString() + "\"?", App.AppName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                try
                {
                    // Removes the layout folder and all its contents. If this fails, the list and
                    // the selection stay unchanged.
                    Directory.Delete(_selectedLayout.FullPath, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not delete the layout. Error message: " + ex.Message, App.AppName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // The removal and the new selection both happen between BeginInit and EndInit, so
                // the combo box refreshes once, after both.
                _layoutGrid.layoutsComboBox.BeginInit();
                _layouts.Remove(_selectedLayout);
                int index = _layoutGrid.layoutsComboBox.SelectedIndex;
                // Moves the selection to the previous entry; deleting the first entry selects the
                // new first entry, e.g. deleting index 0 gives -1, which is clamped to 0. The entry
                // is selected by item, as the same index would change nothing before the refresh.
                index--;
                if (index < 0) index = 0;
                _layoutGrid.layoutsComboBox.SelectedItem = _layouts[index];
                _layoutGrid.layoutsComboBox.EndInit();
            }
        }

        void editButton_Click(object sender, RoutedEventArgs e)
        {
            LoadEditorGrid();
        }

        void layoutsComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Runs for every selection change, including the ones LoadLayoutGrid and
            // deleteButton_Click set in code.
            _selectedLayout = (BHLayout)_layoutGrid.layoutsComboBox.SelectedItem;
            UpdateButtonStates();
        }

        void saveButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveWindow(_selectedLayout, _layouts);
		    dialog.Owner = this;
		    // The overlay stays visible while the modal save dialog is open and is hidden after
		    // either result.
		    _editorGrid.rec_overlay.Visibility = System.Windows.Visibility.Visible;
            if (dialog.ShowDialog() == true)
            {
                _editorGrid.SaveItems(dialog.nLayout);
			    // The saved layout's name becomes the stored selection, so the reload below
			    // selects it. LoadLayoutGrid(true) then swaps back to the refreshed chooser.
			    _strSelectedLayout = dialog.nLayout.Name;
                LoadLayouts();
			    _editorGrid.rec_overlay.Visibility = System.Windows.Visibility.Hidden;
                LoadLayoutGrid(true);
            }
		    else _editorGrid.rec_overlay.Visibility = System.Windows.Visibility.Hidden;
        }

        void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the chooser without refreshing the list, since nothing was written.
            LoadLayoutGrid(false);
        }

        #endregion

    #endregion

    }
}
