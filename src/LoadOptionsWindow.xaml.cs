/*
 * Modal dialog that lets the user choose which channels to load, an optional crop of the X, Y and
 * Z ranges, a downsizing percentage and refractive index correction before an image stack is
 * opened. The constructor copies the current ViewerStartupInfo into the controls, and OkToClose
 * reads them back, validating fields through EvaluateDimension and writing the results into the
 * same startup info object. OK closes only when OkToClose succeeds; OK and Cancel both restore the
 * dimmed parent window's opacity before closing. Y coordinates are mirrored between the stored
 * values and the ones shown in the controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NS_3D_Projection.Views;

namespace NS_3D_Projection
{
    /// <summary>
    /// Interaction logic for LoadOptionsWindow.xaml
    /// </summary>
    public partial class LoadOptionsWindow : Window
    {
        #region Private Variables
        /// <summary>
        /// Startup options shown by the dialog; OkToClose overwrites its channel list, crop ranges
        /// and correction settings in place, including on attempts that fail validation part way.
        /// </summary>
        public ViewerStartupInfo localStartupInfo;

        Window parentWindow;

        /// <summary>
        /// Upper bound in percent for the custom downsizing value, set by the constructor from
        /// whether the performance option is locked.
        /// </summary>
        double CustomMax = 100.0;
        #endregion

        #region Internal fields
        /// <summary>
        /// Hide-on-start choice reported back to the caller; it is updated from the check box only
        /// when OK succeeds, and cleared by the constructor when a hidden start fails validation.
        /// </summary>
        internal bool CheckBoxHideChecked;
        #endregion

        // Constructor
        public LoadOptionsWindow(ViewerStartupInfo startupInfo, Window p_parentWindow,
                                 bool p_HideOnStart, bool p_CheckBoxHideChecked)
        {
            InitializeComponent();

            parentWindow = p_parentWindow;
            // Dims the parent while this dialog is open; OK and Cancel set it back to 1.0.
            parentWindow.Opacity = 0.5;

            this.Owner = parentWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            localStartupInfo = startupInfo;

            // Rebuild the window controls
            int channels = localStartupInfo.NumChannels();
            for (int j = 0; j < channels; j++)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Content = localStartupInfo.ChannelName(j);
                // With no channel list saved yet, every channel starts checked; otherwise a box is
                // checked only if its name is already in the list.
                if (localStartupInfo.NumChannelsToLoad() == 0)
                    checkBox.IsChecked = true;
                else
                    checkBox.IsChecked = localStartupInfo.LoadChannelExists(localStartupInfo.ChannelName(j));
                UcSettings.ChannelCheckBoxes.Children.Add(checkBox);
            }

            UcSettings.SetMaxDimensions(localStartupInfo.FullImageDims[0], localStartupInfo.FullImageDims[1],
                localStartupInfo.FullImageDims[2]);
            // Y is shown mirrored: with 100 rows, a stored range of 11..40 gives yBottom 90 and
            // yTop 61, the same flip that OkToClose reverses.
            int yBottom = localStartupInfo.FullImageDims[1] - (localStartupInfo.ImageDimsBegin[1] - 1);
            int yTop = localStartupInfo.FullImageDims[1] - (localStartupInfo.ImageDimsEnd[1] - 1);
            UcSettings.InitializeDimensions(
                localStartupInfo.ImageDimsBegin[0],
                localStartupInfo.ImageDimsEnd[0],
                yTop,
                yBottom,
                localStartupInfo.ImageDimsBegin[2],
                localStartupInfo.ImageDimsEnd[2]);

            // The crop option is preselected unless the stored range covers every axis from 1 to
            // its full size, and the dimension fields are editable only for a crop.
            bool fullStackCheck = localStartupInfo.ImageDimsBegin[0] == 1 && localStartupInfo.ImageDimsEnd[0] == localStartupInfo.FullImageDims[0] &&
                             localStartupInfo.ImageDimsBegin[1] == 1 && localStartupInfo.ImageDimsEnd[1] == localStartupInfo.FullImageDims[1] &&
                             localStartupInfo.ImageDimsBegin[2] == 1 && localStartupInfo.ImageDimsEnd[2] == localStartupInfo.FullImageDims[2];
            UcSettings.FullStack.IsChecked = fullStackCheck;
            UcSettings.CropStack.IsChecked = !fullStackCheck;
            UcSettings.Dimensions.IsEnabled = !fullStackCheck;

            // Populate performance based downsizing fields
            UcSettings.DownSizingOff.IsChecked = localStartupInfo.PerformanceOptionSelected == LoadOption.Off;
            UcSettings.DownSizingAuto.IsChecked = localStartupInfo.PerformanceOptionSelected == LoadOption.Auto;
            UcSettings.DownSizingCustom.IsChecked = localStartupInfo.PerformanceOptionSelected == LoadOption.Custom;
            if (localStartupInfo.PerformanceOptionLocked)
            {
                UcSettings.DownSizingOff.IsEnabled = false;
                // When locked, Off is unavailable and the custom percentage cannot exceed the
                // automatic factor; for example, an auto factor of 0.4 caps input at 40.
                CustomMax = localStartupInfo.DownsampleFactorAuto * 100.0;
            }
            else
            {
                UcSettings.DownSizingOff.IsEnabled = true;
                CustomMax = 100.0;
            }
            // The stored fraction is shown as a percentage, so 0.25 displays as 25; OkToClose
            // divides by 100 again.
            UcSettings.DownSizeFactor.Text = (localStartupInfo.DownsampleFactorCustom * 100.0).ToString();

            // Populate refractive index based custom correction fields
            UcSettings.RefractionOff.IsChecked = localStartupInfo.RefractionCorrectionSelected == LoadOption.Off;
            UcSettings.RefractionAuto.IsChecked = localStartupInfo.RefractionCorrectionSelected == LoadOption.Auto;
            UcSettings.RefractionCustom.IsChecked = localStartupInfo.RefractionCorrectionSelected == LoadOption.Custom;
            // The text boxes show the custom indices only when custom correction is selected, and
            // otherwise the regular sample and immersion indices, each with three decimals.
            if (UcSettings.RefractionCustom.IsChecked == true)
            {
                UcSettings.RefractionSample.Text = localStartupInfo.RefrIndexCustomSample.ToString("F3");
                UcSettings.RefractionImmersion.Text = localStartupInfo.RefrIndexCustomImmersion.ToString("F3");
            }
            else
            {
                UcSettings.RefractionSample.Text = localStartupInfo.RefrIndexSample.ToString("F3");
                UcSettings.RefractionImmersion.Text = localStartupInfo.RefrIndexImmersion.ToString("F3");
            }

            CheckBoxHideChecked = p_CheckBoxHideChecked;
            CheckBoxHideOnStart.IsChecked = CheckBoxHideChecked;

            // A hide-on-start request runs the full validation now; if it fails, an error box has
            // already been shown and the hide flag is cleared.
            if (p_HideOnStart && !OkToClose())
                CheckBoxHideChecked = false;
        }

        #region Event Handlers
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Failure leaves the dialog open with the parent still dimmed so the user can correct
            // the input.
            if (OkToClose())
            {
                CheckBoxHideChecked = CheckBoxHideOnStart.IsChecked == true;

                parentWindow.Opacity = 1.0;
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Validates the controls in turn and stops at the first failure after showing a message;
        /// fields checked before that point have already been written to localStartupInfo. Returns
        /// true only when all sections pass.
        /// </summary>
        bool OkToClose()
        {
            // Remove the old channels from the list
            localStartupInfo.ClearChannelsToLoad();

            // The channel list is rebuilt from scratch, so unchecking a box removes that channel;
            // boxes with empty text are skipped.
            foreach (UIElement ui in UcSettings.ChannelCheckBoxes.Children)
            {
                CheckBox cb = ui as CheckBox;
                // Conditionally update the list of selected channels
                if (cb.IsChecked == true && cb.Content.ToString().Length > 0)
                    localStartupInfo.AddChannelToLoad(cb.Content.ToString());
            }

            // Check that there is at least one channel selected
            if (localStartupInfo.NumChannelsToLoad() == 0)
            {
                // The dialog is dimmed while each error box is shown and restored afterward.
                Opacity = 0.5;
                MsgBox msg = new MsgBox("No channels have been selected.", this);
                msg.ShowDialog();
                Opacity = 1.0;

                return false;
            }

            // Full stack ignores the text fields and resets every axis to 1 through its full size.
            if (UcSettings.FullStack.IsChecked == true)
            {
                localStartupInfo.ImageDimsBegin[0] = 1;
                localStartupInfo.ImageDimsEnd[0] = localStartupInfo.FullImageDims[0];
                localStartupInfo.ImageDimsBegin[1] = 1;
                localStartupInfo.ImageDimsEnd[1] = localStartupInfo.FullImageDims[1];
                localStartupInfo.ImageDimsBegin[2] = 1;
                localStartupInfo.ImageDimsEnd[2] = localStartupInfo.FullImageDims[2];
            }
            else
            {
                // Dimension evaluations
                if (!EvaluateDimension(UcSettings.XBegin.Text, 1, localStartupInfo.FullImageDims[0] - 1,
                     ref localStartupInfo.ImageDimsBegin[0], "X dimension start"))
                    return false;
                // Each end bound starts one above the begin value just stored, so an end must
                // exceed its begin, and a begin can be at most the size minus one.
                if (!EvaluateDimension(UcSettings.XEnd.Text, localStartupInfo.ImageDimsBegin[0] + 1, localStartupInfo.FullImageDims[0],
                     ref localStartupInfo.ImageDimsEnd[0], "X dimension end"))
                    return false;

                if (!EvaluateDimension(UcSettings.YBegin.Text, 1, localStartupInfo.FullImageDims[1] - 1,
                     ref localStartupInfo.ImageDimsBegin[1], "Y dimension start"))
                    return false;
                if (!EvaluateDimension(UcSettings.YEnd.Text, localStartupInfo.ImageDimsBegin[1] + 1, localStartupInfo.FullImageDims[1],
                     ref localStartupInfo.ImageDimsEnd[1], "Y dimension end"))
                    return false;

                if (!EvaluateDimension(UcSettings.ZBegin.Text, 1, localStartupInfo.FullImageDims[2] - 1,
                     ref localStartupInfo.ImageDimsBegin[2], "Z-slices start"))
                    return false;
                if (!EvaluateDimension(UcSettings.ZEnd.Text, localStartupInfo.ImageDimsBegin[2] + 1, localStartupInfo.FullImageDims[2],
                     ref localStartupInfo.ImageDimsEnd[2], "Z-slices end"))
                    return false;

                // At this point the Y slots hold the mirrored on-screen values; swapping and
                // flipping them restores stored order, so with 100 rows, entries 61..90 become
                // 11..40.
                int temp = localStartupInfo.ImageDimsEnd[1];  // Store old tempYTop
                localStartupInfo.ImageDimsEnd[1] = localStartupInfo.FullImageDims[1] - (localStartupInfo.ImageDimsBegin[1] - 1);
                localStartupInfo.ImageDimsBegin[1] = localStartupInfo.FullImageDims[1] - (temp - 1);
            }

            // Performance based memory download evaluation
            if (UcSettings.DownSizingOff.IsChecked == true)
                localStartupInfo.PerformanceOptionSelected = LoadOption.Off;
            else if (UcSettings.DownSizingAuto.IsChecked == true)
                localStartupInfo.PerformanceOptionSelected = LoadOption.Auto;
            else if (UcSettings.DownSizingCustom.IsChecked == true)
            {
                localStartupInfo.PerformanceOptionSelected = LoadOption.Custom;
                // percentage range is 1 to 100% if unlocked 1 to Auto(%) if locked
                double downSizeOut;
                // Accepts 1 through CustomMax inclusive; a non-numeric entry fails the parse and
                // reports the same range message.
                if (double.TryParse(UcSettings.DownSizeFactor.Text, out downSizeOut) &&
                    downSizeOut >= 1.0 && downSizeOut <= CustomMax)
                {
                    localStartupInfo.DownsampleFactorCustom = downSizeOut / 100.0;
                }
                else
                {
                    Opacity = 0.5;
                    MsgBox msgBadPerf = new MsgBox("The downsizing value is out of range\r\n" +
                        "The value must be in the range of 1 .. " + CustomMax.ToString(), this);
                    msgBadPerf.ShowDialog();
                    Opacity = 1.0;
                    return false;
                }
            }

            // Refraction Index Correction
            if (UcSettings.RefractionOff.IsChecked == true)
                localStartupInfo.RefractionCorrectionSelected = LoadOption.Off;
            else if (UcSettings.RefractionAuto.IsChecked == true)
                localStartupInfo.RefractionCorrectionSelected = LoadOption.Auto;
            else if (UcSettings.RefractionCustom.IsChecked == true)
            {
                localStartupInfo.RefractionCorrectionSelected = LoadOption.Custom;
                double s = 1.0, i = 1.0;
                // Both indices must parse and lie strictly between 0 and 3; the stored custom
                // values change only when both pass.
                if (double.TryParse(UcSettings.RefractionSample.Text, out s) &&
                    double.TryParse(UcSettings.RefractionImmersion.Text, out i) &&
                    s > 0 && s < 3 && i > 0 && i < 3)
                {
                    localStartupInfo.RefrIndexCustomSample = s;
                    localStartupInfo.RefrIndexCustomImmersion = i;
                }
                else
                {
                    Opacity = 0.5;
                    MsgBox msgRIndex = new MsgBox("Please check and reenter refractive indices", this);
                    msgRIndex.ShowDialog();
                    Opacity = 1.0;

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses an integer and writes it through nValue only when it lies within nMin..nMax
        /// inclusive; otherwise nValue is left unchanged and a range message naming strErrorMsg is
        /// shown.
        /// </summary>
        private bool EvaluateDimension(string strField, int nMin, int nMax, ref int nValue, string strErrorMsg)
        {
            bool result = false;

            if (int.TryParse(strField, out int temp) && temp >= nMin && temp <= nMax)
            {
                nValue = temp;
                result = true;
            }
            else
            {
                Opacity = 0.5;
                MsgBox msg = new MsgBox(strErrorMsg + " value is out of range\r\n" +
                                        "The value must be in the range of " + nMin.ToString() +
                                        " .. " + nMax.ToString(), this);
                msg.ShowDialog();
                Opacity = 1.0;
            }

            return result;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel does not undo changes written to localStartupInfo by an earlier OK attempt
            // that failed validation.
            parentWindow.Opacity = 1.0;
            DialogResult = false;
            Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, so other buttons are ignored; this lets the
            // user drag the window by its body.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void SettingsInfo_Click(object sender, RoutedEventArgs e)
        {
            // The help viewer opens modeless and owned by this dialog, so it stays above the
            // dialog without blocking input.
            RTFViewer viewer = new RTFViewer("HelpLoadOptions.rtf");
            viewer.Owner = this;
            viewer.Show();
        }
        #endregion
    }
}
