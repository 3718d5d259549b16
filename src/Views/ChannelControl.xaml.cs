using System.ComponentModel;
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
            DataContextChanged += (sender, e) =>
            {
                Model.PropertyChanged += Model_PropertyChanged;
                ShowValues();
            };
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowValues();
        }

        /// <summary>
        /// Leaving a box shows the value the view model kept, clamped to its range
        /// </summary>
        private void Value_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ShowValues();
        }

        /// <summary>
        /// Shows the channel's black point, gamma and white point in the boxes the user is not
        /// typing in.
        /// </summary>
        private void ShowValues()
        {
            ShowValue(TextBlack, Model.BlackPoint, "F0");
            ShowValue(TextGamma, Model.GammaValue, "F2");
            ShowValue(TextWhite, Model.WhitePoint, "F0");
        }

        private static void ShowValue(TextBox p_box, double p_value, string p_format)
        {
            if (!p_box.IsKeyboardFocused)
                p_box.Text = p_value.ToString(p_format);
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
        /// A number the user typed into the box; the values ShowValues puts in are not applied
        /// again.
        /// </summary>
        private bool TypedValue(object p_sender, out double p_value)
        {
            TextBox box = (TextBox)p_sender;
            p_value = 0;
            return box.IsKeyboardFocused && double.TryParse(box.Text, out p_value);
        }
    }
}
