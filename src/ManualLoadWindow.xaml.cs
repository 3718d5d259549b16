using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;

namespace NS_3D_Projection
{
    /// <summary>
    /// Interaction logic for ManualLoadWindow.xaml
    /// </summary>
    public partial class ManualLoadWindow : Window
    {
        private string m_selectedGen5XMLPath, m_author;
        private MainWindow m_wndMain;

        /// <summary>
        /// Construction: collects widgets, sets knowledge of the parent window, collects initial path and author from args;
        /// initializes path display (cleared currently).
        /// </summary>
        /// <param name="wndMain"></param>
		/// <see cref="MainWindow"/>
		public ManualLoadWindow(MainWindow wndMain, string gen5XMLPath, string author)
		{
			InitializeComponent();
			m_author = author;
			m_wndMain = wndMain;
			m_selectedGen5XMLPath = gen5XMLPath;

			DisplayPath();
		}

        /// <summary>
        /// When this form loads, do the following
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void LoadWindow(object sender, RoutedEventArgs e)
        {
            // BeginLoad reads the text box, so an edit here overrides the author passed to the
            // constructor.
            textBoxAuthor.Text = m_author;
        }

        /// <summary>
        /// Attempt to start a load using the selected path and provided author.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		/// <see cref="MainWindow"/>
		private void BeginLoad(object sender, RoutedEventArgs e)
        {
            string loader;
            // A null or very short path gets the "not specified" message before any file check
            // runs.
            if (m_selectedGen5XMLPath == null || m_selectedGen5XMLPath.Length < 5)
            {
				m_wndMain.MessageUser("No valid Solnefen image set specified. Please locate a valid Solnefen xml metadata file.", ViewerConsts.Resources.ErrorManualLoadInit);
				return;
            }
            if (!System.IO.File.Exists(m_selectedGen5XMLPath))
            {
                m_wndMain.MessageUser("Solnefen image set was not found. Please select a valid Solnefen xml metadata file.", ViewerConsts.Resources.ErrorManualLoadInit);
                return;
            }

            loader = textBoxAuthor.Text;
            if (loader.Length == 0)
            {
				m_wndMain.MessageUser("No user specified. Please provide a valid user.", ViewerConsts.Resources.ErrorManualLoadInit);
                return;
            }

			// Manual load of a prebuilt so update author and recent files used
			m_wndMain.m_gen5XMLPath = m_selectedGen5XMLPath;
			// The main window's path is set just above, so the preferences update and the load
			// both act on the file chosen here.
			m_wndMain.UpdatePrefsAndRecentFilesUsed(loader);

			// If the user has changed load channel selections, save those.
            m_wndMain.BeginLoadNow(true);

            // Closes only after the load has started; each failed check above returns with the
            // window still open for correction.
            this.Close();
        }

        /// <summary>
        /// Quit the manual load attempt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void CancelLoad(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// If the user presses a key, disable pops up our message raised.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void UIReset(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Runs on every key press, sending null under the same resource key BeginLoad uses for
            // its error messages.
            m_wndMain.MessageUser(null, ViewerConsts.Resources.ErrorManualLoadInit);
        }

        /// <summary>
        /// Let the user explore the filesystem for a Solnefen .xml metadata file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void ChangePath(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg;

            dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "Find Folder of Xml Metadata";
            dlg.Filter = "Solnefen Image Set Xml Files|*.Gen5Data.xml";
            if (dlg.ShowDialog() == true)
            {
                // A vanished file resets the path to empty, which DisplayPath shows in red and
                // BeginLoad rejects.
                if (!File.Exists(dlg.FileName))
                {
                    // Still good to use
                    m_selectedGen5XMLPath = "";
                }
                else
                {
                    m_selectedGen5XMLPath = dlg.FileName;
                }
            }

            // Update path display
            DisplayPath();
        }

        /// <summary>
        /// Reusable code to keep if any changes happen at startup or during this dlg session.
        /// </summary>
        private void DisplayPath()
        {
            // Only the empty string gets the red placeholder; any other value is shown as is.
            if (m_selectedGen5XMLPath == "")
            {
                textBoxExploreDisplay.Text = "No path specified";
                textBoxExploreDisplay.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                textBoxExploreDisplay.Foreground = new SolidColorBrush(Colors.Black);
                textBoxExploreDisplay.Text = m_selectedGen5XMLPath;
            }
        }
    }
}
