/*
 * Draws a scaled outline of an X by Y extent and a rectangle marking a chosen sub-range inside it.
 * DrawGraphic sets the scale from the Y maximum so the outline is always 70 pixels tall. It also
 * stores UnitsPerPixel, which SetRange divides by, so DrawGraphic must run first. Both shapes are
 * written as path markup text and parsed into geometry.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NS_3D_Projection.Views
{
	/// <summary>
	/// Interaction logic for DimensionsGraphic.xaml
	/// </summary>
	public partial class DimensionsGraphic : UserControl
	{
		private int nXMax;
		private int nYMax;
		private float XPixels;
		/// <summary>
		/// Fixed pixel height of the outline; the width follows from the X:Y ratio.
		/// </summary>
		private float YPixels = 70f;
		/// <summary>
		/// Margin from the control's top-left corner, added to every drawn point.
		/// </summary>
		private float XOffset = 5f;
		private float YOffset = 5f;
		private float UnitsPerPixel;

		public DimensionsGraphic()
		{
			InitializeComponent();
		}

		internal void DrawGraphic(int p_nXMax, int p_nYMax)
		{
			this.nXMax = p_nXMax;
			this.nYMax = p_nYMax;
			this.LabelMaxX.Text = nXMax.ToString();
			this.LabelMaxY.Text = nYMax.ToString();
			// Example: nYMax 700 gives 10 units per pixel, and nXMax 1000 then gives XPixels 100,
			// so the outline runs from (5,5) to (105,75). Float division keeps fractional scales.
			UnitsPerPixel = nYMax / YPixels;
			XPixels = nXMax / UnitsPerPixel;
			// Invariant culture keeps a dot as the decimal separator, because the path syntax uses
			// a comma between X and Y.
			this.Region.Data =
				Geometry.Parse(
				  " M " + XOffset.ToString(CultureInfo.InvariantCulture) + "," + YOffset.ToString(CultureInfo.InvariantCulture)
				  + " L " + XOffset.ToString(CultureInfo.InvariantCulture) + "," + (YOffset + YPixels).ToString(CultureInfo.InvariantCulture)
				  + "   " + (XOffset + XPixels).ToString(CultureInfo.InvariantCulture) + "," + (YOffset + YPixels).ToString(CultureInfo.InvariantCulture)
				  + "   " + (XOffset + XPixels).ToString(CultureInfo.InvariantCulture) + "," + YOffset.ToString(CultureInfo.InvariantCulture)
				  + "   " + XOffset.ToString(CultureInfo.InvariantCulture) + "," + YOffset.ToString(CultureInfo.InvariantCulture)
				);
		}

		internal void SetRange(int p_nXBegin, int p_nXEnd, int p_nYBegin, int p_nYEnd)
		{
			// Uses the same scale and offset as the outline, so a range from 0 to nXMax spans the
			// outline exactly.
			float XBegin = p_nXBegin / UnitsPerPixel + XOffset;
			float XEnd = p_nXEnd / UnitsPerPixel + XOffset;
			float YBegin = p_nYBegin / UnitsPerPixel + YOffset;
			float YEnd = p_nYEnd / UnitsPerPixel + YOffset;
			this.Selection.Data =
				Geometry.Parse(
				  " M " + XBegin.ToString(CultureInfo.InvariantCulture) + "," + YBegin.ToString(CultureInfo.InvariantCulture)
				  + " L " + XBegin.ToString(CultureInfo.InvariantCulture) + "," + YEnd.ToString(CultureInfo.InvariantCulture)
				  + "   " + XEnd.ToString(CultureInfo.InvariantCulture) + "," + YEnd.ToString(CultureInfo.InvariantCulture)
				  + "   " + XEnd.ToString(CultureInfo.InvariantCulture) + "," + YBegin.ToString(CultureInfo.InvariantCulture)
				  + "   " + XBegin.ToString(CultureInfo.InvariantCulture) + "," + YBegin.ToString(CultureInfo.InvariantCulture)
				);
		}

		internal void ClearRange()
		{
			this.Selection.Data = Geometry.Parse("");
		}
	}
}
