/*
 * Bundles the VTK objects that build and render one volume together with its intensity scaling
 * values. Black point, white point and gamma each keep a current value plus auto-adjust, reset and
 * pending copies. AutoAdjust and Reset copy one whole set into the current values, and
 * SetHistogram stores a private copy of the histogram counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kitware.VTK;

namespace NS_3D_Projection
{
    public class Volume
    {
        #region Public Properties
        public vtkVolume VtkVol { get; set; }
        public vtkImageChangeInformation VtkVolChangeInfo { get; set; }
        public vtkImageAppend VtkVolImages { get; set; }             // Build the volume from a series of images
        public vtkVolumeProperty VtkVolProp { get; set; }
        public vtkSmartVolumeMapper VtkVolMapper { get; set; }
        #endregion

        #region Public parameters for intensity scaling
        // Scaling parameters
        public double WhitePoint { get; set; }
        public double WhitePointAutoAdjust { get; set; }
        public double WhitePointReset { get; set; }
        public double WhitePointPending { get; set; }

        public double BlackPoint { get; set; }
        public double BlackPointAutoAdjust { get; set; }
        public double BlackPointReset { get; set; }
        public double BlackPointPending { get; set; }

        internal int[] histogramBins;

        public double Gamma { get; set; }
        public double GammaAutoAdjust { get; set; }
        public double GammaReset { get; set; }
        public double GammaPending { get; set; }

        public double ZSpacing { get; set; }
        public System.Drawing.Color ColorWhite { get; set; }
        #endregion

        public Volume()
        {
            VtkVol = vtkVolume.New();
            VtkVolChangeInfo = vtkImageChangeInformation.New();
            VtkVolImages = vtkImageAppend.New();
            VtkVolProp = vtkVolumeProperty.New();
            VtkVolMapper = vtkSmartVolumeMapper.New();
            histogramBins = null;
            // Pending values start at -1.0, while the other scaling values start at 0 until set.
            BlackPointPending = WhitePointPending = GammaPending = -1.0;
        }

        public void SetHistogram(ref int[] bins)
        {
            // Copies the bins so later changes to the caller's array do not reach histogramBins; a
            // null array throws here.
            histogramBins = new int[bins.Length];
            bins.CopyTo(histogramBins, 0);
        }

        public void AutoAdjust()
        {
            // All three current values are replaced together, so a partial earlier edit does not
            // survive.
            BlackPoint = BlackPointAutoAdjust;
            WhitePoint = WhitePointAutoAdjust;
            Gamma = GammaAutoAdjust;
        }

        public void Reset()
        {
            BlackPoint = BlackPointReset;
            WhitePoint = WhitePointReset;
            Gamma = GammaReset;
        }
    }
}
