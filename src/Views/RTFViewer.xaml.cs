/*
 * Shows a help window that loads an RTF file by name from the application's start-up folder. It
 * shows a short message instead when loading fails, and the user can drag it by its body.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NS_3D_Projection.Views
{
    /// <summary>
    /// Interaction logic for RTFViewer.xaml
    /// </summary>
    public partial class RTFViewer : Window
    {
        public RTFViewer(string p_strFilename)
        {
            InitializeComponent();
            // Set before Show, so the window is centred on the owner that the caller gives it.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The name is taken relative to the executable's folder, not the current directory.
            string strFilename = System.Windows.Forms.Application.StartupPath + "\\" + p_strFilename;
            try
            {
                using (System.IO.FileStream stream = new System.IO.FileStream(strFilename,
                                    System.IO.FileMode.Open,
                                     System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    rtfBox.Selection.Load(stream, System.Windows.DataFormats.Rtf);
            }
            catch (Exception)
            {
                // Any failure, including a missing or unreadable file, ends here, and this message
                // becomes the content.
                rtfBox.Selection.Text = "Unable to locate help file.";
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button starts a drag, since DragMove needs that button to be held
            // down.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
    }
}
