using System.Windows;
using System.Windows.Media;
using System.Windows.Controls; // For the Grid control
using System.Windows.Shapes; // For the Polygon control
using System.Resources;
using OpenCvSharp;

namespace NS_3D_Projection
{
    /// <summary>
    /// Acquisition and display details for one volume image. Each Index and Total pair gives a
    /// position within that dimension's count.
    /// </summary>
    class GenericVolumeInfo
    {
        //
        // Image Status Var(s)
        //
        public int SaturationLevel{ get; set; }
        public string ExptName { get; set; }
        public string ImageStatus { get; set; }
        public int Vessel { get; set; }
        public string Well { get; set; }
        public string Plate { get; set; }
        public string PlateType { get; set; }
        public int MeasurementIndex { get; set; }
        public int MeasurementTotal { get; set; }
        public int HorizontalIndex { get; set; }
        public int HorizontalTotal { get; set; }
        /// <summary>
        /// The vertical position is tracked because each image also carries z-processed images
        /// besides its XYZ data.
        /// </summary>
        public int VerticalIndex { get; set; }// (ie. the xy pos is Each image is a 4d image, as each image not only has dimensions of XYZ, but it contains z-processes images, so we must track vertical pos)
        public int VerticalTotal { get; set; }
        /// <summary>
        /// Kinetic time is measured in milliseconds.
        /// </summary>
        public long KineticTimeMs{ get; set; }
        public int ZStackPos { get; set; }
        public int ZStackTotal { get; set; }
                
        /// <summary>
        /// The Z step and the width and height in microns, divided by the pixel counts, give the
        /// physical voxel size.
        /// </summary>
        public float ImageZStepMicrons { get; set; }
        public int PixelsWide { get; set; }
        public int PixelsHigh { get; set; }
        public float ImageWidthMicrons { get; set; } //Image's X len of actual image
        public float ImageHeightMicrons { get; set; } //Image's Y len of actual image


        //
        // Microscope Status Var(s)
        //
        public bool Brightfield { get; set; }
        public string Color { get; set; }
        public int RedFactor { get; set; }
        public int GreenFactor { get; set; }
        public int BlueFactor { get; set; }
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public string DisplayedObjectiveSize {get; set; }

    } // End class GenericVolumeInfo
}
