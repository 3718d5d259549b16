/*
 * Lets the user pick the video resolution and spin axis, writing each choice into a shared
 * Preferences object as soon as it changes, not on close. The constructor copies the current
 * preferences into the controls and starts with the panel hidden. ToggleView then alternates
 * between disabling the panel and showing the window with the panel enabled. The axis combo box
 * uses fixed indices 0 to 3 for Current, X, Y and Z, and the constructor and Axis_DropDownClosed
 * must keep that same mapping.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NS_3D_Projection.Views
{
    /// <summary>
    /// Interaction logic for VideoSettings.xaml
    /// </summary>
    public partial class VideoSettings : Window
    {
        Preferences AppPrefs;
        Window wParent;

        /// <summary>
        /// AppPrefs keeps the caller's Preferences object, so radio and combo changes write straight
        /// into it.
        /// </summary>
        public VideoSettings(Window p_wParent, ref Preferences Pref)
        {
            InitializeComponent();
            this.AppPrefs = Pref;
            this.wParent = p_wParent;

            // Setting IsChecked here can raise the Checked handlers, which only write back the
            // value just read.
            HiRes.IsChecked = AppPrefs.VideoInHiRes;
            LoRes.IsChecked = !AppPrefs.VideoInHiRes;

            switch (AppPrefs.VideoAxisOfRotation)
            {
                case ViewerConsts.SceneVideoSpinAxis.Current: cbAxis.SelectedIndex = 0;
                    break;
                case ViewerConsts.SceneVideoSpinAxis.X: cbAxis.SelectedIndex = 1;
                    break;
                case ViewerConsts.SceneVideoSpinAxis.Y: cbAxis.SelectedIndex = 2;
                    break;
                case ViewerConsts.SceneVideoSpinAxis.Z: cbAxis.SelectedIndex = 3;
                    break;
                // Any axis value outside the four known ones is shown as Current.
                default: cbAxis.SelectedIndex = 0;
                    break;
            }

            SettingsPanel.Visibility = System.Windows.Visibility.Hidden;
        }

        internal void HideWindow()
        {
            // Only disables the panel and leaves its visibility alone, so the next ToggleView
            // takes its show branch.
            SettingsPanel.IsEnabled = false;
        }

        internal void ToggleView()
        {
            if (this.SettingsPanel.IsEnabled)
                this.SettingsPanel.IsEnabled = false;
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Show();
                this.SettingsPanel.Visibility = System.Windows.Visibility.Visible;
                this.SettingsPanel.IsEnabled = true;
            }
        }

        private void ButtonHide_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleView();
        }

        private void HiRes_Checked(object sender, RoutedEventArgs e)
        {
            AppPrefs.VideoInHiRes = true;
        }

        private void LoRes_Checked(object sender, RoutedEventArgs e)
        {
            AppPrefs.VideoInHiRes = false;
        }

        private void Axis_DropDownClosed(object sender, EventArgs e)
        {
            switch (cbAxis.SelectedIndex)
            {
                case 1: AppPrefs.VideoAxisOfRotation = ViewerConsts.SceneVideoSpinAxis.X;
                    break;
                case 2: AppPrefs.VideoAxisOfRotation = ViewerConsts.SceneVideoSpinAxis.Y;
                    break;
                case 3: AppPrefs.VideoAxisOfRotation = ViewerConsts.SceneVideoSpinAxis.Z;
                    break;
                // Index 0, and also -1 when nothing is selected, both map to Current.
                case 0:
                default: AppPrefs.VideoAxisOfRotation = ViewerConsts.SceneVideoSpinAxis.Current;
                    break;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ButtonInfo_Click(object sender, RoutedEventArgs e)
        {
            RTFViewer vwrHelp = new RTFViewer("HelpVideoSettings.rtf");

            // Making this window the owner lets the viewer centre itself over it.
            vwrHelp.Owner = this;
            vwrHelp.Show();
        }
    }
}
