// Stand-in for ActiViz's Kitware.VTK (VTK for .NET), which no package registry serves here.
// It renders nothing: only the types and members that the viewer calls, with ActiViz's names
// and shapes, so that the real Kitware.VTK.dll can take its place. New() gives a new instance,
// a setter keeps its value for its getter, other getters give zero, and Update, Render and
// Dispose do nothing.
using System;
using System.IO;

namespace Kitware.VTK
{
    public class vtkObjectBase : IDisposable
    {
        public void Dispose() { }
    }

    public class vtkObject : vtkObjectBase
    {
        public void Modified() { }
        public void RemoveAllObservers() { }
    }

    /// <summary>Output port of an algorithm, handed to the next one's input.</summary>
    public class vtkAlgorithmOutput : vtkObject { }

    public class vtkAlgorithm : vtkObject
    {
        private vtkAlgorithmOutput outputPort;

        public vtkAlgorithmOutput GetOutputPort() { return outputPort ??= new vtkAlgorithmOutput(); }
        public void SetInputConnection(vtkAlgorithmOutput input) { }
        public void SetInputConnection(int port, vtkAlgorithmOutput input) { }
        public void AddInputConnection(int port, vtkAlgorithmOutput input) { }
        public void SetInputData(vtkDataObject input) { }
        public void ReleaseDataFlagOn() { }
        public void Update() { }
    }

    public class vtkImageAlgorithm : vtkAlgorithm
    {
        private readonly vtkImageData output = new vtkImageData();
        public vtkImageData GetOutput() { return output; }
    }

    /// <summary>Log window: appends each text as a line to the file named with SetFileName.</summary>
    public class vtkOutputWindow : vtkObject
    {
        public virtual void DisplayText(string text) { }
        public virtual void DisplayErrorText(string text) { DisplayText(text); }
    }

    public class vtkFileOutputWindow : vtkOutputWindow
    {
        private readonly object fileLock = new object();
        private string fileName;

        public static vtkFileOutputWindow New() { return new vtkFileOutputWindow(); }
        public void SetFileName(string name) { fileName = name; }

        public override void DisplayText(string text)
        {
            if (fileName == null)
                return;
            // The scene logs from its worker tasks as well as from the window's thread.
            lock (fileLock)
                File.AppendAllText(fileName, text + Environment.NewLine);
        }
    }

    public class vtkDataObject : vtkObject { }

    public class vtkImageData : vtkDataObject
    {
        private readonly vtkPointData pointData = new vtkPointData();

        public static vtkImageData New() { return new vtkImageData(); }
        public vtkPointData GetPointData() { return pointData; }
        public void SetDimensions(int x, int y, int z) { }
        public IntPtr GetScalarPointer(int x, int y, int z) { return IntPtr.Zero; }
    }

    public class vtkPointData : vtkObject
    {
        public void SetScalars(vtkDataArray array) { }
    }

    public class vtkDataArray : vtkObject
    {
        public void SetNumberOfComponents(int number) { }
        public void SetNumberOfValues(long number) { }
        public void Fill(double value) { }
        public double GetTuple1(long index) { return 0; }
    }

    public class vtkUnsignedShortArray : vtkDataArray
    {
        public static vtkUnsignedShortArray New() { return new vtkUnsignedShortArray(); }
    }

    public class vtkIdTypeArray : vtkDataArray
    {
        public static vtkIdTypeArray New() { return new vtkIdTypeArray(); }
    }

    public class vtkPiecewiseFunction : vtkObject
    {
        public static vtkPiecewiseFunction New() { return new vtkPiecewiseFunction(); }
        public int AddPoint(double x, double y) { return 0; }
    }

    public class vtkColorTransferFunction : vtkObject
    {
        public static vtkColorTransferFunction New() { return new vtkColorTransferFunction(); }
        public int AddRGBPoint(double x, double r, double g, double b) { return 0; }
        public void RemoveAllPoints() { }
    }

    public class vtkTransform : vtkObject
    {
        public static vtkTransform New() { return new vtkTransform(); }
        public void Identity() { }
        public void RotateWXYZ(double angle, double x, double y, double z) { }
        public double[] TransformPoint(double x, double y, double z) { return new double[3]; }
    }
}
