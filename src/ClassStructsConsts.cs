using System;
using System.Windows;
using System.Runtime;
using OpenCvSharp;
using System.Management;
using System.ComponentModel;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Linq;
using Microsoft.Win32;

namespace NS_3D_Projection
{
    /// <summary>
    /// Shared constants for the MELLENIA DLL interface, the Excel registry lookups, the export
    /// names and the slide types.
    /// </summary>
    internal class ClassStructsConsts
    {
        //
        // Consts for MELLENIA DLL Interface
        //

        // Action Consts
        /// <summary>
        /// In each group below, zero means success and any nonzero value is a distinct failure or
        /// status code.
        /// </summary>
        internal const byte MELLENIA_ACTION_OK			= 0x00;
        internal const byte MELLENIA_ACTION_FAILED		= 0x01;

        // Check Serial Numbers
        internal const byte MELLENIA_SN_CHECK_OK			= 0x00;

        // Check License Consts
        internal const byte MELLENIA_LIC_AUTHORIZED		= 0x00;
        /// <summary>
        /// License states are separate values, not bit flags, so compare them for equality.
        /// </summary>
        internal const byte MELLENIA_LIC_ERROR			= 0x01;
        internal const byte MELLENIA_LIC_TRIAL			= 0x02;
        internal const byte MELLENIA_LIC_TRIAL_EXPIRED	= 0x03;
        internal const byte MELLENIA_LIC_UNKNOWN			= 0x04;

        // Check Serial Number Sizes
        internal const byte BT_MAX_SN_SIZE			= 14;
        /// <summary>
        /// Maximum serial number and key lengths, counted in characters.
        /// </summary>
        internal const byte BT_MAX_SK_SIZE			= 10;

        // System Password Check Consts
        internal const byte MELLENIA_PW_CHECK_OK			= 0x00;
        /// <summary>
        /// Result codes from the system password check.
        /// </summary>
        internal const byte MELLENIA_UNABLE_TO_VERIFY	= 0x01;
        internal const byte MELLENIA_UNABLE_TO_REGISTER	= 0x02;
        internal const byte MELLENIA_INVALID_PASSWORD	= 0x03;
        internal const byte MELLENIA_CANT_EXTEND_TRIAL	= 0x04;

        // Movie file format
        /// <summary>
        /// Movie container codes start at 1, so 0 matches no format.
        /// </summary>
        internal const byte MELLENIA_MOVIE_FILE_FORMAT_WMV2  = 1;
        internal const byte MELLENIA_MOVIE_FILE_FORMAT_MPEG4 = 2;


        //*****************************  Excel Registry Consts  ******************************/
        //
        // These consts are used to look up Excel's version and security settings in the registry
        //
        /// <summary>
        /// AccessVBOM and DontTrustInstalledFiles are value names read under the Office security
        /// key below.
        /// </summary>
        internal const string MELLENIA_ACCESS_VBOM_KEY				= "AccessVBOM";
        internal const string MELLENIA_DONT_TRUST_INSTALLED_FILES	= "DontTrustInstalledFiles";
        /// <summary>
        /// This is a path under the classes root whose default value holds Excel's current version.
        /// </summary>
        internal const string MELLENIA_EXCEL_VER_KEY					= "Excel.Application\\CurVer";
        /// <summary>
        /// This is only a prefix. The Excel version and sub-key are appended before the registry is
        /// read.
        /// </summary>
        internal const string MELLENIA_EXCEL_SECURITY_KEY			= "SOFTWARE\\Microsoft\\Office\\";


        //*****************************  Export Name Consts  *********************************/
        //
        // These consts are used when storing left and right live clls images in the experiment's
        // image array
        //
        /// <summary>
        /// These names label the left and right image entries in the experiment's image array.
        /// Lookups depend on the exact text, so keep them unchanged.
        /// </summary>
        internal const string MELLENIA_EXPORT_NAME_LIVE_CELLS_LEFT	= "Live Cells Left";
        internal const string MELLENIA_EXPORT_NAME_LIVE_CELLS_RIGHT	= "Live Cells Right";
        internal const string MELLENIA_EXPORT_NAME_DEAD_CELLS_LEFT	= "Dead Cells Left";
        internal const string MELLENIA_EXPORT_NAME_DEAD_CELLS_RIGHT	= "Dead Cells Right";
        internal const string MELLENIA_EXPORT_NAME_NOMASK_CELLS_LEFT	= "No Mask Left";
        internal const string MELLENIA_EXPORT_NAME_NOMASK_CELLS_RIGHT= "No Mask Right";

        //*****************************  Export Pictures/Movies Consts  **********************/
        //
        // These consts are used when appended to the "Live Cell/Dead Cell/NoMask" images 
        // while exporting a set of pictures to a folder.
        /// <summary>
        /// Each of these prefixes is placed before a per-image suffix when pictures are exported to
        /// a folder. The trailing underscore separates the prefix from that suffix.
        /// </summary>
        internal const string MELLENIA_EXPORT_PICTURES_LIVE_CELLS	= "Live Cells_";
        internal const string MELLENIA_EXPORT_PICTURES_DEAD_CELLS	= "Dead Cells_";
        internal const string MELLENIA_EXPORT_PICTURES_NOMASK_CELLS	= "No Mask_";

        //*********************  ImageWells Transfer Class Consts  ***********************/
        //
        // These consts are used to transfer data from the experiment protocol to display
        // in the ImageWell control.
        /// <summary>
        /// This slide type text comes from the experiment protocol and is shown in the ImageWell
        /// control.
        /// </summary>
        internal const string MELLENIA_SLIDE_TYPE_EVE		= "Disposable";
        internal const string MELLENIA_SLIDE_TYPE_REUSABLE	= "Reusable";
    }
}
