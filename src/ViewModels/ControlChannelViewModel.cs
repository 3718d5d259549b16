/*
 * Drives one channel's levels panel by tying the black point, white point and gamma of one scene
 * volume to bindable properties, and redraws marker lines, gradient stops, a log-scaled histogram
 * and a gamma curve as path strings. Each point or gamma setter clamps its value, redraws, stores
 * it as the volume's pending value, raises change notification and asks the scene to update that
 * channel. The marker drawers record the pixel columns that bound the gamma curve, so they must
 * run before DrawGammaCurve. Gamma is kept both as an exponent and as a percent, 0.5 raised to
 * 1/gamma, which SetGamma turns back into the exponent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NS_3D_Projection.ViewModels
{
    internal class ControlChannelViewModel : NotifyPropertyChanged
    {
        internal Scene theScene;
        internal Volume thisVolume;
        internal int Index;
        /// <summary>
        /// Span between the reset black and white points; Spacing is the smallest gap kept between
        /// the two points.
        /// </summary>
        internal double Range;
        internal double Spacing;
        /// <summary>
        /// Pixel columns of the black and white markers, written by the marker drawers and read by
        /// DrawGammaCurve and DrawGammaSlider as the ends of the curve.
        /// </summary>
        internal int GammaStartPixel;
        internal int GammaEndPixel;
        /// <summary>
        /// Graph height in pixels; y grows downward, so this is the baseline of the histogram and
        /// of the gamma curve.
        /// </summary>
        float GraphHeight = 69;

        public ControlChannelViewModel(ref Scene p_theScene, int p_Index)
        {
            theScene = p_theScene;
            Index = p_Index;
            thisVolume = theScene.VolumeChannels[Index];

            Range = (thisVolume.WhitePointReset - thisVolume.BlackPointReset);
            // With reset points 0 and 4095, Range is 4095 and Spacing is Math.Round(40.95) = 41,
            // so the white slider runs 41..4095 and the black slider 0..4054.
            Spacing = Math.Round(Range * 0.01);     // 1% of full range
            MinLightValue = thisVolume.BlackPointReset + Spacing;
            MinDarkValue = thisVolume.BlackPointReset;
            // MaxLightValue must be set before RefreshFromSource, because the marker and gradient
            // drawers divide by it; a zero would give a non-finite value that Convert.ToInt32
            // rejects.
            MaxLightValue = thisVolume.WhitePointReset;
            MaxDarkValue = thisVolume.WhitePointReset - Spacing;

            // Goes through the property setters, so markers, gradient and curve get drawn and the
            // scene is told of each value.
            RefreshFromSource();
            DrawHistogram();
            DrawGammaCurve();
        }

        public double WhitePoint
        {
            get { return thisVolume.WhitePointPending; }
            set
            {
                // Keeps white at least Spacing above black: with black 1000, Spacing 41 and an
                // input of 900, white becomes 1041, but never more than the reset white point.
                if (value < (thisVolume.BlackPoint + Spacing))
                    value = Math.Min((thisVolume.BlackPoint + Spacing), (thisVolume.WhitePointReset));
                // The marker drawer sets GammaEndPixel, so it has to run before DrawGammaCurve or
                // the curve would use the old end.
                DrawWhiteMarkerLine(value);
                UpdateGradientStop(value);
                DrawGammaCurve();
                thisVolume.WhitePointPending = value;
                OnPropertyChanged(nameof(WhitePoint));
                theScene.UpdateWhitePt(Index);
            }
        }

        public double BlackPoint
        {
            get { return thisVolume.BlackPointPending; }
            set
            {
                // Keeps black at least Spacing below white and never negative: with white 4095 and
                // Spacing 41, any input above 4054 becomes 4054.
                if (value > (thisVolume.WhitePoint - Spacing))
                    value = Math.Max(0, thisVolume.WhitePoint - Spacing);
                DrawBlackMarkerLine(value);
                UpdateGradientStart(value);
                DrawGammaCurve();
                thisVolume.BlackPointPending = value;
                OnPropertyChanged(nameof(BlackPoint));
                theScene.UpdateBlackPt(Index);
            }
        }

        double _MinLightValue;
        public double MinLightValue
        {
            get { return _MinLightValue; }
            set { _MinLightValue = value; OnPropertyChanged(nameof(MinLightValue)); }
        }

        double _MaxLightValue;
        public double MaxLightValue
        {
            get { return _MaxLightValue; }
            set { _MaxLightValue = value; OnPropertyChanged(nameof(MaxLightValue)); }
        }


        double _MinDarkValue;
        public double MinDarkValue
        {
            get { return _MinDarkValue; }
            set { _MinDarkValue = value; OnPropertyChanged(nameof(MinDarkValue)); }
        }

        double _MaxDarkValue;
        public double MaxDarkValue
        {
            get { return _MaxDarkValue; }
            set { _MaxDarkValue = value; OnPropertyChanged(nameof(MaxDarkValue)); }
        }

        double _GammaPerCent;
        /// <summary>
        /// Setting this runs SetGamma, which derives GammaValue from it, so the percent and the
        /// exponent stay in step.
        /// </summary>
        public double GammaPerCent
        {
            get { return _GammaPerCent; }
            set
            {
                _GammaPerCent = value;
                SetGamma();
                OnPropertyChanged(nameof(GammaPerCent));
            }
        }


        public double GammaValue
        {
            get { return thisVolume.GammaPending; }
            set
            {
                thisVolume.GammaPending = value;
                DrawGammaCurve();
                theScene.UpdateGamma(Index);
                OnPropertyChanged(nameof(GammaValue));
            }
        }


        string _GammaString;
        public string GammaString
        {
            get { return _GammaString; }
            set { _GammaString = value; OnPropertyChanged(nameof(GammaString)); }
        }

        string _GammaCurve;
        public string GammaCurve
        {
            get { return _GammaCurve; }
            set { _GammaCurve = value; OnPropertyChanged(nameof(GammaCurve)); }
        }

        string _GammaMargins = "0 0 0 0";
        public string GammaMargins
        {
            get { return _GammaMargins; }
            set { _GammaMargins = value; OnPropertyChanged(nameof(GammaMargins)); }
        }

        bool _IsEnabled;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                // A disabled channel is drawn at half opacity.
                Opacity = _IsEnabled ? 1.0 : 0.5;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        double _Opacity;
        public double Opacity
        {
            get { return _Opacity; }
            set { _Opacity = value; OnPropertyChanged(nameof(Opacity)); }
        }

        Brush _HistogramColor;
        public Brush HistogramColor
        {
            get { return _HistogramColor; }
            set { _HistogramColor = value; OnPropertyChanged(nameof(HistogramColor)); }
        }

        string _HistogramData;
        public string HistogramData
        {
            get { return _HistogramData; }
            set { _HistogramData = value; OnPropertyChanged(nameof(HistogramData)); }
        }


        Color _GradientColor;
        public Color GradientColor
        {
            get { return _GradientColor; }
            set { _GradientColor = value; OnPropertyChanged(nameof(GradientColor)); }
        }

        float _GradientStart;
        public float GradientStart
        {
            get { return _GradientStart; }
            set { _GradientStart = value; OnPropertyChanged(nameof(GradientStart)); }
        }

        float _GradientStop = 1f;
        public float GradientStop
        {
            get { return _GradientStop; }
            set { _GradientStop = value; OnPropertyChanged(nameof(GradientStop)); }
        }

        bool _BoxIsChecked;
        public bool BoxIsChecked
        {
            get { return _BoxIsChecked; }
            set
            {
                _BoxIsChecked = value;
                // The scene is told first, then the panel is enabled or dimmed to match the box.
                theScene.ShowChannel(Index, BoxIsChecked);
                IsEnabled = BoxIsChecked;
                OnPropertyChanged(nameof(BoxIsChecked));
            }
        }

        double _WindowWidth = 245;
        public double WindowWidth
        {
            get { return _WindowWidth; }
            set { _WindowWidth = value; OnPropertyChanged(nameof(WindowWidth)); }
        }

        string _WhiteMarkerLine;
        public string WhiteMarkerLine
        {
            get { return _WhiteMarkerLine; }
            set { _WhiteMarkerLine = value; OnPropertyChanged(nameof(WhiteMarkerLine)); }
        }
        string _BlackMarkerLine;
        public string BlackMarkerLine
        {
            get { return _BlackMarkerLine; }
            set { _BlackMarkerLine = value; OnPropertyChanged(nameof(BlackMarkerLine)); }
        }

        //---------------------------------------------------

        RelayCommand _AutoCommand;
        public RelayCommand AutoCommand
        {
            get
            {
                return _AutoCommand ??= new RelayCommand((action) =>
                {
                    AutoClicked();
                });
            }
        }

        internal void AutoClicked()
        {
            // The scene works out the auto values on the volume; black is applied before white,
            // each through its setter, so markers, gradient and scene all follow.
            theScene.AutoAdjustChannel(this.Index);
            BlackPoint = thisVolume.BlackPointAutoAdjust;
            WhitePoint = thisVolume.WhitePointAutoAdjust;
            GammaValue = thisVolume.Gamma;
            // Turns the exponent into the percent, e.g. gamma 2 gives 0.5^0.5 ≈ 0.707; setting it
            // runs SetGamma, which sets GammaValue back from the percent.
            GammaPerCent = Math.Pow(0.5, (1 / GammaValue));
        }

        RelayCommand _EnterPressed;
        public RelayCommand EnterPressed
        {
            get
            {
                return _EnterPressed ??= new RelayCommand((action) =>
                {
                    EnterKeyPressed();
                });
            }
        }

        internal void EnterKeyPressed()
        {
        }

        //---------------------------------------------------


        internal void RefreshFromSource()
        {
            BlackPoint = thisVolume.BlackPoint;
            WhitePoint = thisVolume.WhitePoint;
            GammaValue = thisVolume.Gamma;
            // Same percent derivation as in AutoClicked, e.g. gamma 1 gives 0.5.
            GammaPerCent = Math.Pow(0.5, (1 / GammaValue));
        }

        internal void DrawHistogram()
        {
            // The histogram fill and the gradient both take the volume's white color.
            System.Windows.Media.Color theColor = System.Windows.Media.Color.FromArgb(thisVolume.ColorWhite.A, thisVolume.ColorWhite.R, thisVolume.ColorWhite.G, thisVolume.ColorWhite.B);
            HistogramColor = new System.Windows.Media.SolidColorBrush(theColor);
            GradientColor = theColor;

            // Bin counts are drawn on a log10 scale relative to the largest bin; if the largest is
            // below 1, or exactly 1 so its log is 0, every ratio is 0 and the histogram is flat on
            // the baseline. The bins must not be empty, since Max throws on an empty sequence.
            int theMax = thisVolume.histogramBins.Max();
            double theDenominator = theMax < 1 ? 0 : Math.Log10(theMax);
            // Each bin takes one pixel column, so more than 256 bins clears the path and draws
            // nothing.
            if (thisVolume.histogramBins.Length > 256)
            {
                HistogramData = "";
                return;
            }
            float theY = GraphHeight;
            int i = 0;
            string thePath = "M" + 0.ToString() + "," + GraphHeight.ToString() + " L";
            foreach (int b in thisVolume.histogramBins)
            {
                double theNumerator = b <= 1 ? 0 : Math.Log10(b);
                double theRatio = theDenominator == 0 ? 0 : theNumerator / theDenominator;
                // y = 69 − 65 × ratio, so the tallest bin peaks at y 4: with a largest bin of 1000
                // and a bin of 100, the ratio is 2/3 and y rounds to 26. Bins of 0 or 1 sit on the
                // baseline.
                thePath += i.ToString() + "," + Convert.ToInt32(theY - (theY - 4) * theRatio).ToString() + " ";
                i++;
            }
            // Drops back to the baseline at the last column and returns to the origin, closing the
            // shape for filling.
            thePath += (i - 1).ToString() + "," + GraphHeight.ToString() + " 0," + GraphHeight.ToString();
            HistogramData = thePath;
        }

        internal void DrawGammaCurve()
        {
            // Exponents outside the 0.01..10 range that SetGamma enforces leave the last curve as
            // it was.
            if (GammaValue > 10 || GammaValue < 0.01f)
                return;
            DrawGammaSlider();
            double Gamma = GammaValue;
            float Range = GammaEndPixel - GammaStartPixel;

            GammaCurve = "M" + GammaStartPixel.ToString() + "," + GraphHeight.ToString() + " L";
            // One point per pixel between the markers, y = 69 − 69 × (i/Range)^(1/gamma): with
            // gamma 2 and Range 100, i = 25 gives 0.5 and y 34.5. If the white marker is not right
            // of the black one, only the start point is emitted.
            for (int i = 1; i <= Range; i++)
            {
                double x = Math.Pow(i / Range, (1 / Gamma));
                // Invariant culture keeps a period as the decimal mark, since a comma already
                // separates x from y in the path text.
                GammaCurve += (GammaStartPixel + i).ToString() + "," + (GraphHeight - (x * GraphHeight)).ToString(CultureInfo.InvariantCulture) + " ";
            }
        }

        internal void DrawGammaSlider()
        {
            // Places the gamma slider at the midpoint between the two markers, as a left margin.
            int theSplitPoint = (GammaEndPixel + GammaStartPixel) / 2;
            GammaMargins = theSplitPoint.ToString() + " 0 0 0";
        }

        internal void SetGamma()
        {
            bool theLogArgumentFlag = false;
            // Inverts percent = 0.5^(1/gamma): a percent of 0.707 gives about 2. A percent of
            // exactly 1 or above gives a non-positive result, and one nearing 1 from below grows
            // without bound, so both are clamped.
            double theLogArgument = Math.Log(0.5) / Math.Log(GammaPerCent);
            if (theLogArgument < 0.01f)
            {
                theLogArgument = 0.01f;
                theLogArgumentFlag = true;
            }
            if (theLogArgument > 10)
            {
                theLogArgument = 10;
                theLogArgumentFlag = true;
            }
            // When clamped, the percent is rewritten to match the clamped exponent; that re-enters
            // SetGamma with an in-range value, which then sets GammaValue.
            if (theLogArgumentFlag)
            {
                double recomputedPercent = Math.Pow(0.5, (1 / theLogArgument));
                GammaPerCent = recomputedPercent;
            }
            else
                GammaValue = theLogArgument;

            // Shows the exponent with two decimals.
            GammaString = GammaValue.ToString("F2");
        }

        internal void DrawWhiteMarkerLine(double value)
        {
            string theMarkerLineString;
            // Scales the value against MaxLightValue over the width less two pixels: with a
            // maximum of 4095 and width 245, a white point of 4095 lands at x 243. The line spans
            // y 0 to 70.
            int x = Convert.ToInt32((value / MaxLightValue) * (WindowWidth - 2));
            theMarkerLineString = x.ToString();
            WhiteMarkerLine = "M" + theMarkerLineString + ",0 L" + theMarkerLineString + ",70";
            GammaEndPixel = x;
        }

        internal void DrawBlackMarkerLine(double value)
        {
            string theMarkerLineString;
            // Scales over the full width, so a black point of 0 lands at x 0 and 2047.5 of 4095 at
            // about 122.
            int x = Convert.ToInt32((value / MaxLightValue) * WindowWidth);
            theMarkerLineString = x.ToString();
            BlackMarkerLine = "M" + theMarkerLineString + ",0 L" + theMarkerLineString + ",70";
            GammaStartPixel = x;
        }

        internal void UpdateGradientStop(double value)
        {
            // Gradient offsets are fractions of MaxLightValue, so 2047.5 of 4095 gives 0.5.
            GradientStop = (float)(value / MaxLightValue);
        }

        internal void UpdateGradientStart(double value)
        {
            GradientStart = (float)(value / MaxLightValue);
        }
    }
}
