// Stand-in for ActiViz's Kitware.VTK (VTK for .NET): it renders nothing. See Core.cs.
// RenderWindowControl is a Windows Forms control whose render window holds one renderer and an
// interactor; the render window reports OpenGL 4.5 so that the viewer goes on to load.
using System.Windows.Forms;

namespace Kitware.VTK
{
    public class RenderWindowControl : UserControl
    {
        public RenderWindowControl()
        {
            RenderWindow = vtkRenderWindow.New();
            RenderWindow.AddRenderer(vtkRenderer.New());
        }

        public vtkRenderWindow RenderWindow { get; }
    }

    public class vtkRenderWindow : vtkObject
    {
        private readonly vtkRendererCollection renderers = new vtkRendererCollection();
        private readonly vtkRenderWindowInteractor interactor = new vtkRenderWindowInteractor();

        public static vtkRenderWindow New() { return new vtkRenderWindow(); }
        public void AddRenderer(vtkRenderer renderer) { renderers.AddItem(renderer); }
        public vtkRendererCollection GetRenderers() { return renderers; }
        public vtkRenderWindowInteractor GetInteractor() { return interactor; }
        /// <summary>
        /// Always 1 on any machine, while the real render window checks whether OpenGL can be used
        /// there.
        /// </summary>
        public int SupportsOpenGL() { return 1; }
        public string ReportCapabilities()
        {
            return "OpenGL vendor string: none (Kitware.VTK stand-in)\n" +
                   "OpenGL renderer string: none, renders nothing\n" +
                   "OpenGL version string: 4.5 (stand-in)\n";
        }
        /// <summary>
        /// Gives 0 by 0, while VTK gives the window's size in pixels.
        /// </summary>
        public int[] GetSize() { return new int[2]; }
        public void Render() { }
    }

    public class vtkRenderWindowInteractor : vtkObject
    {
        public void Initialize() { }
        public void LightFollowCameraOff() { }
    }

    public class vtkRendererCollection : vtkObject
    {
        private vtkRenderer first;
        /// <summary>
        /// Keeps only the first renderer added and drops any later one, unlike
        /// vtkRendererCollection, which holds all of them.
        /// </summary>
        public void AddItem(vtkRenderer renderer) { first ??= renderer; }
        public vtkRenderer GetFirstRenderer() { return first; }
    }

    public class vtkRenderer : vtkObject
    {
        private readonly vtkCamera camera = new vtkCamera();

        public static vtkRenderer New() { return new vtkRenderer(); }
        public vtkCamera GetActiveCamera() { return camera; }
        public void AddActor(vtkProp actor) { }
        public void AddVolume(vtkProp volume) { }
        public void RemoveAllViewProps() { }
        public void LightFollowCameraOn() { }
        public void ResetCamera() { }
    }

    public class vtkCamera : vtkObject
    {
        /// <summary>
        /// Position and view up start at 0, 0, 0 here, while a real vtkCamera starts at 0, 0, 1
        /// with view up 0, 1, 0.
        /// </summary>
        private double[] position = new double[3], viewUp = new double[3];

        public static vtkCamera New() { return new vtkCamera(); }
        public void SetPosition(double x, double y, double z) { position = new[] { x, y, z }; }
        public void GetPosition(ref double x, ref double y, ref double z) { x = position[0]; y = position[1]; z = position[2]; }
        public void SetViewUp(double x, double y, double z) { viewUp = new[] { x, y, z }; }
        public void GetViewUp(ref double x, ref double y, ref double z) { x = viewUp[0]; y = viewUp[1]; z = viewUp[2]; }
        public void GetFocalPoint(ref double x, ref double y, ref double z) { x = y = z = 0; }
        /// <summary>
        /// Always 0, while a real vtkCamera's view angle starts at 30 degrees.
        /// </summary>
        public double GetViewAngle() { return 0; }
    }

    public class vtkProperty : vtkObject
    {
        public void SetColor(double r, double g, double b) { }
    }

    public class vtkProp : vtkObject
    {
        public void SetVisibility(int visible) { }
        public void VisibilityOn() { }
        public void VisibilityOff() { }
    }

    public class vtkProp3D : vtkProp
    {
        /// <summary>
        /// All six bounds are 0 here, while VTK gives the prop's extent in world coordinates.
        /// </summary>
        public double GetMinXBound() { return 0; }
        public double GetMaxXBound() { return 0; }
        public double GetMinYBound() { return 0; }
        public double GetMaxYBound() { return 0; }
        public double GetMinZBound() { return 0; }
        public double GetMaxZBound() { return 0; }
    }

    public class vtkVolume : vtkProp3D
    {
        public static vtkVolume New() { return new vtkVolume(); }
        public void SetMapper(vtkSmartVolumeMapper mapper) { }
        public void SetProperty(vtkVolumeProperty property) { }
        public void Update() { }
    }

    public class vtkActor : vtkProp3D
    {
        private readonly vtkProperty property = new vtkProperty();

        public static vtkActor New() { return new vtkActor(); }
        public void SetMapper(vtkPolyDataMapper mapper) { }
        public vtkProperty GetProperty() { return property; }
    }

    public class vtkAxesActor : vtkProp3D
    {
        private readonly vtkProperty[] axisProperties = { new vtkProperty(), new vtkProperty(), new vtkProperty(),
                                                         new vtkProperty(), new vtkProperty(), new vtkProperty() };

        public static vtkAxesActor New() { return new vtkAxesActor(); }
        public void SetXAxisLabelText(string text) { }
        public void SetYAxisLabelText(string text) { }
        public void SetZAxisLabelText(string text) { }
        public vtkProperty GetXAxisShaftProperty() { return axisProperties[0]; }
        public vtkProperty GetXAxisTipProperty() { return axisProperties[1]; }
        public vtkProperty GetYAxisShaftProperty() { return axisProperties[2]; }
        public vtkProperty GetYAxisTipProperty() { return axisProperties[3]; }
        public vtkProperty GetZAxisShaftProperty() { return axisProperties[4]; }
        public vtkProperty GetZAxisTipProperty() { return axisProperties[5]; }
        public void SetShaftTypeToCylinder() { }
        public void SetTipTypeToCone() { }
    }

    public class vtkVolumeProperty : vtkObject
    {
        private vtkColorTransferFunction color;

        public static vtkVolumeProperty New() { return new vtkVolumeProperty(); }
        public void SetColor(vtkColorTransferFunction function) { color = function; }
        public vtkColorTransferFunction GetRGBTransferFunction() { return color ??= new vtkColorTransferFunction(); }
        public void SetScalarOpacity(vtkPiecewiseFunction function) { }
        public void SetGradientOpacity(vtkPiecewiseFunction function) { }
        public void SetScalarOpacityUnitDistance(double distance) { }
    }

    public class vtkSmartVolumeMapper : vtkAlgorithm
    {
        public static vtkSmartVolumeMapper New() { return new vtkSmartVolumeMapper(); }
        public void SetFinalColorWindow(float window) { }
        public void SetFinalColorLevel(float level) { }
        public void SetSampleDistance(float distance) { }
        public void InteractiveAdjustSampleDistancesOff() { }
        public void SetRequestedRenderModeToRayCast() { }
    }

    public class vtkPolyDataMapper : vtkAlgorithm
    {
        public static vtkPolyDataMapper New() { return new vtkPolyDataMapper(); }
    }

    public class vtkInteractorObserver : vtkObject
    {
        public void SetInteractor(vtkRenderWindowInteractor interactor) { }
        public void SetEnabled(int enabled) { }
        public void On() { }
        public void Off() { }
    }

    public class vtkOrientationMarkerWidget : vtkInteractorObserver
    {
        public static vtkOrientationMarkerWidget New() { return new vtkOrientationMarkerWidget(); }
        public void SetOrientationMarker(vtkProp marker) { }
        public void InteractiveOff() { }
    }

    public class vtkImagePlaneWidget : vtkInteractorObserver
    {
        private readonly vtkProperty marginProperty = new vtkProperty();
        private readonly vtkImageData resliceOutput = new vtkImageData();

        public static vtkImagePlaneWidget New() { return new vtkImagePlaneWidget(); }
        public void SetInputConnection(vtkAlgorithmOutput input) { }
        public void SetPlaneOrientationToXAxes() { }
        public void SetPlaneOrientationToYAxes() { }
        public void SetPlaneOrientationToZAxes() { }
        public int GetMiddleButtonAction() { return 0; }
        public void SetLeftButtonAction(int action) { }
        public void SetMarginSizeX(double size) { }
        public void SetMarginSizeY(double size) { }
        public vtkProperty GetMarginProperty() { return marginProperty; }
        public void SetOrigin(double x, double y, double z) { }
        public void SetPoint1(double x, double y, double z) { }
        public void SetPoint2(double x, double y, double z) { }
        public void UpdatePlacement() { }
        public vtkImageData GetResliceOutput() { return resliceOutput; }
    }
}
