/*
 * Edits the crop box of a 3D stack and chooses the downsizing and refraction modes.
 * SetMaxDimensions stores the stack size and draws the XY outline. InitializeDimensions then fills
 * the six range fields, whose checks read those maxima, so the calls must come in that order.
 * Every key release in a range field revalidates its group, then either draws the range or clears
 * it on the XY graphic or the Slices control. Radio handlers enable or grey out the panel that
 * belongs to each mode.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NS_3D_Projection.Views
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        /// <summary>
        /// Stack sizes default to 1 until SetMaxDimensions runs; at 1 no begin value can pass,
        /// because its upper bound is 0.
        /// </summary>
        internal int Xmax = 1;
        internal int Ymax = 1;
        internal int Zmax = 1;

		public Settings()
		{
			InitializeComponent();
		}

		internal void SetMaxDimensions(int p_Xmax, int p_Ymax, int p_Zmax)
		{
			this.Xmax = p_Xmax;
			this.Ymax = p_Ymax;
			this.Zmax = p_Zmax;
			this.XYDimensions.DrawGraphic(Xmax, Ymax);
		}

		internal void InitializeDimensions(int p_XBegin, int p_XEnd, int p_YBegin, int p_YEnd, int p_ZBegin, int p_ZEnd)
		{
			this.XBegin.Text = p_XBegin.ToString();
			this.XEnd.Text = p_XEnd.ToString();
			this.YBegin.Text = p_YBegin.ToString();
			this.YEnd.Text = p_YEnd.ToString();
			this.EvaluateXYRange();
			this.ZBegin.Text = p_ZBegin.ToString();
			this.ZEnd.Text = p_ZEnd.ToString();
			this.EvaluateZRange();
		}

		/// <summary>
		/// Choosing the full stack greys out and locks the crop fields; CropStack_Checked reverses
		/// this.
		/// </summary>
		private void FullStack_Checked(object sender, RoutedEventArgs e)
		{
			this.Dimensions.IsEnabled = false;
			this.Dimensions.Opacity = 0.5;
		}

		private void CropStack_Checked(object sender, RoutedEventArgs e)
		{
			this.Dimensions.IsEnabled = true;
			this.Dimensions.Opacity = 1.0;
		}

		private void DownSizingOff_Checked(object sender, RoutedEventArgs e)
		{
			this.EvaluateRadioButton(sender, e);
		}

		private void DownSizingAuto_Checked(object sender, RoutedEventArgs e)
		{
			this.EvaluateRadioButton(sender, e);
		}

		private void DownSizingCustom_Checked(object sender, RoutedEventArgs e)
		{
			this.EvaluateRadioButton(sender, e);
		}

		private void EvaluateRadioButton(object sender, RoutedEventArgs e)
		{
			RadioButton btn = sender as RadioButton;
			if (btn.IsChecked.Value)
			{
				// Only the custom option unlocks its parameter panel; the other two options grey
				// it out.
				bool bEnabled = btn.Name == "DownSizingCustom";
				// Checked can fire while the XAML is still loading, before CustomParameters has
				// been assigned.
				if (this.CustomParameters != null)
				{
					this.CustomParameters.IsEnabled = bEnabled;
					this.CustomParameters.Opacity = bEnabled ? 1.0 : 0.5;
				}
			}
		}

		private bool EvaluateDimension(string strField, int nMin, int nMax)
		{
			int nTest;
			// Accepts only whole numbers from nMin to nMax inclusive; empty or non-numeric text
			// fails.
			if (int.TryParse(strField, out nTest) && nTest >= nMin &&  nTest <= nMax)
				return true;
			else
				return false;
		}

		private void RefractionOff_Checked(object sender, RoutedEventArgs e)
		{
			this.EvaluateRefractionOpts(sender, e);
		}

		private void RefractionAuto_Checked(object sender, RoutedEventArgs e)
		{
			this.EvaluateRefractionOpts(sender, e);
		}

		private void RefractionCustom_Checked(object sender, RoutedEventArgs e)
		{
			this.EvaluateRefractionOpts(sender, e);
		}

		private void EvaluateRefractionOpts(object sender, RoutedEventArgs e)
		{
			RadioButton btn = sender as RadioButton;
			if (btn.IsChecked.Value)
			{
				bool bEnabled = btn.Name == "RefractionCustom";
				if (this.CustomIndices != null)
				{
					this.CustomIndices.IsEnabled = bEnabled;
					this.CustomIndices.Opacity = bEnabled ? 1.0 : 0.5;
				}
			}
		}

		private void XBegin_KeyUp(object sender, KeyEventArgs e)
		{
			this.EvaluateXYRange();
		}

		private void XEnd_KeyUp(object sender, KeyEventArgs e)
		{
			this.EvaluateXYRange();
		}

		private void EvaluateXYRange()
		{
			// The short-circuit order matters: each End check parses its Begin field, and it is
			// reached only after that Begin check has passed.
			if (this.XBeginIsValid() && this.XEndIsValid() && this.YBeginIsValid() && this.YEndIsValid())
			{
				this.XYDimensions.SetRange(
					Convert.ToInt32(this.XBegin.Text),
					Convert.ToInt32(this.XEnd.Text),
					Convert.ToInt32(this.YBegin.Text),
					Convert.ToInt32(this.YEnd.Text)
					);
			}
			else
			{
				this.XYDimensions.ClearRange();
			}
		}

		private bool XBeginIsValid()
		{
			// Example with Xmax 100: begin may be 1 to 99, and XEndIsValid then allows values from
			// begin up to 100, so end may equal begin.
			return this.EvaluateDimension(XBegin.Text, 1, Xmax - 1);
		}

		private bool XEndIsValid()
		{
			return this.EvaluateDimension(XEnd.Text, Convert.ToInt32(this.XBegin.Text), Xmax);
		}

		private void YBegin_KeyUp(object sender, KeyEventArgs e)
		{
			this.EvaluateXYRange();
		}

		private void YEnd_KeyUp(object sender, KeyEventArgs e)
		{
			this.EvaluateXYRange();
		}

		private bool YBeginIsValid()
		{
			return this.EvaluateDimension(YBegin.Text, 1, Ymax - 1);
		}

		private bool YEndIsValid()
		{
			return this.EvaluateDimension(YEnd.Text, Convert.ToInt32(this.YBegin.Text), Ymax);
		}

		private void ZBegin_KeyUp(object sender, KeyEventArgs e)
		{
			this.EvaluateZRange();
		}

		private void ZEnd_KeyUp(object sender, KeyEventArgs e)
		{
			this.EvaluateZRange();
		}

		private void EvaluateZRange()
		{
			// Follows the same validate-or-clear rule as EvaluateXYRange, applied to the two Z
			// fields alone.
			if (this.ZBeginIsValid() && this.ZEndIsValid())
				this.Slices.SetRange(this.Zmax,
					Convert.ToInt32(this.ZBegin.Text), Convert.ToInt32(this.ZEnd.Text));
			else
				this.Slices.ClearRange();
		}

		private bool ZBeginIsValid()
		{
			return this.EvaluateDimension(ZBegin.Text, 1, Zmax - 1);
		}

		private bool ZEndIsValid()
		{
			return this.EvaluateDimension(ZEnd.Text, Convert.ToInt32(this.ZBegin.Text), Zmax);
		}
	}
}
