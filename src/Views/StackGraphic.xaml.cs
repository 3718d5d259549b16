using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NS_3D_Projection.Views
{
    /// <summary>
    /// Code-behind for stack graphic control
    /// </summary>
    public partial class StackGraphic : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StackGraphic()
        {
            // The four paths have no data until SetRange is called.
            InitializeComponent();
        }

        /// <summary>
        /// Updates the range of display slices the stack represents
        /// </summary>
        /// <param name="p_nMax">Entire stack size</param>
        /// <param name="p_nBottom">First display slice</param>
        /// <param name="p_nTop">Last display slice</param>
        internal void SetRange(int p_nMax, int p_nBottom, int p_nTop)
        {
            // 75 plus the 15 depth shift reaches y 90, inside the 95 high canvas.
            int nTotalHeight = 75; // The maximum height of the stack
            // Also the box depth: back edges sit 15 right of and 15 above the front ones.
            int nLayerHeight = 15; // The spacing between each layer in the stack
            Max.Text = p_nMax.ToString() + " -";
            // Example: p_nMax 10, p_nBottom 3, p_nTop 8 gives a top offset of 2/10*75 = 15 and a
            // bottom offset of 75 - 2/10*75 = 60, so the front face spans y 30 to 75. p_nMax must
            // be above zero, or the offsets become NaN or infinite.
            float flMaxHeight = nTotalHeight;

            // calculate top of the polygon
            float flTopPlane = p_nMax - p_nTop; // Number of layers above the top displayed layer
            // Y offset of top plane
            float flTopPlaneOffset = (flTopPlane / p_nMax) * nTotalHeight;

            // calculate bottom of the bottom plane
            float flBottomPlane = p_nBottom - 1; // Number of layers below the bottom displayed layer
            // Y offset of the bottom plane
            float flBottomPlaneOffset = flMaxHeight - (flBottomPlane / p_nMax) * flMaxHeight;

            // Front Face
            Front.Data = Geometry.Parse("M 0," + (flTopPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture) + " L70," + (flTopPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture) +
                " 70," + (flBottomPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture) + " 0," + (flBottomPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture));

            // Top Face
            Back.Data = Geometry.Parse("M 0," + (flTopPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture) + " L15," + flTopPlaneOffset.ToString(CultureInfo.InvariantCulture) + " " +
                "85," + flTopPlaneOffset.ToString(CultureInfo.InvariantCulture));

            // Right Face
            Right.Data = Geometry.Parse("M 70," + (flTopPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture) + " L85, " + flTopPlaneOffset.ToString(CultureInfo.InvariantCulture) + 
                " 85," + flBottomPlaneOffset.ToString(CultureInfo.InvariantCulture) + " 70," + (flBottomPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture));

            // Bottom Face
           Bottom.Data = Geometry.Parse("M 0," + (flBottomPlaneOffset + nLayerHeight).ToString(CultureInfo.InvariantCulture) + " L15," + flBottomPlaneOffset.ToString(CultureInfo.InvariantCulture) + 
               " 85," + flBottomPlaneOffset.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Clears the graphic
        /// </summary>
        internal void ClearRange()
        {
            // The Max label keeps its last text.
            Front.Data = Geometry.Parse("");

            Back.Data = Geometry.Parse("");

            Right.Data = Geometry.Parse("");

            Bottom.Data = Geometry.Parse("");
        }
    }
}
