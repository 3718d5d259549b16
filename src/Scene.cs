using System;
using System.Windows.Forms;
using System.Windows.Input;
using System.Drawing;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

using Kitware.VTK;

using OpenCvSharp;

namespace NS_3D_Projection
{
    /// <summary>
    /// Elements that will exist for the viewer scene in VTK.
    /// </summary>
    class Scene
    {
        // User interface and VTK camera controls
        private Task taskImageAdjust;                       // Handle to async task of re-rendering an image in changing settings
        private vtkFileOutputWindow logToFile;              // Let's log everything to log.txt

        public RenderWindowControl RenderWndCtrl { get; set; }  // Controlling element for scene on GUI
        public vtkRenderer Renderer { get; set; }               // Renderer object for VTK
        public vtkRenderWindow RenderWnd { get; set; }          // Render window into which to cast scene, handle to underlying GUI control
        public Volume[] VolumeChannels { get; set; }            // Volume(s) with lookup table(s) for contrast adjustment (only one for GUI)

        public double[] CamPosStart { get; set; }           // Position of camera, vantage point originating 
        public double[] CamViewUpStart { get; set; }        // Direction pointing toward top of the camera's eyes/lens
        public double[] CamFocalPtStart { get; set; }       // Focal point of the camera (generally toward the center of the scene)
        public double CamViewAngleStart { get; set; }       // Angle over which to spread the camera's view cone
        public double[] CamPos { get; set; }                // Position of camera, current, vantage point originating 
        public double[] CamViewUp { get; set; }             // Current direction pointing toward top of the camera's eyes/lens
        public double[] CamFocalPt { get; set; }            // Current focal point of the camera (generally toward the center of the scene)
        public double CamViewAngle { get; set; }            // Current angle over which to spread the camera's view cone

        // Video settings
        public bool VideoHiResOption { get; set; }                                      // Flag used to switch between 15 and 6 fps for hi- or lo-res video
        public ViewerConsts.SceneVideoSpinAxis VideoSpinAxis { get; set; }              // Axis about which to spin video
        public double[] SpinAxis { get; set; }                                          // Vector custom-defined about which to spin for video

        // Dimension scaling configuration
        public double VoxelWidth { get; set; }                              // Horizontal spacing dimension of a voxel (micrometers per pixel count)
        public double VoxelHeight { get; set; }                             // Vertical spacing dimension of a voxel (micrometers per pixel count)
        public double VoxelZDepth { get; set; }                             // Z-slice spacing dimension of a voxel (micrometers per pixel count)
        public double DynamicRange { get; set; }                            // Maximum grayscale value that sensor can achieve.

        // Rendering state
        internal bool SliceWidgetXOn { get; set; }                          // Model X Plane Widget is On flag
        internal bool SliceWidgetYOn { get; set; }                          // Model Y Plane Widget is On flag
        internal bool SliceWidgetZOn { get; set; }                          // Model Z Plane Widget is On flag
        internal bool BoundingBoxOn { get; set; }                           // Wire box around model flag
        internal bool OrientationAxesOn { get; set; }                       // Axes in the corner flag

        // Image spacing rendering overhead
        public vtkImagePlaneWidget WidgetPlaneX { get; set; }               // Clipping plane on X Axis
        public vtkImagePlaneWidget WidgetPlaneY { get; set; }               // Clipping plane on Y Axis
        public vtkImagePlaneWidget WidgetPlaneZ { get; set; }               // Clipping plane on Z Axis
        public vtkOutlineFilter BoundsFilter { get; set; }                  // Outline/Wire box filter
        public vtkPolyDataMapper BoundsMapper { get; set; }                 // Outline/Wire box mapper
        public vtkActor BoundsActor { get; set; }                           // Outline/Wire box actor
        public vtkOrientationMarkerWidget WidgetOrient { get; set; }        // Orientation axes in the corner
        public vtkAxesActor AxesOrient { get; set; }                        // Orientation axes in the corner simulated axes actor
        public int ZZoom { get; set; }                                      // Current angle of vertical spacing offset in perspective-corrected view
        // Constructors/Destructors
        public Scene(ref vtkFileOutputWindow logger)
        {
            logToFile = logger;
            InitCommon();
        }
        // Helpers
        private void InitCommon()
        {
            SliceWidgetXOn = false;
            SliceWidgetYOn = false;
            SliceWidgetZOn = false;
            BoundingBoxOn = false;
            OrientationAxesOn = true;
            VideoHiResOption = true;
            VideoSpinAxis = ViewerConsts.SceneVideoSpinAxis.Current;
            ZZoom = 100;
            taskImageAdjust = null;
            InitCameraInfo();
        }
        public void UpdateWhitePt(int channelIndex)
        {
            // Only one LUT rebuild runs at a time across all channels and all three settings. A
            // call made while a rebuild is running does nothing here, but the slider's pending
            // value is kept. The completion handler below compares it again and restarts the
            // rebuild if it changed, so the last value set always gets rendered.
            if (taskImageAdjust == null)
            {
                // The pending value is committed before the task starts because RebuildLUT reads
                // WhitePoint, not WhitePointPending, on the worker thread.
                VolumeChannels[channelIndex].WhitePoint = VolumeChannels[channelIndex].WhitePointPending;
                taskImageAdjust = Task.Run(() =>
                {
                    RebuildLUT(channelIndex);
                }).ContinueWith(antecedent =>
                {
                    // Render on the UI thread, which owns the render window control
                    RenderWndCtrl.Invoke(new MethodInvoker(() =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        RenderWndCtrl.RenderWindow.Render();
                        // The handle is cleared before the pending value is compared again.
                        // Otherwise the recursive call below would see a busy task and drop the
                        // newer value.
                        taskImageAdjust = null;
                        Mouse.OverrideCursor = null;
                        // If the user moved the slider while the rebuild ran, the committed value
                        // is stale, and one more rebuild is started with the newest pending value.
                        if (VolumeChannels[channelIndex].WhitePoint != VolumeChannels[channelIndex].WhitePointPending)
                        {
                            // then our cached settings are out of date
                            UpdateWhitePt(channelIndex);
                            // start it again.
                        }
                        else
                        {
                            VolumeChannels[channelIndex].WhitePoint = VolumeChannels[channelIndex].WhitePointPending;
                        }
                    }));

                });
            }
        }
        public void UpdateBlackPt(int channelIndex)
        {
            // This uses the same single-task gate as UpdateWhitePt. Any in-flight adjustment of
            // any channel blocks a new one, and the pending value is picked up by the re-check.
            if (taskImageAdjust == null)
            {
                // The value is committed before the worker starts, because RebuildLUT reads
                // BlackPoint.
                VolumeChannels[channelIndex].BlackPoint = VolumeChannels[channelIndex].BlackPointPending;
                taskImageAdjust = Task.Run(() =>
                {
                    RebuildLUT(channelIndex);
                }).ContinueWith(antecedent =>
                {
                    // Render on the UI thread, which owns the render window control
                    RenderWndCtrl.Invoke(new MethodInvoker(() =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        RenderWndCtrl.RenderWindow.Render();
                        // The handle is cleared first so that the re-entrant call below is allowed
                        // to start a new task.
                        taskImageAdjust = null;
                        Mouse.OverrideCursor = null;
                        if (VolumeChannels[channelIndex].BlackPoint != VolumeChannels[channelIndex].BlackPointPending)
                        {
                            // then our cached settings are out of date
                            UpdateBlackPt(channelIndex);
                            // start it again.
                        }
                        else
                        {
                            VolumeChannels[channelIndex].BlackPoint = VolumeChannels[channelIndex].BlackPointPending;
                        }
                    }));

                });
            }
        }
        public void UpdateGamma(int channelIndex)
        {
            // This uses the same single-task gate as the white and black point updates. Gamma
            // changes made while busy are caught by the re-check after the render.
            if (taskImageAdjust == null)
            {
                // The value is committed before the worker runs, because RebuildLUT reads Gamma.
                VolumeChannels[channelIndex].Gamma = VolumeChannels[channelIndex].GammaPending;
                taskImageAdjust = Task.Run(() =>
                {
                    RebuildLUT(channelIndex);
                }).ContinueWith(antecedent =>
                {
                    // Render on the UI thread, which owns the render window control
                    RenderWndCtrl.Invoke(new MethodInvoker(() =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        RenderWndCtrl.RenderWindow.Render();
                        // The handle is cleared before the re-check so the recursive call can
                        // start.
                        taskImageAdjust = null;
                        Mouse.OverrideCursor = null;
                        if (VolumeChannels[channelIndex].Gamma != VolumeChannels[channelIndex].GammaPending)
                        {
                            // then our cached settings are out of date
                            UpdateGamma(channelIndex);
                            // start it again.
                        }
                    }));

                });
            }
        }
        public void ShowChannel(int channelIndex, bool include)
        {
            if (include)
            {
                VolumeChannels[channelIndex].VtkVol.VisibilityOn();
            }
            else
            {
                VolumeChannels[channelIndex].VtkVol.VisibilityOff();
            }
            RenderWnd.Render();
        }
        public void AutoAdjustChannel(int channelIndex)
        {
            // No asynch stuff here; just do it.
            if (taskImageAdjust != null)
            {
                // The auto adjust is dropped while a worker task rebuilds a LUT, so two threads
                // never change the same transfer function.
                logToFile.DisplayErrorText("Ill-fated attempt to auto adjust channel settings while worker was processing a change...");
                return;
            }
            VolumeChannels[channelIndex].AutoAdjust();
            RebuildLUT(channelIndex);
            RenderWnd.Render();
        }
        public void AutoAdjustAll()
        {
            // No asynch stuff here; just do it.
            if (taskImageAdjust != null)
            {
                logToFile.DisplayErrorText("Ill-fated attempt to auto adjust channel settings while worker was processing a change...");
                return;
            }
            // Each channel is auto adjusted and its LUT rebuilt in turn. There is a single render
            // at the end, so intermediate states are never shown.
            for (int i = 0; i < VolumeChannels.Length; i++)
            { 
                VolumeChannels[i].AutoAdjust();
                RebuildLUT(i);
            }
            RenderWnd.Render();
        }
        public void ResetAll()
        {
            // No asynch stuff here; just do it.
            if (taskImageAdjust != null)
            {
                logToFile.DisplayErrorText("Ill-fated attempt to auto adjust channel settings while worker was processing a change...");
                return;
            }
            // Reset restores each channel's stored reset values, which LoadVolumeAsync sets to 0
            // through 255 or 0 through DynamicRange with gamma 1. The LUTs are rebuilt from those
            // values.
            for (int i = 0; i < VolumeChannels.Length; i++)
            {
                VolumeChannels[i].Reset();
                RebuildLUT(i);
            }
            RenderWnd.Render();
        }
        /// <summary>
        /// Rebuilds a channel's color transfer function as a black-to-channel-color ramp between
        /// BlackPoint and WhitePoint, shaped by Gamma. It then rescales the mapper's final color
        /// window and level against the auto-adjust range.
        /// </summary>
        private void RebuildLUT(int channelIndex)
        {
            vtkColorTransferFunction rgb = VolumeChannels[channelIndex].VtkVolProp.GetRGBTransferFunction();

            // All existing points are cleared first, so the old ramp does not mix with the new
            // one.
            rgb.RemoveAllPoints();

            double blackPt = VolumeChannels[channelIndex].BlackPoint;
            double whitePt = VolumeChannels[channelIndex].WhitePoint;
            double gamma = VolumeChannels[channelIndex].Gamma;

            // The channel color is converted from 0–255 bytes to the 0–1 range that AddRGBPoint
            // expects. For example, R = 255 gives 1.0.
            double trueRed = VolumeChannels[channelIndex].ColorWhite.R / 255.0;
            double trueGreen = VolumeChannels[channelIndex].ColorWhite.G / 255.0;
            double trueBlue = VolumeChannels[channelIndex].ColorWhite.B / 255.0;

            // A gamma within 0.01 of 1 is treated as linear. Two end points are enough and avoid
            // adding up to 1000 points.
            if (gamma > 0.99 && gamma < 1.01)
            {
                rgb.AddRGBPoint(blackPt, 0, 0, 0);
                rgb.AddRGBPoint(whitePt, trueRed, trueGreen, trueBlue);
            }
            else
            {
                double range = whitePt - blackPt;
                // The number of ramp steps is min(range / 2, 1000). For example, a range of 4000
                // gives 1000 steps with epsilon 4, and a range of 100 gives 50 steps with epsilon
                // 2. A range below 2 makes epsilon larger than the range, so only the black point
                // is added.
                double epsilon = range / Math.Min(range / 2.0, ViewerConsts.gammaFunctionSteps);
                double power = 0.0;
                for (double adder = 0.0; adder <= range; adder += epsilon)
                {
                    // adder / range runs from 0 to 1, and raising it to 1 / gamma bends the ramp.
                    // With gamma 2, the midpoint gets 0.5^0.5 ≈ 0.71 of full color.
                    power = Math.Pow(adder / range, 1.0 / gamma);
                    rgb.AddRGBPoint(blackPt + adder, power * trueRed, power * trueGreen, power * trueBlue);
                }
            }

            // This is the span between the auto-adjust black and white points, taken as the
            // reference width.
            double trueRange = VolumeChannels[channelIndex].WhitePointAutoAdjust - VolumeChannels[channelIndex].BlackPointAutoAdjust;
            // The current window is expressed as a fraction of the reference. With an auto range
            // of 100 to 1100 and a current range of 200 to 700, this gives 500 / 1000 = 0.5, so
            // the window is 0.5 and the level is 0.25.
            double mappedRange = (VolumeChannels[channelIndex].WhitePoint - VolumeChannels[channelIndex].BlackPoint) / trueRange;
            VolumeChannels[channelIndex].VtkVolMapper.SetFinalColorWindow((float)mappedRange);
            VolumeChannels[channelIndex].VtkVolMapper.SetFinalColorLevel((float)mappedRange * 0.5f);
        }
        /// <summary>
        /// Opacity unit distance and ray sample distance are both set from the voxel diagonal, so
        /// that sampling follows the Z stretch chosen by ZZoom.
        /// </summary>
        private void UpdateScalingSamplingDistance(int channelIndex)
        {
            // ZZoom is a percentage. 100 keeps the true Z spacing, and 150 stretches it by 1.5.
            double effectiveZDepth = VoxelZDepth * (ZZoom / 100.0);
            // This is the voxel diagonal length. For example, 0.5 × 0.5 × 2 µm at 100 % gives
            // sqrt(0.25 + 0.25 + 4) ≈ 2.12. The ray sample distance below is then 2.12 / 4 ≈ 0.53.
            double voxelDiagonal = Math.Sqrt(VoxelWidth * VoxelWidth + VoxelHeight * VoxelHeight + effectiveZDepth * effectiveZDepth);
            VolumeChannels[channelIndex].VtkVolProp.SetScalarOpacityUnitDistance(voxelDiagonal);
            VolumeChannels[channelIndex].VtkVolMapper.SetSampleDistance((float)(voxelDiagonal / ViewerConsts.raySamplingFactor));
        }
        /// <summary>
        /// Builds the corner orientation axes, the three slice plane widgets and the outline box.
        /// All plane extents are taken from channel 0, so VolumeChannels must already hold at least
        /// one loaded volume and its change-information filter.
        /// </summary>
        private void MakeWidgets()
        {
            // Make the orientation marker(s) first
            AxesOrient = vtkAxesActor.New();
            AxesOrient.SetXAxisLabelText("X");
            AxesOrient.GetXAxisShaftProperty().SetColor(0.5, 0.0, 0.0);
            AxesOrient.GetXAxisTipProperty().SetColor(0.5, 0.0, 0.0);
            AxesOrient.SetYAxisLabelText("Y");
            AxesOrient.GetYAxisShaftProperty().SetColor(0.0, 0.5, 0.0);
            AxesOrient.GetYAxisTipProperty().SetColor(0.0, 0.5, 0.0);
            AxesOrient.SetZAxisLabelText("Z");
            AxesOrient.GetZAxisShaftProperty().SetColor(0.0, 0.0, 0.67);
            AxesOrient.GetZAxisTipProperty().SetColor(0.0, 0.0, 0.67);
            AxesOrient.SetShaftTypeToCylinder();
            AxesOrient.SetTipTypeToCone();
            WidgetOrient = vtkOrientationMarkerWidget.New();
            WidgetOrient.SetOrientationMarker(AxesOrient);
            WidgetOrient.SetInteractor(RenderWnd.GetInteractor());
            WidgetOrient.SetEnabled(1);
            // The axes stay as a fixed corner marker that cannot be dragged or resized by the
            // user.
            WidgetOrient.InteractiveOff();

            // Time to make the plane sliders
            vtkVolume firstVolume = VolumeChannels[0].VtkVol;
            vtkImageChangeInformation vtkImgInfo = VolumeChannels[0].VtkVolChangeInfo;
            double minX = firstVolume.GetMinXBound(), maxX = firstVolume.GetMaxXBound(), minY = firstVolume.GetMinYBound();
            double maxY = firstVolume.GetMaxYBound(), minZ = firstVolume.GetMinZBound(), maxZ = firstVolume.GetMaxZBound();

            // Make the X image slice widget
            WidgetPlaneX = vtkImagePlaneWidget.New();
            // The planes read from the spacing-corrected output, so slices are in the same
            // physical units as the rendered volume.
            WidgetPlaneX.SetInputConnection(vtkImgInfo.GetOutputPort());
            WidgetPlaneX.SetPlaneOrientationToXAxes();
            // Left dragging performs the action normally bound to the middle button.
            WidgetPlaneX.SetLeftButtonAction(WidgetPlaneX.GetMiddleButtonAction());
            WidgetPlaneX.SetMarginSizeX(0);
            WidgetPlaneX.SetMarginSizeY(0);
            WidgetPlaneX.GetMarginProperty().SetColor(0.25, 0, 0);
            // The plane sits at coordinate 0. Because CenterImageOn centers the volume on the
            // origin, that is the middle of the volume, and the other two axes span the full
            // bounds.
            WidgetPlaneX.SetOrigin(0, minY, minZ);
            WidgetPlaneX.SetPoint1(0, maxY, minZ);
            WidgetPlaneX.SetPoint2(0, minY, maxZ);
            WidgetPlaneX.UpdatePlacement();


            // Make the Y image slice widget
            WidgetPlaneY = vtkImagePlaneWidget.New();
            WidgetPlaneY.SetInputConnection(vtkImgInfo.GetOutputPort());
            WidgetPlaneY.SetPlaneOrientationToYAxes();
            WidgetPlaneY.SetLeftButtonAction(WidgetPlaneY.GetMiddleButtonAction());
            WidgetPlaneY.SetMarginSizeX(0);
            WidgetPlaneY.SetMarginSizeY(0);
            WidgetPlaneY.GetMarginProperty().SetColor(0, 0.25, 0);
            WidgetPlaneY.SetOrigin(minX, 0, minZ);
            WidgetPlaneY.SetPoint1(maxX, 0, minZ);
            WidgetPlaneY.SetPoint2(minX, 0, maxZ);
            WidgetPlaneY.UpdatePlacement();
            
            // Make the Z image slice widget
            WidgetPlaneZ = vtkImagePlaneWidget.New();
            WidgetPlaneZ.SetInputConnection(vtkImgInfo.GetOutputPort());
            WidgetPlaneZ.SetPlaneOrientationToZAxes();
            WidgetPlaneZ.SetLeftButtonAction(WidgetPlaneZ.GetMiddleButtonAction());
            WidgetPlaneZ.SetMarginSizeX(0);
            WidgetPlaneZ.SetMarginSizeY(0);
            WidgetPlaneZ.GetMarginProperty().SetColor(0, 0, 0.33);
            WidgetPlaneZ.SetOrigin(minX, minY, 0);
            WidgetPlaneZ.SetPoint1(maxX, minY, 0);
            WidgetPlaneZ.SetPoint2(minX, maxY, 0);
            WidgetPlaneZ.UpdatePlacement();

            // The interactor is attached after placement, so the widgets start at the positions
            // set above. They are not turned on here; SliceWidgetOn does that.
            WidgetPlaneX.SetInteractor(RenderWnd.GetInteractor());
            WidgetPlaneY.SetInteractor(RenderWnd.GetInteractor());
            WidgetPlaneZ.SetInteractor(RenderWnd.GetInteractor());

            // Make the outline filter
            BoundsFilter = vtkOutlineFilter.New();
            // The outline also follows the spacing-corrected data, so it tracks ZZoom changes.
            BoundsFilter.SetInputConnection(vtkImgInfo.GetOutputPort());
            BoundsMapper = vtkPolyDataMapper.New();
            BoundsMapper.SetInputConnection(BoundsFilter.GetOutputPort());
            BoundsActor = vtkActor.New();
            BoundsActor.SetMapper(BoundsMapper);
            BoundsActor.GetProperty().SetColor(0.8314, 0.6863, 0.2157);
            // The box starts hidden, which matches BoundingBoxOn being false in InitCommon.
            BoundsActor.SetVisibility(0);
            RenderWnd.GetRenderers().GetFirstRenderer().AddActor(BoundsActor);
        }
        /// <summary>
        /// Loads every existing channel's TIFF planes into VTK volumes, optionally cropped,
        /// converted to 8 bits and downsized in XY, and sets up histograms, transfer functions and
        /// spacing. It runs off the UI thread and only the final camera and widget setup is
        /// marshalled back. It returns false and sets info.FatalErrorCode on cancel or on an
        /// unreadable file.
        /// </summary>
        public bool LoadVolumeAsync(ref ViewerStartupInfo info, bool p_useOpenGL, CancellationToken tokenCancel)
        {
            double downsampleFactor = info.DownsampleFactorAuto;
            if (info.NumChannelsToLoad() < 1)
            {
                logToFile.DisplayErrorText("No channels to load. Load volume code should not have been exeecuted.\n");
                info.FatalErrorCode = ViewerConsts.SceneFatalError.MissingOrBadImageError;
                return false;
            }

            // Off means full resolution and full bit depth. Custom and Auto both drop to one byte
            // per pixel and differ only in which downsample factor they use.
            if (info.PerformanceOptionSelected == LoadOption.Off)
            {   // don't even downsample the resolution and read at full depth...
                downsampleFactor = 1.0;
                info.DownscaleToOneBytePerPixel = false;
                logToFile.DisplayText("Performance option is OFF. Disabling...\n");
            }
            else if (info.PerformanceOptionSelected == LoadOption.Custom)
            {
                downsampleFactor = info.DownsampleFactorCustom;
                info.DownscaleToOneBytePerPixel = true;
                string message = string.Format("Peformance option is CUSTOM:\nDownsizing factor is {0:F2}\nDropping precision is {1}\n", downsampleFactor, info.DownscaleToOneBytePerPixel);
                logToFile.DisplayText(message);
            }
            else // option Auto
            {
                downsampleFactor = info.DownsampleFactorAuto;
                info.DownscaleToOneBytePerPixel = true;
                string message = string.Format("Peformance option is AUTO:\nDownsizing factor is {0:F2}\nDropping precision is {1}\n", downsampleFactor, info.DownscaleToOneBytePerPixel);
                logToFile.DisplayText(message);
            }

            double refractiveMagnification = 1.0;
            if (info.RefractionCorrectionSelected == LoadOption.Auto)
            {
                // Z spacing is scaled by the ratio of the sample and immersion refractive indices.
                // For example, 1.45 / 1.33 ≈ 1.09 stretches Z by about 9 %. Custom takes the
                // user's indices, and Off leaves the ratio at 1.
                refractiveMagnification = info.RefrIndexSample / info.RefrIndexImmersion;
            }
            else if (info.RefractionCorrectionSelected == LoadOption.Custom)
            {
                refractiveMagnification = info.RefrIndexCustomSample / info.RefrIndexCustomImmersion;
            }
            DynamicRange = info.CameraDynamicRange;
            // downsampleFactor is an area factor, so each of X and Y is scaled by its square root.
            // A factor of 0.25 halves each axis, which doubles the voxel width and height.
            VoxelWidth = info.PixelWidth / Math.Sqrt(downsampleFactor);
            VoxelHeight = info.PixelHeight / Math.Sqrt(downsampleFactor);
            VoxelZDepth = info.PixelZSpacing * refractiveMagnification;

            // Get how many volumes need to be created (some just might have missing or incompatible images)
            List<int> volIndList = new List<int>();
            for (int i = 0; i < info.NumChannels(); i++)
            {
                string chName = info.ChannelName(i);
                if (info.LoadChannelExists(chName))
                {
                    volIndList.Add(i);
                }
            }
            VolumeChannels = new Volume[volIndList.Count];

            // Read the images from file into vtkVolumes
            int imgWidthXMin = info.ImageDimsBegin[0]-1, imgWidthXMax = info.ImageDimsEnd[0]-1;
            int imgWidthYMin = info.ImageDimsBegin[1]-1, imgWidthYMax = info.ImageDimsEnd[1]-1;
            int imgWidthZMin = info.ImageDimsBegin[2]-1, imgWidthZMax = info.ImageDimsEnd[2]-1;

            int volInd = -1;   // go ahead and take the other thing out of the starting for condition cuz you can't pass a reference to ForEach...
            foreach (int iVol in volIndList)
            {
                volInd++;
                VolumeChannels[volInd] = new Volume();    // make a new volume for the imaging channel

                VolumeChannels[volInd].VtkVolImages = vtkImageAppend.New();      
                VolumeChannels[volInd].VtkVolImages.SetAppendAxis(2);      // Z axis is perpendicular to XY image plane
                for (int iPlane = imgWidthZMin; iPlane <= imgWidthZMax; iPlane++)   // add the images for the channel one at a time
                {
                    // Cancellation is checked once per plane, so a cancel takes effect after the
                    // current plane finishes. The volumes built so far are left in VolumeChannels.
                    if (tokenCancel.IsCancellationRequested)
                    {
                        info.FatalErrorCode = ViewerConsts.SceneFatalError.CanceledNoError;
                        return false;
                    }
                    vtkTIFFReader tiffReader = vtkTIFFReader.New();
                    tiffReader.ReleaseDataFlagOn();
                    tiffReader.SetOrientationType(4);

                    string imageFilename = info.GetImageFilename(info.ChannelIndex(iVol), iPlane);
                    int scalarType = ViewerConsts.vtkUS;    // unsigned short
                    vtkImageData imgData = null;
                    // Files that cannot be read are only tolerated when their name equals the
                    // missing-image marker. Any other unreadable file aborts the whole load.
                    if (tiffReader.CanReadFile(imageFilename) == 0)
                    {
                        if (imageFilename == ViewerConsts.imageMissing)
                        {
                            // probably an image plane that was off when the acquisition was snapped...
                            //  if we halted the performance upon encountering one image, the GUI would make little sense...
                            // make a black image, just make it an unsigned short for now...
                            int imgSizeX = imgWidthXMax - imgWidthXMin + 1;
                            int imgSizeY = imgWidthYMax - imgWidthYMin + 1;
                            vtkUnsignedShortArray bkgdImgArr = vtkUnsignedShortArray.New();
                            bkgdImgArr.SetNumberOfComponents(1);
                            bkgdImgArr.SetNumberOfValues(imgSizeX * imgSizeY);
                            bkgdImgArr.Fill(0.0);
                            imgData = vtkImageData.New();
                            imgData.GetPointData().SetScalars(bkgdImgArr);
                            imgData.SetDimensions(imgSizeX, imgSizeY, 1);
                            // The placeholder is treated as already 8-bit when downscaling. That
                            // takes the plain unsigned char branch below instead of the rescale
                            // branch.
                            scalarType = info.DownscaleToOneBytePerPixel ? ViewerConsts.vtkUC : ViewerConsts.vtkUS;
                        }
                        else    // it is bad and unsupported, or it just doesn't exist...
                        {
                            logToFile.DisplayText("Unable to read file (not marked as missing): " + imageFilename + "\nCanceled loading.\n");
                            info.FatalErrorCode = ViewerConsts.SceneFatalError.TiffError;
                            return false;
                        }
                    }
                    else
                    {
                        tiffReader.SetFileName(imageFilename);
                        tiffReader.Update();
                        scalarType = tiffReader.GetDataScalarType();
                    }

                    // Every plane is cropped to the same XY extent, so that vtkImageAppend
                    // receives equally sized slices along Z.
                    vtkExtractVOI extractedImg = vtkExtractVOI.New();   // Use the clipping algorithm to make sure the total volume snapped is uniform between planes...
                    extractedImg.ReleaseDataFlagOn();
                    extractedImg.SetVOI(imgWidthXMin, imgWidthXMax, imgWidthYMin, imgWidthYMax, 0, 0);
                    if (imgData != null)
                    {   // a blank image was substituted because there was a plane missing...
                        extractedImg.SetInputData(imgData);
                    }
                    else
                    {   // a good file was loaded; start at the root of the pipeline as expected...
                        extractedImg.SetInputConnection(tiffReader.GetOutputPort());
                    }
                    extractedImg.Update();

                    vtkImageShiftScale imgCaster = vtkImageShiftScale.New();  
                    imgCaster.ReleaseDataFlagOn();              // don't atually loose the memory from the extracted image
                    // Clamping keeps scaled values that fall outside the unsigned char range at 0
                    // or 255 instead of wrapping.
                    imgCaster.ClampOverflowOn();
                    imgCaster.SetInputConnection(extractedImg.GetOutputPort());
                    imgCaster.SetScale(1.0);                       // scale image by (x_in-shift)*scale
                    imgCaster.SetShift(0.0);                       // shift of x_in...
                    // Only 16-bit input is rescaled to 8 bits, with a scale of 255 / DynamicRange.
                    // For example, a DynamicRange of 4095 gives a scale of about 0.0623. Input
                    // that is already 8-bit passes through unscaled.
                    if (info.DownscaleToOneBytePerPixel && scalarType != ViewerConsts.vtkUC)
                    {
                        // comptute a scale factor mapping this dynamic rage to char type's number of codes: 256 --> multiply by 255/DR
                        double extraScale = 255.0 / DynamicRange;
                        // So far pretty good, doesn't look a ton different from subsampling the resolution, but the dark image areas are brighter.
                        imgCaster.SetScale(extraScale);
                        imgCaster.SetShift(127.5);   // seems backwards?
                        // spit out the correctly typed image...
                        imgCaster.SetOutputScalarTypeToUnsignedChar();
                    }
                    else if (scalarType == ViewerConsts.vtkUC)
                    {
                        // cast the image to the type we need to do a performance benefit subsample...
                        // at one byte per pixel the image output upon snapping was char type, don't make our life harder...
                        imgCaster.SetOutputScalarTypeToUnsignedChar();
                    }
                    else   // shorts!
                    {   // image in is unsigned short...   // output is default unsigned short...
                        imgCaster.SetOutputScalarTypeToUnsignedShort();
                    }
                    imgCaster.Update();


                    // So after all that set up, you know, downsizing the image, if it is too big
                    if (iPlane == imgWidthZMin)
                    {   // if it is the first image, it has no leading images to append it to...
                        // XY is only resized when the factor is below 1. Z is never resized, so
                        // the plane count matches the Z range.
                        if (downsampleFactor < 1.0)
                        {
                            vtkImageResize downSizer = vtkImageResize.New();
                            downSizer.ReleaseDataFlagOn();
                            double scale = Math.Sqrt(downsampleFactor);
                            downSizer.SetResizeMethodToMagnificationFactors();
                            downSizer.SetMagnificationFactors(scale, scale, 1.0);     // X, Y downsize, Z scale 1:1
                            downSizer.SetInputConnection(imgCaster.GetOutputPort());
                            downSizer.Update();
                            // The first plane replaces the append filter's input, and later planes
                            // are added after it, so the stack order follows the order of iPlane.
                            VolumeChannels[volInd].VtkVolImages.SetInputConnection(0, downSizer.GetOutputPort());
                        }
                        else
                        {
                            VolumeChannels[volInd].VtkVolImages.SetInputConnection(0, imgCaster.GetOutputPort());
                        }
                    }
                    else
                    {   // append this new image to the existing stack...
                        if (downsampleFactor < 1.0)
                        {
                            vtkImageResize downSizer = vtkImageResize.New();
                            downSizer.ReleaseDataFlagOn();
                            double scale = Math.Sqrt(downsampleFactor);
                            downSizer.SetResizeMethodToMagnificationFactors();
                            downSizer.SetMagnificationFactors(scale, scale, 1.0);     // X, Y downsize, Z scale 1:1
                            downSizer.SetInputConnection(imgCaster.GetOutputPort());
                            downSizer.Update();
                            VolumeChannels[volInd].VtkVolImages.AddInputConnection(0, downSizer.GetOutputPort());
                        }
                        else
                        {
                            VolumeChannels[volInd].VtkVolImages.AddInputConnection(0, imgCaster.GetOutputPort());
                        }
                    }
                }

                // The list of vtkImageData2D[i] input objects is done (the XY planes of the volumes),
                // now we are going to use Append to concatenate it into a 3D volume
                VolumeChannels[volInd].VtkVolImages.Update();

                // set up the histogram of the image so we can set the color/opacity functions, brightness window/level...

                vtkImageHistogramStatistics statsImgHist = vtkImageHistogramStatistics.New();
                statsImgHist.ReleaseDataFlagOn();
                statsImgHist.SetInputConnection(VolumeChannels[volInd].VtkVolImages.GetOutputPort());
                // The auto range skips the darkest 3 % and brightest 1 % of voxels, so isolated
                // outliers do not set the black and white points.
                statsImgHist.SetAutoRangePercentiles(3.0, 99.0);
                statsImgHist.Update();

                double imgPixelAutoRangeMin = 0.0, imgPixelAutoRangeMax = 0.0;
                statsImgHist.GetAutoRange(ref imgPixelAutoRangeMin, ref imgPixelAutoRangeMax);
                // This may widen the auto range when the percentile result is implausibly dark. It
                // must run before the range is used for opacity, the color ramp and the stored
                // auto-adjust values.
                CheckHistogramAnalysis(ref info, ref statsImgHist, ref imgPixelAutoRangeMin, ref imgPixelAutoRangeMax);
                double imgPixelMin = statsImgHist.GetMinimum();
                double imgPixelMax = statsImgHist.GetMaximum();
                double imgPixelMean = statsImgHist.GetMean();
                double imgPixelStandardDeviation = statsImgHist.GetStandardDeviation();
                // Fixed binning gives one bin per possible code, 256 for 8-bit or DynamicRange + 1
                // for 16-bit, so bins line up with intensity values.
                statsImgHist.AutomaticBinningOff();
                statsImgHist.SetNumberOfBins(info.DownscaleToOneBytePerPixel ? 256 : (int)DynamicRange + 1);
                statsImgHist.Update();

                // spit out the histogram, I use this to visualize what the image looks like while troubleshooting
                vtkIdTypeArray histObj = statsImgHist.GetHistogram();
                int sourceBins = statsImgHist.GetNumberOfBins();
                int resampleCount = 256;
                int currentValue = 0;
                int[] resampled = new int[resampleCount];
                // The full histogram is reduced to 256 entries. With 65536 bins each entry
                // averages 256 bins, and with 256 bins the interval is 1.
                int resampleInterval = sourceBins / resampleCount;
                for (int i = 0; i < sourceBins; i++)
                {
                    currentValue += (int)histObj.GetTuple1(i);
                    // When i is the last bin of an interval, the running sum is averaged into
                    // slot i / interval and the sum restarts.
                    if ((i + 1) % resampleInterval == 0)
                    {
                        resampled[i / resampleInterval] = currentValue / resampleInterval;
                        currentValue = 0;
                    }
                }
                VolumeChannels[volInd].SetHistogram(ref resampled);

                // Define the curves that control opacities for scalars (voxel intensity) and gradients (change) of a ray being cast through the volume
                vtkPiecewiseFunction scalarOpacFunc = vtkPiecewiseFunction.New();
                scalarOpacFunc.AddPoint(0.0, 0.0);
                scalarOpacFunc.AddPoint(imgPixelMin, 0.3);
                scalarOpacFunc.AddPoint(imgPixelAutoRangeMin, 0.6);
                scalarOpacFunc.AddPoint(imgPixelAutoRangeMax, 0.9);
                scalarOpacFunc.AddPoint(imgPixelMax, 1.0);
                VolumeChannels[volInd].VtkVolProp.SetScalarOpacity(scalarOpacFunc);

                vtkPiecewiseFunction gradOpacFunc = vtkPiecewiseFunction.New();
                gradOpacFunc.AddPoint(0.0, 0.0);
                // Gradient opacity stays low up to one standard deviation above the mean, so flat
                // background contributes little and edges are emphasized.
                gradOpacFunc.AddPoint(imgPixelMean + imgPixelStandardDeviation, 0.05);
                gradOpacFunc.AddPoint(imgPixelAutoRangeMax, 0.1);
                gradOpacFunc.AddPoint(imgPixelMax, 1.0);
                VolumeChannels[volInd].VtkVolProp.SetGradientOpacity(gradOpacFunc);

                // Assign the reset/auto adjust values for the stacked settings widget
                VolumeChannels[volInd].BlackPointReset = 0.0;
                VolumeChannels[volInd].BlackPoint = imgPixelAutoRangeMin;
                VolumeChannels[volInd].BlackPointAutoAdjust = imgPixelAutoRangeMin;
                // The reset white point matches the stored bit depth: 255 after conversion to 8
                // bits, otherwise the camera's dynamic range.
                VolumeChannels[volInd].WhitePointReset = info.DownscaleToOneBytePerPixel ? 255.0 : DynamicRange;
                VolumeChannels[volInd].WhitePoint = imgPixelAutoRangeMax;
                VolumeChannels[volInd].WhitePointAutoAdjust = imgPixelAutoRangeMax;
                VolumeChannels[volInd].GammaReset = 1.0;
                VolumeChannels[volInd].Gamma = 1.0;
                VolumeChannels[volInd].GammaAutoAdjust = 1.0;

                // Assign the RGBA function, which right now is just a plain black-to-channel-color ramp of low and high intensity
                vtkColorTransferFunction colorFunc = vtkColorTransferFunction.New();
                // The color lookup uses the channel's own index, not the volume index.
                VolumeChannels[volInd].ColorWhite = info.ChannelColor(info.ChannelIndex(iVol));
                double trueRed = VolumeChannels[volInd].ColorWhite.R / 255.0;
                double trueGreen = VolumeChannels[volInd].ColorWhite.G / 255.0;
                double trueBlue = VolumeChannels[volInd].ColorWhite.B / 255.0;
                // This is the initial ramp. RebuildLUT later replaces its points with the same end
                // values when settings change.
                colorFunc.AddRGBPoint(imgPixelAutoRangeMin, 0, 0, 0);
                colorFunc.AddRGBPoint(imgPixelAutoRangeMax, trueRed, trueGreen, trueBlue);
                VolumeChannels[volInd].VtkVolProp.SetColor(colorFunc);

                // Change spacing dimensions
                VolumeChannels[volInd].VtkVolChangeInfo.CenterImageOn();
                VolumeChannels[volInd].VtkVolChangeInfo.SetOutputSpacing(VoxelWidth, VoxelHeight, VoxelZDepth);
                VolumeChannels[volInd].VtkVolChangeInfo.SetInputConnection(VolumeChannels[volInd].VtkVolImages.GetOutputPort());
                // The update runs before the mapper is connected, so spacing and bounds are
                // already final when sampling distances are computed.
                VolumeChannels[volInd].VtkVolChangeInfo.Update();   // execute change before the mapper.
                UpdateScalingSamplingDistance(volInd);

                VolumeChannels[volInd].VtkVolMapper.SetInputConnection(VolumeChannels[volInd].VtkVolChangeInfo.GetOutputPort());

                // The fixed sample distance set above is kept during interaction instead of being
                // coarsened.
                VolumeChannels[volInd].VtkVolMapper.InteractiveAdjustSampleDistancesOff();
                if (!p_useOpenGL)
                {   // specifically, force Microsoft's strange handler, which cross-compiles to DX, and choke at 10., to use CPU render method
                    VolumeChannels[volInd].VtkVolMapper.SetRequestedRenderModeToRayCast();
                }
                VolumeChannels[volInd].VtkVol.SetMapper(VolumeChannels[volInd].VtkVolMapper);
                VolumeChannels[volInd].VtkVol.SetProperty(VolumeChannels[volInd].VtkVolProp);

                // Ray cast mode is forced below OpenGL 4.5, independently of p_useOpenGL.
                if (info.OpenGLMajorVersion < 4                    // then our top level version is too sluggish and VTK responds with error
                    || (info.OpenGLMajorVersion == 4 && info.OpenGLMinorVersion < 5))   // 4.5+ required for GPU rendering
                {
                    VolumeChannels[volInd].VtkVolMapper.SetRequestedRenderModeToRayCast();         // fallback mode at 3-4x render time, non-starter without fallback...
                }

                Renderer.AddVolume(VolumeChannels[volInd].VtkVol);
            }

            // Renderer and window calls here run on the UI thread. The order matters: the camera
            // is fitted and rendered before the starting camera is captured and the widgets are
            // built from the volume bounds.
            RenderWndCtrl.Invoke(new MethodInvoker(() =>
            {
                Renderer.LightFollowCameraOn();
                // Lighting follows the camera through the renderer only, and not again through the
                // interactor.
                RenderWnd.GetInteractor().LightFollowCameraOff();
                Renderer.ResetCamera();         // Very slow?
                RenderWnd.Render();
                GetStartingCameraInfo();
                MakeWidgets();
            }));

            return true;
        }
        /// <summary>
        /// Guards against an auto range that leaves the image nearly black. When the upper
        /// percentile is below 3 % of saturation, the full 0–100 % range is used, and the upper
        /// bound is padded to at least 1 % of saturation.
        /// </summary>
        private void CheckHistogramAnalysis(ref ViewerStartupInfo info, ref vtkImageHistogramStatistics statsImgHist, 
                                                ref double imgPixelAutoRangeMin, ref double imgPixelAutoRangeMax)
        {
            // Saturation is 255 whenever the data is 8-bit, so the thresholds match the stored
            // codes. At 255 the test limit is 7.65 and the pad is round(2.55) = 3.
            double countsIfSaturated = DynamicRange;
            if (info.DownscaleToOneBytePerPixel || info.CameraDynamicRange == 255)
            {   // assume downsampled color intensity range of total unsigned char to avoid throwing off histogram min/max percentiles
                countsIfSaturated = 255.0;
            }
            // The histogram-based AutoAdjust algorithm can sometimes result in an extremely dark image, sometimes adjust to 
            //  polar opposite intensities (such that everything is bright/surrounding a dark hole)...
            //  this is a sanity check to make sure that it is reasonable, or if not, to pad the range...
            if (imgPixelAutoRangeMax < 0.03 * countsIfSaturated)
            {
                statsImgHist.SetAutoRangePercentiles(0.0, 100.0);
                statsImgHist.Update();
                statsImgHist.GetAutoRange(ref imgPixelAutoRangeMin, ref imgPixelAutoRangeMax);
                double subsequentApplyThreshold = Math.Round(
                    0.01 * countsIfSaturated);
                // if the image seems to be black, pad the upper bound
                imgPixelAutoRangeMax = Math.Max(subsequentApplyThreshold, imgPixelAutoRangeMax);
                // Padding alone could leave max ≤ min. In that case max is set to min plus the
                // pad, so the window width stays positive.
                if (imgPixelAutoRangeMax <= imgPixelAutoRangeMin)
                {   // just making sure we didn't short-change the min-bound to do this, or it ruins the setting...
                    imgPixelAutoRangeMax = imgPixelAutoRangeMin + subsequentApplyThreshold;
                }
            }
        }
        /// <summary>
        /// Fills info with the OpenGL major and minor version parsed from VTK's capability report.
        /// It returns false and sets 0.0 when there is no context, the hardware report says
        /// unsupported, or the report does not start with OpenGL.
        /// </summary>
        public bool GetOpenGLVersion(ref ViewerStartupInfo info, bool logIt)
        {
            if (RenderWnd.SupportsOpenGL() > 0)
            {
                string report = RenderWnd.ReportCapabilities();
                if (report == "no device context")
                {
                    if (logIt)
                    {
                        logToFile.DisplayErrorText("System discovery revealed no device context for rendering.\nTerminating application.\n");
                    }
                    info.OpenGLMajorVersion = 0;
                    info.OpenGLMinorVersion = 0;
                    return false;
                }
                else if (report == ViewerConsts.OPENGL_HARDWARE_NOT_SUPPORTED)
                {
                    if (logIt)
                    {
                        logToFile.DisplayErrorText("System discovery revealed insufficient capability for rendering.\nTerminating application.\n");
                    }
                    info.OpenGLMajorVersion = 0;
                    info.OpenGLMinorVersion = 0;
                    return false;
                }
                else if (!report.StartsWith("OpenGL"))
                {
                    if (logIt)
                    {
                        logToFile.DisplayErrorText("System discovery revealed insufficient capability for rendering.\nTerminating application.\n");
                    }
                    info.OpenGLMajorVersion = 0;
                    info.OpenGLMinorVersion = 0;
                    return false;
                }
                //else report starts with valid OpenGL version
                if (logIt)
                {
                    logToFile.DisplayText("Rendering capabilities reported:");
                    logToFile.DisplayText("================================");
                    logToFile.DisplayText(report);
                }
                // The version is read as two single digits at offsets 0 and 2 after any spaces.
                // For example, "  4.5 ..." gives 4 and 5, and a two-digit part would be cut to its
                // first digit.
                int index = report.IndexOf(ViewerConsts.openGLVersion) + ViewerConsts.openGLVersion.Length;
                while (report[index] == ' ')
                {
                    index++;
                }
                string openglMajorStr = report[index].ToString();
                string openglMinorStr = report[index+2].ToString();
                info.OpenGLMajorVersion = Int32.Parse(openglMajorStr);
                info.OpenGLMinorVersion = Int32.Parse(openglMinorStr);
                return true;
            }
            else
            {
                info.OpenGLMajorVersion = 0;
                info.OpenGLMinorVersion = 0;
                return false;   // control.SupportsOpenGL() is false because an OpenGL context is not available
            }
        }
        public void ScreenShot()
        {
            if (RenderWnd == null || Renderer == null)
            {
                logToFile.DisplayErrorText("An attempt was made to take a screenshot with no scene renderer.\n");
                return;
            }

            // prompt for save file name...
            SaveFileDialog callSave = new SaveFileDialog();
            callSave.InitialDirectory = "";
            callSave.Filter = "TIFF files (*.tif) | *.tif|JPEG files (*.jpg) | *.jpg";
            callSave.FilterIndex = 0;
            string saveFile = "";
            if (callSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                saveFile = callSave.FileName;      // this includes the path, which may be problematic...
            }
            else
            {
                return;
            }

            // Save the screen shot provided VTK
            vtkWindowToImageFilter window2image = vtkWindowToImageFilter.New();
            window2image.SetInput(RenderWnd);
            window2image.SetInputBufferTypeToRGB();
            window2image.ReadFrontBufferOff();          // take from back buffer, which I guess is used to auto-render
            window2image.Update();

            // The writer is chosen by the file extension only. Names ending in anything other than
            // .tif or .jpg are logged and nothing is written.
            if (saveFile.EndsWith(".tif"))
            {
                vtkTIFFWriter tiffWriter = vtkTIFFWriter.New();
                tiffWriter.SetInputConnection(window2image.GetOutputPort());
                tiffWriter.SetFileName(saveFile);
                tiffWriter.Write();
            }
            else if (saveFile.EndsWith(".jpg"))
            {
                vtkJPEGWriter jpgWriter = vtkJPEGWriter.New();
                jpgWriter.SetInputConnection(window2image.GetOutputPort());
                jpgWriter.SetFileName(saveFile);
                jpgWriter.Write();
            }
            else
            {
                logToFile.DisplayErrorText("Received invalid save file name for screen shot.\n");
            }
        }
        /// <summary>
        /// Records one full turn of the camera about SpinAxis to a video file. Frames are grabbed
        /// from the back buffer, and every camera change and render is marshalled to the UI thread.
        /// On cancel the camera is rotated back by the angle covered so far.
        /// </summary>
        public void RecordVideoAsync(string saveFile, CancellationToken tokenCancel)
        {
            if (RenderWnd == null || Renderer == null)
            {
                logToFile.DisplayErrorText("An attempt was made to make a movie with no scene renderer.\n");
                return;
            }
            string logString = "Preparing for movie creation...";
            logToFile.DisplayErrorText(logString);      // use overthe top error logger to force display when output window is partially occluded

            // screen grab it and stream straight to the video writer.
            vtkWindowToImageFilter screenGrab = vtkWindowToImageFilter.New();
            screenGrab.SetInput(RenderWnd);
            screenGrab.SetInputBufferTypeToRGB();
            screenGrab.ReadFrontBufferOff();

            // The first grab must happen on the UI thread, because it renders the window.
            RenderWndCtrl.Invoke(new MethodInvoker(() =>
            {
                screenGrab.Update();
            }));

            // Grab the frame dimensions...
            int[] predictedSize = RenderWnd.GetSize();      // the actual render window size
            // Odd dimensions are trimmed by one pixel. For example, 801 × 601 becomes 800 × 600.
            int[] frameSize = RenderWnd.GetSize();          // video needs to be an even number of pixels in each dimension
            if (frameSize[1] % 2 != 0)
            {
                frameSize[1]--;
            }
            if (frameSize[0] % 2 != 0)
            {
                frameSize[0]--;
            }
            OpenCvSharp.Size framewiseSize = new OpenCvSharp.Size(frameSize[0], frameSize[1]);
            logString = string.Format("current view dimensions are ({0}, {1})", predictedSize[0], predictedSize[1]);
            logToFile.DisplayErrorText(logString);
            logString = string.Format("video output dimensions are ({0}, {1})", framewiseSize.Width, framewiseSize.Height);
            logToFile.DisplayErrorText(logString);

            // And throw the dimensions and other paramters into the video writer...
            VideoWriter videoWriter = new VideoWriter(saveFile, FourCC.Default, VideoHiResOption ? 15.0 : 6.0, framewiseSize);
            if (!videoWriter.IsOpened())
            {
                string message = "VideoWriter unable to open video file for writing.\n";
                logToFile.DisplayErrorText(message);
                System.Windows.Forms.MessageBox.Show(message);
                return;
            }
            
            UpdateVideoSpinAxis();      // select between X, Y, Z, or custom view-tacked tilt axis

            // Both settings add up to 360°: 360 steps of 1° or 36 steps of 10°.
            for (int i = 0; i < (VideoHiResOption ? 360 : 36); i++)
            {
                if (tokenCancel.IsCancellationRequested)
                {
                    RenderWndCtrl.Invoke(new MethodInvoker(() =>
                    {
                        if (i > 0)
                        {
                            // Undoes i completed steps, so the view returns to where recording
                            // started.
                            RotateCamera(-i * (VideoHiResOption ? 1.0 : 10.0), SpinAxis[0], SpinAxis[1], SpinAxis[2]);
                            RenderWndCtrl.Update();
                        }
                        RenderWnd.Render();
                    }));
                    videoWriter.Dispose();
                    return;
                }
                vtkImageResize forceFrameSize = vtkImageResize.New();       // it is frustratingly common for this not to be the size of current render window...
                forceFrameSize.ReleaseDataFlagOn();
                // -1 keeps the input size on that axis, so only a dimension that was trimmed to
                // even is resized.
                int setFrameWidth = frameSize[0] == predictedSize[0] ? -1 : frameSize[0];
                int setFrameHeight = frameSize[1] == predictedSize[1] ? -1 : frameSize[1];
                forceFrameSize.SetResizeMethodToOutputDimensions();
                forceFrameSize.SetOutputDimensions(setFrameWidth, setFrameHeight, -1);
                forceFrameSize.SetInputConnection(screenGrab.GetOutputPort());
                forceFrameSize.Update();
                vtkImageData forcedSizeData = forceFrameSize.GetOutput();

                // The Mat wraps the VTK buffer of forcedSizeData with step 0, meaning a packed
                // row. The buffer must outlive the Mat, which is disposed at the end of this
                // iteration.
                Mat vtkPixelData = Mat.FromPixelData(frameSize[1], frameSize[0],                  // Open CV mat from the snapped image...
                    MatType.CV_8UC3, forcedSizeData.GetScalarPointer(0,0,0), 0);     // takes over VTK's buffer, could work...
                // VTK rows start at the bottom and OpenCV rows at the top, so the image is flipped
                // vertically.
                Mat flippedMat = vtkPixelData.Flip(FlipMode.X);   // normally images are upside down in CV2...
                Mat videoFrameMat = flippedMat.CvtColor(ColorConversionCodes.BGR2RGB);  // swap VTK's RGB channel order into OpenCV's BGR order
                // The frame is written before the camera turns, so the first frame shows the
                // starting view.
                videoWriter.Write(videoFrameMat);

                // Rotation, redraw and the next grab all happen on the UI thread, so the next loop
                // iteration reads a frame that is already up to date.
                RenderWndCtrl.Invoke(new MethodInvoker(() =>
                {
                    RotateCamera(VideoHiResOption ? 1.0 : 10.0, SpinAxis[0], SpinAxis[1], SpinAxis[2]);
                    RenderWndCtrl.Update();
                    screenGrab.Modified();          // because vtkWindowToImageFilter is broken!
                                                    // This will re-get the window for us, instead of caching it for all time after this first update...
                    screenGrab.Update();
                }));

                vtkPixelData.Dispose();     // def released all this time without issue
                flippedMat.Dispose();       // def released all this time without issue
                videoFrameMat.Dispose();    // def released all this time without issue
            }

            // say bye bye to memory
            videoWriter.Dispose();
            RenderWndCtrl.Invoke(new MethodInvoker(() =>
            {
                RenderWnd.Render();
            }));
            logString = "Movie creation complete.\n";
            logToFile.DisplayErrorText(logString);
            GC.Collect();
        }
        /// <summary>
        /// Rotates the camera position and view-up by theta degrees about an axis through the
        /// origin. The focal point is left alone. Because the volume is centered on the origin, the
        /// camera orbits the sample.
        /// </summary>
        private void RotateCamera(double theta, double spinAxisX, double spinAxisY, double spinAxisZ)
        {
            vtkCamera cam = Renderer.GetActiveCamera();
            // Reads the live camera state into CamPos and CamViewUp, which overwrites them on
            // every step.
            GetCurrentCameraInfo();
            vtkTransform rotater = vtkTransform.New();
            rotater.Identity();
            rotater.RotateWXYZ(theta, spinAxisX, spinAxisY, spinAxisZ);
            double[] newCamPos = rotater.TransformPoint(CamPos[0], CamPos[1], CamPos[2]);
            // The view-up is a direction, but transforming it as a point is equivalent here
            // because the transform is a pure rotation about the origin.
            double[] newCamViewUp = rotater.TransformPoint(CamViewUp[0], CamViewUp[1], CamViewUp[2]);
            cam.SetPosition(newCamPos[0], newCamPos[1], newCamPos[2]);
            cam.SetViewUp(newCamViewUp[0], newCamViewUp[1], newCamViewUp[2]);
            // note:: the imaging volume is not visible and may not be rendered until we restore the camera stuff...
        }
        private void UpdateVideoSpinAxis()
        {
            switch (VideoSpinAxis)
            {
                case ViewerConsts.SceneVideoSpinAxis.X:
                    {
                        SpinAxis[0] = 1.0;
                        SpinAxis[1] = 0.0;
                        SpinAxis[2] = 0.0;
                    }
                    break;
                case ViewerConsts.SceneVideoSpinAxis.Y:
                    {
                        SpinAxis[0] = 0.0;
                        SpinAxis[1] = 1.0;
                        SpinAxis[2] = 0.0;
                    }
                    break;
                case ViewerConsts.SceneVideoSpinAxis.Z:
                    {
                        SpinAxis[0] = 0.0;
                        SpinAxis[1] = 0.0;
                        SpinAxis[2] = 1.0;
                    }
                    break;
                // Current spins about the camera's view-up vector as it is when recording starts,
                // which appears as the vertical axis on screen.
                case ViewerConsts.SceneVideoSpinAxis.Current:
                default:
                    {
                        GetCurrentCameraInfo();
                        SpinAxis[0] = CamViewUp[0];
                        SpinAxis[1] = CamViewUp[1];
                        SpinAxis[2] = CamViewUp[2];
                    }
                    break;
            }
        }
        /// <summary>
        /// Writes the reslice output of one slice plane widget to a TIFF file. Axis 0, 1 or 2
        /// selects X, Y or Z.
        /// </summary>
        private void WidgetShot(int axis)
        {
            // prompt for save file name...
            SaveFileDialog callSave = new SaveFileDialog();
            callSave.InitialDirectory = "";
            callSave.Filter = "TIFF files (*.tif) | *.tif";
            callSave.FilterIndex = 0;
            string saveFile = "";
            if (callSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                saveFile = callSave.FileName;      // this includes the path, which may be problematic...
            }
            else
            {
                return;
            }

            // Save the slice widget at present frame out 
            vtkTIFFWriter tiffer = vtkTIFFWriter.New();
            switch (axis)
            {
                case 0:
                    tiffer.SetInputData(WidgetPlaneX.GetResliceOutput());
                    break;
                case 1:
                    tiffer.SetInputData(WidgetPlaneY.GetResliceOutput());
                    break;
                case 2:
                    tiffer.SetInputData(WidgetPlaneZ.GetResliceOutput());
                    break;
                // For an invalid axis the writer has no input, but it is still given the file name
                // and written.
                default:
                    logToFile.DisplayErrorText("An invalid axis index was passed to WidgetShot(), no image exported.\n");
                    break;
            }
            tiffer.SetFileName(saveFile);
            tiffer.Write();
        }
        /// <summary>
        /// Applies the ZZoom percentage to the Z spacing of every channel. It then refits the slice
        /// planes to channel 0's new bounds.
        /// </summary>
        public void UpdateZZoom()
        {
            for (int i = 0; i < VolumeChannels.Length; i++)
            {
                // Only Z is scaled. For example, ZZoom 200 doubles the spacing between planes, and
                // X and Y stay as loaded.
                VolumeChannels[i].VtkVolChangeInfo.SetOutputSpacing(VoxelWidth, VoxelHeight, VoxelZDepth * (ZZoom / 100.0));
                UpdateScalingSamplingDistance(i);
                // set this mask/volume dirty so that it gets updated on next Update() call
                VolumeChannels[i].VtkVolChangeInfo.Modified();
                VolumeChannels[i].VtkVol.Update();
            }
            // The first channel always exists, update the imaging plane widget and outline (poly) filter stuff with its min/max extents...
            double minX = VolumeChannels[0].VtkVol.GetMinXBound(), maxX = VolumeChannels[0].VtkVol.GetMaxXBound();
            double minY = VolumeChannels[0].VtkVol.GetMinYBound(), maxY = VolumeChannels[0].VtkVol.GetMaxYBound(); 
            double minZ = VolumeChannels[0].VtkVol.GetMinZBound(), maxZ = VolumeChannels[0].VtkVol.GetMaxZBound();

            // The widgets may not exist yet, so each one is checked before it is refitted.
            if (WidgetPlaneX != null)
            {
                WidgetPlaneX.SetOrigin(0, minY, minZ);
                WidgetPlaneX.SetPoint1(0, maxY, minZ);
                WidgetPlaneX.SetPoint2(0, minY, maxZ);
                WidgetPlaneX.UpdatePlacement();
            }
            if (WidgetPlaneY != null)
            {
                WidgetPlaneY.SetOrigin(minX, 0, minZ);
                WidgetPlaneY.SetPoint1(maxX, 0, minZ);
                WidgetPlaneY.SetPoint2(minX, 0, maxZ);
                WidgetPlaneY.UpdatePlacement();
            }
            if (WidgetPlaneZ != null)
            {
                WidgetPlaneZ.SetOrigin(minX, minY, 0);
                WidgetPlaneZ.SetPoint1(maxX, minY, 0);
                WidgetPlaneZ.SetPoint2(minX, maxY, 0);
                WidgetPlaneZ.UpdatePlacement();
            }
            // The outline actor is marked modified so the box is redrawn at the new Z extent.
            BoundsActor.Modified();
            RenderWnd.Render();
        }
        // camera controls
        private void InitCameraInfo()
        {
            CamPosStart = new double[3];
            CamViewUpStart = new double[3];
            CamFocalPtStart = new double[3];
            CamViewAngleStart = 0.0;
            CamPos = new double[3];
            CamViewUp = new double[3];
            CamFocalPt = new double[3];
            CamViewAngle = 0.0;
            SpinAxis = new double[3];
        }
        /// <summary>
        /// Must run after ResetCamera, so that the stored start pose is the fitted view used by
        /// SetPerspective and Clear.
        /// </summary>
        private void GetStartingCameraInfo()
        {
            vtkCamera cam = Renderer.GetActiveCamera();
            cam.GetPosition(ref CamPosStart[0], ref CamPosStart[1], ref CamPosStart[2]);
            cam.GetViewUp(ref CamViewUpStart[0], ref CamViewUpStart[1], ref CamViewUpStart[2]);
            cam.GetFocalPoint(ref CamFocalPtStart[0], ref CamFocalPtStart[1], ref CamFocalPtStart[2]);
            CamViewAngleStart = cam.GetViewAngle();
        }
        private void GetCurrentCameraInfo()
        {
            vtkCamera cam = Renderer.GetActiveCamera();
            cam.GetPosition(ref CamPos[0], ref CamPos[1], ref CamPos[2]);
            cam.GetViewUp(ref CamViewUp[0], ref CamViewUp[1], ref CamViewUp[2]);
            cam.GetFocalPoint(ref CamFocalPt[0], ref CamFocalPt[1], ref CamFocalPt[2]);
            CamViewAngle = cam.GetViewAngle();
        }
        // Toggles
        public void SliceWidgetOn(int axis, bool on)
        {
            switch (axis)
            {
                case 0:
                    {
                        if (WidgetPlaneX != null)
                        {
                            if (on)
                            {
                                WidgetPlaneX.On();
                            }
                            else
                            {
                                WidgetPlaneX.Off();
                            }
                        }
                        else
                        {
                            logToFile.DisplayErrorText("X axis slice plane widget toggled, but does not exist.\n");
                        }
                    }
                    break;
                case 1:
                    {
                        if (WidgetPlaneY != null)
                        {
                            if (on)
                            {
                                WidgetPlaneY.On();
                            }
                            else
                            {
                                WidgetPlaneY.Off();
                            }
                        }
                        else
                        {
                            logToFile.DisplayErrorText("Y axis slice plane widget toggled, but does not exist.\n");
                        }
                    }
                    break;
                case 2:
                    {
                        if (WidgetPlaneZ != null)
                        {
                            if (on)
                            {
                                WidgetPlaneZ.On();
                            }
                            else
                            {
                                WidgetPlaneZ.Off();
                            }
                        }
                        else
                        {
                            logToFile.DisplayErrorText("Z axis slice plane widget toggled, but does not exist.\n");
                        }
                    }
                    break;
                default:
                    logToFile.DisplayErrorText("Invalid axis index used to toggle slice plane widget.\n");
                    break;
            }
        }
        public void ShowBoundingBox(bool show)
        {
            if (BoundsActor != null)
            {
                if (show)
                {
                    BoundsActor.SetVisibility(1);
                }
                else
                {
                    BoundsActor.SetVisibility(0);
                }
                RenderWnd.Render();
            }
            else
            {
                logToFile.DisplayErrorText("Bounding box toggled, but does not exist.\n");
            }
        }
        public void ShowOrientationAxes(bool show)
        {
            if (AxesOrient != null)
            {
                if (show)
                {
                    AxesOrient.SetVisibility(1);
                }
                else
                {
                    AxesOrient.SetVisibility(0);
                }
                RenderWnd.Render();
            }
            else
            {
                logToFile.DisplayErrorText("Orientation axes toggled, but do not exist.\n");
            }
        }
        // Camera perspective
        public void SetPerspective(ViewerConsts.ScenePerspective ePerspective)
        {
            double[] camPos = new double[3];
            double[] camUp = new double[3];
            // camAxisDist refers to the same array as CamPosStart and is only read. Top reuses
            // that array as the position.
            double[] camAxisDist = CamPosStart;
            switch (ePerspective)
            {
                case ViewerConsts.ScenePerspective.Top:
                    camPos = camAxisDist;
                    camUp[1] = 1.0;
                    break;
                case ViewerConsts.ScenePerspective.Bottom:
                    // The non-top views place the camera on one axis at the start Z distance, so
                    // every preset view is about as far from the centered volume.
                    camPos[2] = -camAxisDist[2];
                    camUp[1] = -1.0;
                    break;
                case ViewerConsts.ScenePerspective.Front:
                    camPos[1] = -camAxisDist[2];
                    camUp[2] = 1.0;
                    break;
                case ViewerConsts.ScenePerspective.Back:
                    camPos[1] = camAxisDist[2];
                    camUp[2] = 1.0;
                    break;
                case ViewerConsts.ScenePerspective.Left:
                    camPos[0] = -camAxisDist[2];
                    camUp[2] = 1.0;
                    break;
                case ViewerConsts.ScenePerspective.Right:
                    camPos[0] = camAxisDist[2];
                    camUp[2] = 1.0;
                    break;
                default:
                    break;
            }
            Renderer.GetActiveCamera().SetPosition(camPos[0], camPos[1], camPos[2]);
            Renderer.GetActiveCamera().SetViewUp(camUp[0], camUp[1], camUp[2]);
            // ResetCamera refits zoom and clipping but keeps the direction set above.
            Renderer.ResetCamera();
            RenderWnd.Render();
        }
        // Clear Scene
        public void Clear()
        {
            // Remove all data objects from VTK
            Renderer.RemoveAllViewProps();
            Renderer.RemoveAllObservers();
            Renderer.GetActiveCamera().SetPosition(CamPosStart[0], CamPosStart[1], CamPosStart[2]);
            Renderer.GetActiveCamera().SetViewUp(CamViewUpStart[0], CamViewUpStart[1], CamViewUpStart[2]);
            for (int i = 0; i < VolumeChannels.Length; i++)
            {
                VolumeChannels[i].VtkVolProp.Dispose();
                VolumeChannels[i].VtkVolMapper.Dispose();
                VolumeChannels[i].VtkVolChangeInfo.Dispose();
                VolumeChannels[i].VtkVolImages.Dispose();
                VolumeChannels[i].VtkVol.Dispose();
                VolumeChannels[i].VtkVolProp = null;
                VolumeChannels[i].VtkVolMapper = null;
                VolumeChannels[i].VtkVolChangeInfo = null;
                VolumeChannels[i].VtkVolImages = null;
                VolumeChannels[i].VtkVol = null;
            }
            VolumeChannels = null;
            if (WidgetPlaneX != null)
            {
                // Widgets are turned off before disposal, so they detach from the interactor
                // first.
                WidgetPlaneX.Off(); WidgetPlaneX.Dispose(); WidgetPlaneX = null;
            }
            if (WidgetPlaneY != null)
            {
                WidgetPlaneY.Off(); WidgetPlaneY.Dispose(); WidgetPlaneY = null;
            }
            if (WidgetPlaneZ != null)
            {
                WidgetPlaneZ.Off(); WidgetPlaneZ.Dispose(); WidgetPlaneZ = null;
            }
            if (BoundsFilter != null)
            {
                BoundsFilter.Dispose(); BoundsFilter = null;
            }
            if (BoundsMapper != null)
            {
                BoundsMapper.Dispose(); BoundsMapper = null;
            }
            if (BoundsActor != null)
            {
                BoundsActor.Dispose(); BoundsActor = null;
            }
            if (WidgetOrient != null)
            {
                WidgetOrient.Dispose(); WidgetOrient = null;
            }
            if (AxesOrient != null)
            {
                AxesOrient.Dispose(); AxesOrient = null;
            }
            SliceWidgetXOn = false;
            SliceWidgetYOn = false;
            SliceWidgetZOn = false;
            BoundingBoxOn = false;
            OrientationAxesOn = true;
            ZZoom = 100;
            // Clearing the handle drops any in-flight adjustment gate. The next Update call can
            // then start a new task.
            taskImageAdjust = null;
            // And Garbage collect to return memory to the system
            GC.Collect();
            RenderWndCtrl.Refresh();
            // Init state object
            RenderWnd.GetInteractor().Initialize();
            InitCommon();
        }
    }
}
