using System.Windows.Controls;

namespace PureVision_BasicHome_Editor
{
    /// <summary>
    /// Interaction logic for LayoutChooser.xaml
    /// </summary>
    public partial class LayoutChooser : UserControl
    {
        /// <summary>
        /// Markup only; there is no logic behind the buttons.
        /// </summary>
        public LayoutChooser()
        {
            InitializeComponent();
        }
    }
}
