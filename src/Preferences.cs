using System;
using System.Xml.Serialization;
using System.Windows;

namespace NS_3D_Projection
{
    //
    // Description: A Serializable class for holding program defaults and window behavior settings. Used to
    //					store local window settings when an application is closed, and then use those settings
    //					when the application is auto-launched.
    //	
    public class Preferences
    {
        //
        // Data Member Declarations
        //
        public WindowState		eWindowState;
        /// <summary>
        /// Window position and size, saved when the application closes and reapplied on the next
        /// launch.
        /// </summary>
        public double			dTop;
        public double			dLeft;
        public double			dWidth;
        public double			dHeight;

        // Added to work with app2verClass
        public bool				HideLoadOptionsOnStartup;
        // New for multiple well movies. Adds an option to create a minimal video that the experiment
        // protocol can use to view live cells, or look at healthy vs unhealthy cells in a large screening
        public bool             VideoInHiRes;

        // New for specifying the axis around which an 3d scene video spins
        public ViewerConsts.SceneVideoSpinAxis VideoAxisOfRotation;


        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It runs before the XML is
        /// read, so any field missing from an older preferences file keeps the default set here.
        /// </summary>
        public Preferences()
        {
            eWindowState = WindowState.Normal;
            dTop	= 10;
            dLeft	= 10;
            dWidth	= 850;
            // The default window is taller than it is wide, as far as the screen's work area allows.
            dHeight = Math.Min(1500, SystemParameters.WorkArea.Height - dTop);
            HideLoadOptionsOnStartup = false;
            VideoInHiRes = true;

            // By default a scene video spins around the current axis rather than a fixed one.
            VideoAxisOfRotation = ViewerConsts.SceneVideoSpinAxis.Current;
        }

    }  // End of public class Preferences

}  // End of namespace
