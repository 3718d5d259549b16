using System.Windows;
using System.Windows.Controls;

namespace NS_3D_Projection.Views
{
    /// <summary>
    /// Code-behind for Channel control
    /// </summary>
    public partial class ChannelControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ChannelControl()
        {
            // Must run first: it builds the XAML tree, fills named fields such as CheckBoxShow and
            // FullColor, and hooks up the three TextChanged handlers.
            InitializeComponent();
        }

        /// <summary>
        /// Value for target color component input box changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlackValue_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Value for gamma input box changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GammaValue_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Value for target color component input box changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WhiteValue_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
