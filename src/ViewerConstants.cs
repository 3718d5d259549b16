/*
 * Declares the enums and constants shared across the 3D projection viewer. These cover cell types,
 * experiment open modes, file task codes, run states, plate types and load options. ViewerConsts
 * adds limits, status strings, VTK scalar type codes and scene enums.
 */
namespace NS_3D_Projection
{
    public enum EnumCellType
    {
        /// <summary>
        /// Listed first, so a default-initialised EnumCellType is eNone.
        /// </summary>
        eNone,
        eLive,
        eDead,
    }
    
    public enum EnumExperimentOpenType
    {
        eCreateNew,
        eOpenExisting,
    }
    
    public enum EnumFeature
    {
        eCellCount,
        // Keep eUndefined last
        eUndefined = 99,
    }
    
    public enum EnumFileTaskRetcodes
    {
        eNoError,       // Task completed with no errors
        eCopyError,     // Error copying file
    }
    
    public enum EnumFileTasks
    {
        /// <summary>
        /// Numbering starts at 1, so a default-initialised EnumFileTasks value of 0 matches no
        /// named task.
        /// </summary>
        eCopy = 1,
        eDelete = 2,
    }
    
    public enum EnumPlateType
    {
        /// <summary>
        /// Being first, eUndefined is the value of an unset plate type.
        /// </summary>
        eUndefined,
        eEVE,
        eReusable,
    }
    
    public enum EnumStates
    {
        /// <summary>
        /// Explicit values keep integer conversions stable even if members are reordered.
        /// </summary>
        ePreRun = 0,
        eRunning = 1,
        eComplete = 2,
        eAborted = 3,
        eFailed = 4,
    }
    
    public enum LoadOption
    {
        Auto,
        Custom,
        Off,
    }
    
    public static class ViewerConsts
    {
        public const int                maxChannels = 6;
        /// <summary>
        /// Equals 2^20 (1024 × 1024); as a double it gives fractional results, for example 3145728
        /// / megaFactor = 3.0.
        /// </summary>
        public const double             megaFactor = 1048576;
        public const double             minDownsample = 0.01;
        /// <summary>
        /// The default of 0.25 lies above the minimum of 0.01.
        /// </summary>
        public const double             defaultDownsample = 0.25;

        public const string             notFound = "NotFound";
        public const string             imageOK = "ImageOk";
        public const string             imageMissing = "MissingOrBadImageString";
        public const string             openGLVersion = "OpenGL version string:";
        /// <summary>
        /// A capabilities report equal to this tells that the graphics hardware cannot render.
        /// </summary>
        public const string             OPENGL_HARDWARE_NOT_SUPPORTED = "OpenGL hardware not supported";

        /// <summary>
        /// Titles of the messages shown to the user.
        /// </summary>
        public static class Resources
        {
            public const string         ErrorManualLoadInit = "Unable to start the load";
        }

        public const int                vtkUC = 3;                  // VTK_UNSIGNED_CHAR
        public const int                vtkUS = 5;                  // VTK_UNSIGNED_SHORT

        public const double             raySamplingFactor = 4;
        public const double             gammaFunctionSteps = 1000;

        public enum ScenePerspective
        {
            Top,
            Bottom,
            Front,
            Back,
            Left,
            Right,
        }

        public enum SceneFatalError
        {
            /// <summary>
            /// NoError is member 0, so an uninitialised SceneFatalError reads as no error.
            /// </summary>
            NoError,
            CanceledNoError,
            MetadataReadError,
            MissingOrBadImageError,
            TiffError,
            BadPathToMetadata,
        }

        public enum SceneVideoSpinAxis
        {
            Current,
            X,
            Y,
            Z,
        }
    }

}
