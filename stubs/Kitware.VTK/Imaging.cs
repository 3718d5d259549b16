// Stand-in for ActiViz's Kitware.VTK (VTK for .NET): it renders nothing and reads or writes no
// image. See Core.cs. vtkTIFFReader.CanReadFile answers whether the file exists.
using System.IO;

namespace Kitware.VTK
{
    public class vtkTIFFReader : vtkImageAlgorithm
    {
        public static vtkTIFFReader New() { return new vtkTIFFReader(); }
        /// <summary>
        /// Any existing file gives 1, even one that is not a TIFF, while the real reader gives 0
        /// for a file it cannot read as TIFF.
        /// </summary>
        public int CanReadFile(string name) { return File.Exists(name) ? 1 : 0; }
        public void SetFileName(string name) { }
        public void SetOrientationType(int type) { }
        /// <summary>
        /// Always 0 here, while the real reader gives the scalar type stored in the file.
        /// </summary>
        public int GetDataScalarType() { return 0; }
    }

    public class vtkImageWriter : vtkImageAlgorithm
    {
        public void SetFileName(string name) { }
        public void Write() { }
    }

    public class vtkTIFFWriter : vtkImageWriter
    {
        public static vtkTIFFWriter New() { return new vtkTIFFWriter(); }
    }

    public class vtkJPEGWriter : vtkImageWriter
    {
        public static vtkJPEGWriter New() { return new vtkJPEGWriter(); }
    }

    public class vtkExtractVOI : vtkImageAlgorithm
    {
        public static vtkExtractVOI New() { return new vtkExtractVOI(); }
        public void SetVOI(int x0, int x1, int y0, int y1, int z0, int z1) { }
    }

    public class vtkImageShiftScale : vtkImageAlgorithm
    {
        public static vtkImageShiftScale New() { return new vtkImageShiftScale(); }
        public void ClampOverflowOn() { }
        public void SetScale(double value) { }
        public void SetShift(double value) { }
        public void SetOutputScalarTypeToUnsignedChar() { }
        public void SetOutputScalarTypeToUnsignedShort() { }
    }

    public class vtkImageResize : vtkImageAlgorithm
    {
        public static vtkImageResize New() { return new vtkImageResize(); }
        public void SetResizeMethodToMagnificationFactors() { }
        public void SetResizeMethodToOutputDimensions() { }
        public void SetMagnificationFactors(double x, double y, double z) { }
        public void SetOutputDimensions(int x, int y, int z) { }
    }

    public class vtkImageAppend : vtkImageAlgorithm
    {
        public static vtkImageAppend New() { return new vtkImageAppend(); }
        public void SetAppendAxis(int axis) { }
    }

    public class vtkImageChangeInformation : vtkImageAlgorithm
    {
        public static vtkImageChangeInformation New() { return new vtkImageChangeInformation(); }
        public void CenterImageOn() { }
        public void SetOutputSpacing(double x, double y, double z) { }
    }

    public class vtkImageHistogramStatistics : vtkImageAlgorithm
    {
        private int numberOfBins;
        private readonly vtkIdTypeArray histogram = new vtkIdTypeArray();

        public static vtkImageHistogramStatistics New() { return new vtkImageHistogramStatistics(); }
        public void SetAutoRangePercentiles(double low, double high) { }
        /// <summary>
        /// These statistics all give 0 and the histogram stays empty whatever the bin count, while
        /// the real filter computes them from its input on Update.
        /// </summary>
        public void GetAutoRange(ref double low, ref double high) { low = 0; high = 0; }
        public double GetMinimum() { return 0; }
        public double GetMaximum() { return 0; }
        public double GetMean() { return 0; }
        public double GetStandardDeviation() { return 0; }
        public void AutomaticBinningOff() { }
        public void SetNumberOfBins(int number) { numberOfBins = number; }
        public int GetNumberOfBins() { return numberOfBins; }
        public vtkIdTypeArray GetHistogram() { return histogram; }
    }

    public class vtkWindowToImageFilter : vtkImageAlgorithm
    {
        public static vtkWindowToImageFilter New() { return new vtkWindowToImageFilter(); }
        public void SetInput(vtkRenderWindow window) { }
        public void SetInputBufferTypeToRGB() { }
        public void ReadFrontBufferOff() { }
    }

    public class vtkOutlineFilter : vtkAlgorithm
    {
        public static vtkOutlineFilter New() { return new vtkOutlineFilter(); }
    }
}
