using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Kitware.VTK;
using NS_3D_Projection.ViewModels;

namespace NS_3D_Projection
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the viewer's main window. It holds the log, the
    /// preferences and the VTK view, opens an image set and shows one channel control per volume.
    /// </summary>
    public partial class MainWindow : Window
    {
        private vtkFileOutputWindow m_logger;
        private Preferences m_prefs;
        private string m_prefsFile;
        private RenderWindowControl m_renderCtrl;
        private Scene m_scene;
        private ViewerStartupInfo m_startupInfo;
        private List<ControlChannelViewModel> m_channelModels = new List<ControlChannelViewModel>();
        private string m_author;
        private Views.VideoSettings m_videoSettings;

        /// <summary>
        /// Path of the image set's XML file; ManualLoadWindow hands over the one it selected.
        /// </summary>
        internal string m_gen5XMLPath = "";

        public MainWindow()
        {
            InitializeComponent();

            // The logger that Scene and ViewerStartupInfo write to
            m_logger = vtkFileOutputWindow.New();
            m_logger.SetFileName(App.logLocation + "log.txt");

            m_prefsFile = App.logLocation + "Preferences.xml";
            m_prefs = (Preferences)Utils.DeserializeObject(m_prefsFile, typeof(Preferences)) ?? new Preferences();
            WindowState = m_prefs.eWindowState;
            Top = m_prefs.dTop;
            Left = m_prefs.dLeft;
            Width = m_prefs.dWidth;
            Height = m_prefs.dHeight;

            m_author = Environment.UserName;

            m_renderCtrl = new RenderWindowControl();
            RenderHost.Child = m_renderCtrl;
            m_scene = new Scene(ref m_logger);
        }

        /// <summary>
        /// Once the view is up, joins the scene to it and opens the image set: the one named on
        /// the command line, else the one the user picks.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_scene.RenderWndCtrl = m_renderCtrl;
            m_scene.RenderWnd = m_renderCtrl.RenderWindow;
            m_scene.Renderer = m_renderCtrl.RenderWindow.GetRenderers().GetFirstRenderer();

            if (App.cmdLineArgs != null)
            {
                m_gen5XMLPath = App.cmdLineArgs[0];
                BeginLoadNow(false);
            }
            else
            {
                ShowManualLoad();
            }
        }

        private void ButtonLoad_Click(object sender, RoutedEventArgs e)
        {
            ShowManualLoad();
        }

        private void ShowManualLoad()
        {
            ManualLoadWindow wndLoad = new ManualLoadWindow(this, m_gen5XMLPath, m_author);
            wndLoad.Owner = this;
            wndLoad.ShowDialog();
        }

        /// <summary>
        /// Shows a message under a title; a null message shows nothing.
        /// </summary>
        internal void MessageUser(string p_message, string p_title)
        {
            if (p_message != null)
                Utils.DisplayMessage(p_message, p_title);
        }

        /// <summary>
        /// Keeps the author and the image set's path for the next manual load, and saves the
        /// preferences.
        /// </summary>
        internal void UpdatePrefsAndRecentFilesUsed(string p_author)
        {
            m_author = p_author;
            SavePreferences();
        }

        private void SavePreferences()
        {
            m_prefs.eWindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
            if (WindowState == WindowState.Normal)
            {
                m_prefs.dTop = Top;
                m_prefs.dLeft = Left;
                m_prefs.dWidth = Width;
                m_prefs.dHeight = Height;
            }
            Utils.SerializeObject(m_prefsFile, typeof(Preferences), m_prefs);
        }

        /// <summary>
        /// Opens the image set at m_gen5XMLPath, replacing one already loaded.
        /// </summary>
        /// <param name="p_showLoadOptions">Show the Load Options dialog even when the preferences hide it on start.</param>
        internal void BeginLoadNow(bool p_showLoadOptions)
        {
            if (m_startupInfo != null)
            {
                ClearScene();
                m_startupInfo.Cleanup(ref m_logger);
                m_startupInfo = null;
            }

            ViewerStartupInfo info = new ViewerStartupInfo();
            if (!info.GatherStartupInfo(m_gen5XMLPath, ref m_logger))
            {
                MessageUser(info.GetErrors(), "Unable to open the image set");
                return;
            }
            m_startupInfo = info;

            if (info.PerformanceOptionWarn)
            {
                MessageUser("The system's free memory is low for this image set: it is loaded at the smallest size, " +
                    "and the viewer may still run out of memory.", "Low memory");
            }

            if (!m_scene.GetOpenGLVersion(ref info, true))
            {
                MessageUser("This system's graphics cannot render the image set. The viewer will close.", "Graphics not supported");
                Close();
                return;
            }

            bool hideOnStart = !p_showLoadOptions && m_prefs.HideLoadOptionsOnStartup;
            LoadOptionsWindow wndOptions = new LoadOptionsWindow(info, this, hideOnStart, m_prefs.HideLoadOptionsOnStartup);
            if (hideOnStart && wndOptions.CheckBoxHideChecked)
            {
                // Its constructor dims this window, which only OK and Cancel undo
                Opacity = 1.0;
            }
            else if (wndOptions.ShowDialog() != true)
            {
                return;
            }
            m_prefs.HideLoadOptionsOnStartup = wndOptions.CheckBoxHideChecked;

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            bool loaded = false;
            Task taskLoad = new Task(() => { loaded = m_scene.LoadVolumeAsync(ref info, true, tokenSource.Token); });
            new MsgBox("Loading " + info.ExptName + "...", "Cancel").ShowDialogAsWaitTask(this, taskLoad, tokenSource);
            if (taskLoad.IsFaulted)
                m_logger.DisplayErrorText(taskLoad.Exception.ToString());
            if (!loaded)
            {
                ClearScene();
                if (info.FatalErrorCode != ViewerConsts.SceneFatalError.CanceledNoError)
                    MessageUser("Loading the image set failed (" + info.FatalErrorCode + ").\n" + info.GetErrors(), "Unable to load the image set");
                return;
            }

            // The scene made one volume for each channel to load, in channel order
            int volume = 0;
            for (int i = 0; i < info.NumChannels(); i++)
            {
                if (!info.LoadChannelExists(info.ChannelName(i)))
                    continue;
                ControlChannelViewModel model = new ControlChannelViewModel(ref m_scene, volume++);
                Views.ChannelControl control = new Views.ChannelControl();
                control.DataContext = model;
                control.ChannelName.Text = info.ChannelName(i);
                model.BoxIsChecked = info.ChannelVisibleSolnefen(info.ChannelIndex(i));
                ChannelPanel.Children.Add(control);
                m_channelModels.Add(model);
            }
            ShowCommands(true);
        }

        /// <summary>
        /// Enables the scene's commands, or not, and shows the scene's state in them.
        /// </summary>
        private void ShowCommands(bool p_enabled)
        {
            CommandBar.IsEnabled = p_enabled;
            ToggleSliceX.IsChecked = m_scene.SliceWidgetXOn;
            ToggleSliceY.IsChecked = m_scene.SliceWidgetYOn;
            ToggleSliceZ.IsChecked = m_scene.SliceWidgetZOn;
            ToggleBox.IsChecked = m_scene.BoundingBoxOn;
            ToggleAxes.IsChecked = m_scene.OrientationAxesOn;
            TextZZoom.Text = m_scene.ZZoom.ToString();
        }

        private void ToggleSlice_Click(object sender, RoutedEventArgs e)
        {
            int axis = Convert.ToInt32(((ToggleButton)sender).Tag);
            bool on = ((ToggleButton)sender).IsChecked == true;
            if (axis == 0)
                m_scene.SliceWidgetXOn = on;
            else if (axis == 1)
                m_scene.SliceWidgetYOn = on;
            else
                m_scene.SliceWidgetZOn = on;
            m_scene.SliceWidgetOn(axis, on);
        }

        private void ToggleBox_Click(object sender, RoutedEventArgs e)
        {
            m_scene.BoundingBoxOn = ToggleBox.IsChecked == true;
            m_scene.ShowBoundingBox(m_scene.BoundingBoxOn);
        }

        private void ToggleAxes_Click(object sender, RoutedEventArgs e)
        {
            m_scene.OrientationAxesOn = ToggleAxes.IsChecked == true;
            m_scene.ShowOrientationAxes(m_scene.OrientationAxesOn);
        }

        private void ButtonView_Click(object sender, RoutedEventArgs e)
        {
            m_scene.SetPerspective(Enum.Parse<ViewerConsts.ScenePerspective>((string)((Button)sender).Tag));
        }

        private void TextZZoom_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                ApplyZZoom();
        }

        private void ButtonZZoom_Click(object sender, RoutedEventArgs e)
        {
            ApplyZZoom();
        }

        /// <summary>
        /// Stretches Z by the percentage typed; anything else shows the current one again.
        /// </summary>
        private void ApplyZZoom()
        {
            if (int.TryParse(TextZZoom.Text, out int zoom) && zoom > 0)
            {
                m_scene.ZZoom = zoom;
                m_scene.UpdateZZoom();
            }
            TextZZoom.Text = m_scene.ZZoom.ToString();
        }

        private void ButtonAutoAll_Click(object sender, RoutedEventArgs e)
        {
            m_scene.AutoAdjustAll();
            foreach (ControlChannelViewModel model in m_channelModels)
                model.RefreshFromSource();
        }

        private void ButtonResetAll_Click(object sender, RoutedEventArgs e)
        {
            m_scene.ResetAll();
            foreach (ControlChannelViewModel model in m_channelModels)
                model.RefreshFromSource();
        }

        private void ButtonScreenShot_Click(object sender, RoutedEventArgs e)
        {
            m_scene.ScreenShot();
        }

        /// <summary>
        /// Records a spinning movie as the video settings say, until done or canceled.
        /// </summary>
        private void ButtonRecord_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = "Save Movie";
            dlg.Filter = "AVI movies (*.avi)|*.avi";
            if (dlg.ShowDialog(this) != true)
                return;
            string movieFile = dlg.FileName;

            m_scene.VideoHiResOption = m_prefs.VideoInHiRes;
            m_scene.VideoSpinAxis = m_prefs.VideoAxisOfRotation;
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            Task taskMovie = new Task(() => m_scene.RecordVideoAsync(movieFile, tokenSource.Token));
            new MsgBox("Recording the movie...", "Cancel").ShowDialogAsWaitTask(this, taskMovie, tokenSource);
        }

        /// <summary>
        /// Shows or hides the video settings, one window kept while it is open; its choices go
        /// into the preferences.
        /// </summary>
        private void ButtonVideoSettings_Click(object sender, RoutedEventArgs e)
        {
            if (m_videoSettings == null)
            {
                m_videoSettings = new Views.VideoSettings(this, ref m_prefs);
                m_videoSettings.Closed += (s, a) => m_videoSettings = null;
                m_videoSettings.HideWindow();
            }
            m_videoSettings.ToggleView();
        }

        /// <summary>
        /// Clears the scene's volumes, if any, and their channel controls.
        /// </summary>
        private void ClearScene()
        {
            ChannelPanel.Children.Clear();
            m_channelModels.Clear();
            ShowCommands(false);
            if (m_scene.VolumeChannels == null)
                return;
            // A canceled load leaves the volumes it did not reach empty
            m_scene.VolumeChannels = Array.FindAll(m_scene.VolumeChannels, v => v != null);
            m_scene.Clear();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SavePreferences();
            if (m_startupInfo != null)
                m_startupInfo.Cleanup(ref m_logger);
        }
    }
}
