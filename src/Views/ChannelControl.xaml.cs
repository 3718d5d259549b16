using System.Windows;
using System.Windows.Controls;
using NS_3D_Projection.ViewModels;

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
            if (TypedValue(sender, out double value))
                Model.BlackPoint = value;
        }

        /// <summary>
        /// Value for gamma input box changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GammaValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TypedValue(sender, out double value))
                Model.GammaValue = value;
        }

        /// <summary>
        /// Value for target color component input box changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WhiteValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TypedValue(sender, out double value))
                Model.WhitePoint = value;
        }

        /// <summary>
        /// The channel's view model, set as this control's DataContext
        /// </summary>
        private ControlChannelViewModel Model => DataContext as ControlChannelViewModel;

        /// <summary>
        /// A number the user typed into the box; the view model's own updates of the box are not
        /// applied again.
        /// </summary>
        private bool TypedValue(object p_sender, out double p_value)
        {
            TextBox box = (TextBox)p_sender;
            p_value = 0;
            return box.IsKeyboardFocused && Model != null && double.TryParse(box.Text, out p_value);
        }
    }
}
