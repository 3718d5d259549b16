using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;

namespace NS_3D_Projection
{
    //
    // Interaction logic for MsgTitleBox.xaml
    //
    public partial class MsgTitleBox : Window
    {
        MainWindow MainWin;
        Window wParent;

        // Constructors for message types Info, Warning and Error
        //
        // A method will able to pass in a message only
        public MsgTitleBox(string p_strMessage)
            : base()
        {
            this.InitializeComponent();
            SetLocationAndMainWindow();

            Message.Text = p_strMessage;
            // Collapsing the first grid row hides the title when only a message is given.
            MessageGrid.RowDefinitions[0].Height = new GridLength(0);
        }

        // A method will able to pass in a title and message
        public MsgTitleBox(string p_strTitle, string p_strMessage)
            : base()
        {
            this.InitializeComponent();
            SetLocationAndMainWindow();

            MsgTitle.Text = p_strTitle;
            Message.Text = p_strMessage;
        }

        // A method will able to pass in a title and message
        public MsgTitleBox(Window p_wParent, string p_strTitle, string p_strMessage)
            : base()
        {
            this.InitializeComponent();

            wParent = p_wParent;
            // The parent is dimmed while the box is open. Window_Closing restores its opacity to
            // 1.0.
            wParent.Opacity = .70;
            // Owner must be set before SetLocationAndMainWindow so the box centers on this parent
            // instead of the main window.
            this.Owner = p_wParent;
            SetLocationAndMainWindow();

            MsgTitle.Text = p_strTitle;
            Message.Text = p_strMessage;
        }

        /// <summary>
        /// This walks the tree depth first, yielding each matching child before its own
        /// descendants.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private void SetLocationAndMainWindow()
        {
            // Provide an owner for the message box
            // Retrieve the main window, if it is a the parent app control already
            // there is no need for this action.
            if (this.Owner == null)
            {
                // An owner is assigned only when the application's main window is a MainWindow.
                // Otherwise the default startup location is kept.
                if (System.Windows.Application.Current.MainWindow.GetType() == typeof(MainWindow))
                {
                    MainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
                    this.Owner = MainWin;
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        // Left click down on the window to drag the message box
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        // Close the message box
        void Button1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal box and ends ShowDialog.
            DialogResult = false;
        }

        // Window closing event.
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Restore the main window and the owner window
            if (MainWin != null)
            {
                // Both the main window and the owner are reset to full opacity, whichever one was
                // dimmed.
                MainWin.Opacity = 1.0;
            }

            if (this.Owner != null)
            {
                // The owner is re-enabled here in case a caller disabled it while the box was
                // open.
                this.Owner.IsEnabled = true;
                this.Owner.Opacity = 1.0;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
