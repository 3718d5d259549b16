using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Management;
using System.Xml;
using BitMiracle.LibTiff.Classic;
using Kitware.VTK;

namespace NS_3D_Projection
{
    /// <summary>
    /// This class fills in a data structure containing all information we need to create
    /// a new ViewerScene - images to use and system and graphics card info. It is utilized
    /// to deliver that data structure to the native side VTK classes.
    /// </summary>
    public class ViewerStartupInfo
    {
		private List<CPUInfo> cpuInfoList = new List<CPUInfo>();
		private List<GPUInfo> gpuInfoList = new List<GPUInfo>();
		private string errors;

		// Image storage arrays    
		private string[,] filesAllChannels;
		/// <summary>
		/// Filled once per ChannelImages element in file order, brightfield channels included.
		/// channelsAvailable skips brightfield channels, so the two lists can differ in length and
		/// index.
		/// </summary>
		private List<Gen5ChannelStatus> channelsGen5Status;
		/// <summary>
		/// One flag per metadata channel; it stays null until the first ChannelImages element
		/// allocates it in GetFiles.
		/// </summary>
		private bool[] gen5FilesAreTemps;
		private List<string> channelsAvailable;
		/// <summary>
		/// Parallel to channelsAvailable: entry i is the row in filesAllChannels for available
		/// channel i.
		/// </summary>
		private List<int> channelsAvailableIndices;
	    private List<Color> channelsAvailableColors;
		private List<string> channelsToLoad;

        /// <summary>
        /// Information on system RAM available - used in initial semiauto downsampling calc.
        /// </summary>
        public double AvailableGBSystemRAM {get; set;}

        /// <summary>
        /// OpenGL version information.
        /// </summary>
        public int OpenGLMajorVersion { get; set; }
        public int OpenGLMinorVersion { get; set; }

        /// <summary>
        /// Fatal error code collected after info gathering is complete. No error if zero.
        /// </summary>
        public ViewerConsts.SceneFatalError FatalErrorCode { get; set; }

		/// <summary>
		/// Data set info (experiment, plate, well, dimensions, pixel spacing, camera and refractive index settings).
		/// </summary>
		public string ExptName { get; set; }
        public string Well { get; set; }
        public int Vessel { get; set; }
        public long KineticTimeMS { get; set; }
        public string ObjectiveMag { get; set; }
        public string Plate { get; set; }
        public string PlateType { get; set; }
        public int[] FullImageDims { get; set; }
        public int CameraSaturationLevel { get; set; }
        public int CameraDynamicRange { get; set; }
        public int[] ImageDimsBegin { get; set; }
        public int[] ImageDimsEnd { get; set; }
        public double PixelWidth { get; set; }
        public double PixelHeight { get; set; }
        public double PixelZSpacing { get; set; }
        public double RefrIndexImmersion { get; set; }
        public double RefrIndexSample { get; set; }
        public double RefrIndexCustomImmersion { get; set; }
        public double RefrIndexCustomSample { get; set; }

        /// <summary>
        /// Load performance settings. Default is Auto with optimized downsampling.
        /// Downsampling on other presets is default to 25%.
        /// </summary>
        /// <see cref="LoadOption"/>
        public LoadOption PerformanceOptionSelected { get; set; }
		/// <summary>
		/// Set only when memory is too low for a full-size load; Auto is then forced.
		/// </summary>
		internal bool PerformanceOptionLocked;
        /// <summary>
        /// Set when the downsample factor reached its lower limit.
        /// </summary>
        internal bool PerformanceOptionWarn;
        public LoadOption RefractionCorrectionSelected { get; set; }

        /// <summary>
        /// Downsampling factor, when performance options generate need for a downsample.
        /// </summary>
        /// <see cref="LoadOption"/>
        public double DownsampleFactorAuto { get; set; }
        public double DownsampleFactorCustom { get; set; }

        /// <summary>
        /// Collapse 16 bit data to 8 bit.
        /// </summary>
        public bool DownscaleToOneBytePerPixel { get; set; }

        /// <summary>
        /// Constructor: Prepares data structs for filling in system and image information and sets default settings.
        /// </summary>
        public ViewerStartupInfo()
        {
            AvailableGBSystemRAM = 0;
            FatalErrorCode = ViewerConsts.SceneFatalError.NoError;

            channelsAvailable = new List<string>();
			channelsAvailableIndices = new List<int>();
			channelsAvailableColors = new List<Color>();
            channelsGen5Status = new List<Gen5ChannelStatus>();
            gen5FilesAreTemps = null;
            channelsToLoad = new List<string>();
			ExptName = "";
            errors = "";

			// Initialize a couple of default settings
            DownsampleFactorAuto = ViewerConsts.defaultDownsample;
            DownsampleFactorCustom = DownsampleFactorAuto;
            DownscaleToOneBytePerPixel = true;
            PerformanceOptionSelected = LoadOption.Auto;
			PerformanceOptionLocked = false; 
            PerformanceOptionWarn = false; 
            // Replaced by RefractiveCorrection values when the metadata has them.
            RefrIndexImmersion = 1.33;
            RefrIndexSample = 1.33;
            RefrIndexCustomImmersion = 1.33;
            RefrIndexCustomSample = 1.33;
        }

        /// <summary>
        /// How many channels available for this image set?
        /// </summary>
        /// <returns>Number of available channels in the image set.</returns>
        public int NumChannels()
        {
            return (channelsAvailable.Count);
        }

        /// <summary>
        /// Channel name accessor.
        /// </summary>
        /// <param name="index">Channel name index </param>
        /// <returns>Name of channel at the requested index.</returns>
        public String ChannelName(int index)
        {
            // An index past the end gives an empty name rather than throwing.
            if (index >= channelsAvailable.Count)
            {
                return "";
            }

            return (channelsAvailable[index]);
        }

        /// <summary>
        /// Channel original index accessor.
        /// </summary>
        /// <param name="index">Channel name index </param>
        /// <returns>Index of channel at the requested (sequential) index. Channel original index in file may not follow our sequence,
        /// so this is how we help native code find the file information.</returns>
        /// <see cref="GetImageFilename(int, int)"/>
		public int ChannelIndex(int index)
		{
			// Past the end this returns -1; GetImageFilename returns an empty string for that
			// index.
			if (index >= channelsAvailableIndices.Count)
			{
				return -1;
			}

			return (channelsAvailableIndices[index]);
		}

        /// <summary>
        /// Channel display color accessor;
        /// </summary>
        /// <param name="index">Channel color index</param>
        /// <returns>Solnefen color of channel at the requested index.</returns>
        public Color ChannelColor(int index)
        {
            // Indexed by ChannelImages order in the metadata, not by available-channel index;
            // after a skipped brightfield channel the two no longer line up.
            if (index >= channelsGen5Status.Count)
            {
                return (Color.Black);
            }

            return (channelsGen5Status[index].ColorStatus);
        }

        /// <summary>
        /// Checks Solnefen status of visibility of a given channel index.
        /// </summary>
        /// <param name="index">Channel index</param>
        /// <returns>Visible status of Solnefen channel at the requested index.</returns>
        public bool ChannelVisibleSolnefen(int index)
        {
            if (index >= channelsGen5Status.Count)
            {
                return (false);
            }

            return (channelsGen5Status[index].VisibleStatus);
        }

        /// <summary>
        /// Associates available channel names with their index in the image metadata.
        /// </summary>
        /// <param name="sChannelAvailable">Channel name (as described in the metadata)</param>
        /// <param name="channelIndex">Channel index (as described in the metadata)</param>
        public void AddAvailableChannel(String sChannelAvailable, int channelIndex)
        {
            // Make sure names are unique
            if (channelsAvailable.Contains(sChannelAvailable))
            {
                // Repeated names get a numeric suffix starting at 2: a second "DAPI" becomes "DAPI
                // (2)", a third "DAPI (3)". The index list still receives the original channel
                // index.
                int i = 2;
                string s = String.Format("{0} ({1})", sChannelAvailable, i);
                while (channelsAvailable.Contains(s))
                {
                    i++;
                    s = String.Format("{0} ({1})", sChannelAvailable, i);
                }

                sChannelAvailable = s;
            }

            channelsAvailable.Add(sChannelAvailable);
			channelsAvailableIndices.Add(channelIndex);
        }

        /// <summary>
        /// Associates a color with a newly added channel.
        /// </summary>
        /// <param name="red">Red component of this channel's image color.</param>
        /// <param name="green">Green component of this channel's image color.</param>
        /// <param name="blue">Blue component of this channel's image color.</param>
        public void AddAvailableChannelColor(double red, double green, double blue)
        {
            // Expects fractions from 0 to 1; truncation means 0.5 gives 127. Color.FromArgb throws
            // for components outside 0 to 255, so a fraction above 1 throws.
            Color color = Color.FromArgb((int)(red * 255), (int)(green * 255), (int)(blue * 255));
            channelsAvailableColors.Add(color);
        }

        /// <summary>
        /// Adds a channel to the list of channels to load - all channels from metadata are available, but user input (and maybe app needs)
        /// choose which subset to pass along to build the composite 4D volume.
        /// </summary>
        /// <param name="sChannelToLoad">Channel to load.</param>
        public void AddChannelToLoad(String sChannelToLoad)
        {
            channelsToLoad.Add(sChannelToLoad);
        }

        /// <summary>
        /// Number of channels to load.
        /// </summary>
        /// <see cref="ChannelToLoad(int)"/>
        /// <returns>How many channels to load.</returns>
        public int NumChannelsToLoad()
        {
            if (channelsToLoad != null)
            {
                return (channelsToLoad.Count);
            }
            return 0;
        }

        /// <summary>
        /// Channel to load by index.
        /// </summary>
        /// <see cref="NumChannelsToLoad()"/>
        /// <param name="index">Load channel index.</param>
        /// <returns>Load channel at requested (sequential) index.</returns>
        public String ChannelToLoad(int index)
        {
            if (index >= channelsToLoad.Count)
            {
                return "";
            }

            return (channelsToLoad[index]);
        }

        /// <summary>
        /// Channel to load by name.
        /// </summary>
        /// <param name="channel">Channel name.</param>
        /// <returns>Whether or not the passed in channel is one we are marked to load.</returns>
        public bool LoadChannelExists(String channel)
        {
            return (channelsToLoad.Contains(channel));
        }

        /// <summary>
        /// File access by channel and plane.
        /// </summary>
        /// <param name="availableChannelIndex">Available channel index.</param>
        /// <param name="planeIndex">Plane index (0 - 1 less than Z dimensions) in this channel image set.</param>
        /// <returns>Absolute filepath to requested image file.</returns>
		public String GetImageFilename(int availableChannelIndex, int planeIndex)
        {
            try
            {
                // Any out-of-range index, including -1 from ChannelIndex, or a call before
                // GetFiles allocated the array, yields an empty string instead of throwing.
                return (filesAllChannels[availableChannelIndex, planeIndex]);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Save system info on cpu discovered
        /// </summary>
        /// <param name="info">Populated CPUInfo object</param>
        public void AddCPU(CPUInfo info)
        {
            cpuInfoList.Add(info);
        }
        public int NumCPUs()
        {
            return cpuInfoList.Count;
        }
        public CPUInfo GetCPUInfo(int iIndex)
        {
            // Unlike the channel accessors, an invalid index throws here.
            return cpuInfoList[iIndex];
        }

        /// <summary>
        /// Save system info on gpu discovered
        /// </summary>
        /// <param name="info">Populated GPUInfo object</param>
        public void AddGPU(GPUInfo info)
        {
            gpuInfoList.Add(info);
        }
        public int NumGPUs()
        {
            return gpuInfoList.Count;
        }
        public GPUInfo GetGPUInfo(int iIndex)
        {
            // Unlike the channel accessors, an invalid index throws here.
            return gpuInfoList[iIndex];
        }

		/// <summary>
		/// Main focus of data filling in phase: builds an exhaustive list of image files,
		/// collects all image header and acquisition metadata (physical dimensions, pixel dimensions,
		/// kinetic timestamp), visible and system colors for each channel, camera settings,
		/// refractive index settings, stack step size, etc.
		/// </summary>
		/// <param name="gen5XMLPath">Path to the Solnefen xml metadata file.</param>
		/// <param name="logger">The vtk logger object.</param>
		/// <returns>Whether or not info gathering completed.</returns>
		public bool GatherStartupInfo(String gen5XMLPath, ref vtkFileOutputWindow logger)
		{
            // Relative paths are rejected with BadPathToMetadata; whether the file exists is left
            // to the read in GetFiles.
            if (Path.IsPathRooted(gen5XMLPath))
            {
				// Build a list of file paths to all Solnefen available images
                if (!GetFiles(gen5XMLPath))
                {
                    errors += "Error collecting image files.\n";
                    return false;
                }

				// Make sure image set is viable, collect all file paths for initial load,
				// prepare for instantiating Gen5Volume once min/max has been found in a channel
                String[] fileGen5Imgs = new String[filesAllChannels.GetLength(0)];
                // For each channel the first z-plane not marked missing is picked; that file later
                // supplies the channel's metadata. If every plane is marked missing, the slot ends
                // as imageMissing.
                for (int chIter = 0; chIter < filesAllChannels.GetLength(0); chIter++)
                {
					// Collect file paths for Gen5Volume
                    fileGen5Imgs[chIter] = ViewerConsts.imageMissing;
                    for (int zIter = 0; zIter < filesAllChannels.GetLength(1); zIter++)
                    {
                        fileGen5Imgs[chIter] = filesAllChannels[chIter, zIter];
                        if (fileGen5Imgs[chIter] != ViewerConsts.imageMissing)
                        {  // Image is good for loading this channel
                            break;
                        }
                    }

					// Make sure nothing precludes a user from loading what we've discovered;
					// if bad or missing data found in all z-planes of a channel, display error and cancel load
                    if (fileGen5Imgs[chIter] == ViewerConsts.imageMissing)
                    {
                        errors += String.Format("No valid image data encountered in (zero-based) channel index {0}. Canceling load...\n", chIter);
                        FatalErrorCode = ViewerConsts.SceneFatalError.MissingOrBadImageError;
                        return false;
                    }
                }

				// Now find the image meta data from one of the good filepaths
				GenericVolumeInfo firstInfo = new GenericVolumeInfo();
                // Only the first channel's metadata sets the dimensions and dataset fields for all
                // channels. Fewer than two z-planes means no depth to project, so the set is
                // rejected.
                if ((!GetVolumeInfo(fileGen5Imgs[0], ref firstInfo)) || firstInfo.ZStackTotal <= 1)
                {
                    // Volume scans with only a single image stack are 2D and therefore not viable for this app
                    errors += "Error reading image metadata\n";
                    return false;
                }

                // Collect meta data
                int width = firstInfo.PixelsWide;
                int height = firstInfo.PixelsHigh;
                int depthTotal = firstInfo.ZStackTotal;
				int availableChannels = fileGen5Imgs.Length;
                Well = firstInfo.Well;
                Vessel = firstInfo.Vessel;
                Plate = firstInfo.Plate;
                PlateType = firstInfo.PlateType;
                KineticTimeMS = firstInfo.KineticTimeMs;
                // Physical size over pixel count gives microns per pixel, e.g. 1600 microns over
                // 800 pixels is 2.
                PixelWidth = firstInfo.ImageWidthMicrons / firstInfo.PixelsWide;        // microns
                PixelHeight = firstInfo.ImageHeightMicrons / firstInfo.PixelsHigh;      // microns
                PixelZSpacing = firstInfo.ImageZStepMicrons;                            // microns
                CameraSaturationLevel = firstInfo.SaturationLevel;
                CameraDynamicRange = FigureDynamicRange(firstInfo.SaturationLevel, fileGen5Imgs[0]);     // 8, 10, 12 or 16 bit image data
                ObjectiveMag = firstInfo.DisplayedObjectiveSize;
                FullImageDims = new int[3]{ width, height, depthTotal };
                // One-based, so Begin {1,1,1} to End {width,height,depth} spans the full volume.
                ImageDimsBegin = new int[3]{ 1, 1, 1 };
                ImageDimsEnd = new int[3] { width, height, depthTotal };

				// Collect data for all channels
				GenericVolumeInfo[] volInfos = new GenericVolumeInfo[availableChannels];
				// A channel whose metadata can't be read aborts the gather, while a brightfield
				// channel is only noted and left out. iter is stored as the channel index, so
				// ChannelIndex maps back to the right row of filesAllChannels even when channels
				// are skipped.
				for (int iter = 0; iter < availableChannels; iter++)
				{
					// Find min/max data - and check other (stored) infos on 
					// channel to see if we should store info.
					String fileLoadStr = fileGen5Imgs[iter];
					volInfos[iter] = new GenericVolumeInfo();
					if (GetVolumeInfo(fileLoadStr, ref volInfos[iter]))
					{
						if (!volInfos[iter].Brightfield)
						{
							AddAvailableChannel(volInfos[iter].Color, iter);
							// Stain factors are percentages, so dividing by 100 gives the 0 to 1
							// fraction AddAvailableChannelColor expects.
							AddAvailableChannelColor(volInfos[iter].RedFactor / 100.0, volInfos[iter].GreenFactor / 100.0, volInfos[iter].BlueFactor / 100.0);
						}
						else
						{
							errors += String.Format("Brightfield image data encountered in (zero-based) channel index {0}. Skipping...\n", iter);
						}
					}
					else
					{
						errors += "Error reading image metadata\n";
						return false;
					}
				}

                // Make sure there are available CHANNELS with images
                if (channelsAvailable.Count == 0)
                {
                    errors += "No available image channels found (image data mising, bad or not fluorescence), no volume to build for viewer.\n";
                    FatalErrorCode = ViewerConsts.SceneFatalError.MissingOrBadImageError;
                    return false;
                }

                // DYNAMIC RANGE
                int bytesPerPixel = (CameraDynamicRange > 255) ? 2 : 1;

                // SIZES
                double imageBytes = (double)volInfos[0].PixelsWide * volInfos[0].PixelsHigh * volInfos[0].ZStackTotal * bytesPerPixel;
                double imageMB = imageBytes / ViewerConsts.megaFactor;
                // Scaled by the first channel's MeasurementTotal; other channels are assumed to
                // match.
                double numMBVolData = (imageMB * volInfos[0].MeasurementTotal);

                // System info is logged either way; a failure only adds the error text first. If
                // the OS query failed, AvailableGBSystemRAM stays 0, which forces the downsampled
                // path below.
                if(GetSystemInfo())
                {
					LogSystemInfo(ref logger);
                }
                else
                {
                    logger.DisplayErrorText("Errors collecting system information, information may be incomplete:");
                    logger.DisplayErrorText(errors);
					LogSystemInfo(ref logger);
				}

                // Available system RAM check - enough to load without clearing app's system reserved space?
                double availableGB, reservedGB, volCalc, extraMem;
                availableGB = AvailableGBSystemRAM;
                // MB to GB. The load needs 2.1 times the volume, with 1 GB held back. Example: 6
                // GB free and a 3 GB volume gives 5 < 6.3, so downsampling is forced.
                volCalc = numMBVolData / 1024;
                extraMem = 2.1;
                reservedGB = 1;
                // Only a shortage overrides the performance settings; otherwise the defaults and
                // user choices stand.
                if( (availableGB - reservedGB) < (volCalc * extraMem) )
                {
                    // Force lower resolution load if insufficient memory
                    PerformanceOptionSelected = LoadOption.Auto;
                    PerformanceOptionLocked = true;
					DownscaleToOneBytePerPixel = true;

                    if(bytesPerPixel == 2)
                    {
                        // The halving matches DownscaleToOneBytePerPixel being forced on just
                        // above.
                        volCalc /= 2; //16 bit truncation at loading until GPU volumes support 16bit
                    }

					// Halve the factor until the volume fits the available memory
                    double factor = ViewerConsts.defaultDownsample;
                    // Halves from defaultDownsample while the scaled volume still doesn't fit. The
                    // test allows one more halving when factor equals minDownsample, so factor can
                    // end below the limit; Math.Max below clamps it back.
                    while ((availableGB - reservedGB) < (factor * volCalc * extraMem) && factor >= ViewerConsts.minDownsample)
                    {
                        factor /= 2.0;
                    }

                    // Also true on exact equality; at the clamped factor the volume may still not
                    // fit, hence the warning.
                    if (factor <= ViewerConsts.minDownsample)
                    {
                        // Limit met, warn user
                        PerformanceOptionWarn = true;
                    }

                    DownsampleFactorAuto = Math.Max(factor, ViewerConsts.minDownsample);
                }
            }
            else
            {
                errors = errors + "Bad path to Solnefen metadata: " + gen5XMLPath + "\n";
                FatalErrorCode = ViewerConsts.SceneFatalError.BadPathToMetadata;
                return false;
            }

            return (true);
		}

        /// <summary>
        /// Accessor method for cached errors.
        /// </summary>
        /// <returns>An exhaustive list of errors accumulated from all gathering and processing methods.</returns>
        public String GetErrors()
        {
            return (errors);
        }

        /// <summary>
        /// Fill out as well as possible the filenames for the tiff mosaic tiles representing each plane from our Solnefen image data.
        /// Errors may occur in reading tags or files won't be viable to open - check out the errors to see why things are off and revise as needed.
        /// </summary>
        /// <param name="gen5XMLPath">Path to the Solnefen xml metadata file.</param>
        private bool GetFiles(String gen5XMLPath)
        {
            String strXML = "";
            try
            {
                // The true argument lets a byte order mark decide the encoding.
                using (StreamReader streamReader = new StreamReader(gen5XMLPath, true))
                {
                    strXML = streamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                errors += "Exception caught attempting to retrieve metadata from " + gen5XMLPath + ":\n";
                errors += ex.Message + "\n";
                FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                return false;
            }

            // An empty file reads without exception but has nothing to parse, so it is a
            // MetadataReadError.
            if (strXML == "")
            {
                errors += "Enountered empty metadata retrieving files.\n";
                FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                return false;
            }

			// Set up XML for parsing
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;         // We don't need any branching, as we're just reading images;
			settings.IgnoreWhitespace = true;       // but leaving them here to leave and easily follow

			StringReader reader = new StringReader(strXML);
            GenericVolumeInfo info = new GenericVolumeInfo();
            int channels = 0;
            int slices = 0;
            String folder = "";

            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                try
                {
                    xmlReader.MoveToContent(); // Skip over initial metadata

                    // XML file root
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "ProjectionData"))
                    {
                        xmlReader.Read();

                        // Inner loop for ProjectionData node
                        bool hasMoreProjectionData = true;
                        while (hasMoreProjectionData)
                        {
                            // Move to the first node that's an Element type
                            if (!xmlReader.IsStartElement())
                            {
                                // Not all node types are of interest to us - this terminates at last node where
                                // further use is precluded, and attempted advancements fail
                                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "ProjectionData")
                                {
                                    // End of metadata xml processed - exit inner loop
                                    hasMoreProjectionData = false;
                                }
                                else
                                {
                                    // Move on, xml files contain comments and whitespaces
                                    xmlReader.Read();
                                }
                            }
                            else
                            {
                                switch (xmlReader.Name)
                                {
                                    case "Experiment":
                                        xmlReader.Read();
                                        // Skips to the first child element of Experiment; only a
                                        // PathName there is read, then the reader runs on to the
                                        // Experiment end tag.
                                        while (!xmlReader.IsStartElement())
                                        {
                                            xmlReader.Read();
                                        }

                                        if (xmlReader.Name == "PathName")
                                        {
                                            // Proper formatting
                                            String path = xmlReader.ReadElementContentAsString();
                                            try
                                            {
                                                // Keeps the last path segment as the name, e.g.
                                                // "C:\Data\Run1" gives "Run1". If parsing throws,
                                                // the full text is used.
                                                ExptName = Path.GetFileName(path);
                                            }
                                            catch (ArgumentException)
                                            {
                                                // Path could not be parsed, use the full path in its place
                                                ExptName = path;
                                            }
                                        }

                                        while (xmlReader.Name != "Experiment" || xmlReader.NodeType != XmlNodeType.EndElement)
                                        {
                                            xmlReader.Read();
                                        }
                                        break;
                                    case "Well":
                                        Well = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Channels":
                                        // Channels and Slices must appear before the first
                                        // ChannelImages element, because the file array is sized
                                        // from them when that element is met.
                                        channels = xmlReader.ReadElementContentAsInt();
                                        break;
                                    case "Slices":
                                        slices = xmlReader.ReadElementContentAsInt();
                                        break;
                                    case "RefractiveCorrection":
                                        xmlReader.Read();
                                        // Runs until the RefractiveCorrection end tag. Each read
                                        // value is also copied to its custom counterpart, so
                                        // custom settings start from the file's values.
                                        do
                                        {
                                            switch (xmlReader.Name)
                                            {
                                                case "ImmersionIndex":
                                                    RefrIndexImmersion = xmlReader.ReadElementContentAsDouble();
                                                    RefrIndexCustomImmersion = RefrIndexImmersion;
                                                    break;
                                                case "SampleIndex":
                                                    RefrIndexSample = xmlReader.ReadElementContentAsDouble();
                                                    RefrIndexCustomSample = RefrIndexSample;
                                                    break;
                                                default:
                                                    xmlReader.Read();
                                                    break;
                                            }
                                        }
                                        while ((xmlReader.NodeType != XmlNodeType.EndElement) || (xmlReader.Name != "RefractiveCorrection"));
                                        break;
                                    case "ChannelImages":
                                        {
                                            // Get selection status (saved by user), color and name information for our channel
                                            int blue = 0, green = 0, red = 0, channelSelectionStatus = -1, channelIndex = -1;
                                            if (xmlReader.HasAttributes)
                                            {
                                                // ChannelIndex in the file is one-based and is
                                                // decremented just below.
                                                xmlReader.MoveToAttribute("Blue");
                                                blue = xmlReader.ReadContentAsInt();
                                                xmlReader.MoveToAttribute("Green");
                                                green = xmlReader.ReadContentAsInt();
                                                xmlReader.MoveToAttribute("Red");
                                                red = xmlReader.ReadContentAsInt();
                                                xmlReader.MoveToAttribute("Selected");
                                                channelSelectionStatus = xmlReader.ReadContentAsBoolean() ? 1 : 0;
                                                xmlReader.MoveToAttribute("ChannelIndex");
                                                channelIndex = xmlReader.ReadContentAsInt();
                                                channelIndex--; // Zero-based

                                                // Get folder path to all files from channel info
                                                xmlReader.Read();
                                                // A channel without its own image folder reuses the last folder read
                                                if (xmlReader.Name == "ImageFolder")
                                                {
                                                    folder = xmlReader.ReadElementContentAsString();
                                                    // Guarantees the trailing separator so folder +
                                                    // FileName forms a path, e.g. "D:\imgs" plus "a.tif"
                                                    // gives "D:\imgs\a.tif".
                                                    if (!folder.EndsWith("\\"))
                                                    {
                                                        folder = folder + "\\";
                                                    }
                                                }

                                                // Allocate file array for channel info
                                                if (filesAllChannels == null)
                                                {
                                                    filesAllChannels = new string[channels, slices];
                                                    gen5FilesAreTemps = new bool[channels];
                                                }

                                                // Get tmp file status
                                                if (xmlReader.Name == "TemporaryFiles")
                                                {
                                                    // Indexed by the file's ChannelIndex, not by element
                                                    // order; an index at or above Channels throws and is
                                                    // reported as a metadata read error.
                                                    gen5FilesAreTemps[channelIndex] = xmlReader.ReadElementContentAsBoolean();
                                                }

                                                // Fill in file paths for this channel's images
                                                for (int zIter = 0; zIter < slices; zIter++)
                                                {
                                                    if (xmlReader.NodeType == XmlNodeType.EndElement)
                                                    {
                                                        xmlReader.Read();
                                                    }

                                                    if ((xmlReader.Name == "Image") && (xmlReader.IsStartElement()))
                                                    {
                                                        xmlReader.MoveToAttribute("Slice");
                                                        if ((xmlReader.ReadContentAsInt() - 1) != zIter)
                                                        {
                                                            errors += "Image slice indices are not matching expectations in Solnefen xml. Aborting read.\n";
                                                            FatalErrorCode = ViewerConsts.SceneFatalError.MissingOrBadImageError;
                                                            return (false);
                                                        }
                                                        xmlReader.Read();

                                                        bool isMissingZplane = false;
                                                        // Children are read until the reader is back on an
                                                        // element named Image (the closing tag). Status must
                                                        // come before FileName, since isMissingZplane is
                                                        // only known once Status has been read.
                                                        while (xmlReader.Name != "Image")
                                                        {
                                                            switch (xmlReader.Name)
                                                            {
                                                                case "Status":
                                                                    if (xmlReader.ReadElementContentAsString() != "ImageOK")
                                                                    {
                                                                        // Mark missing images to ease program complexity
                                                                        isMissingZplane = true;
                                                                    }
                                                                    break;
                                                                case "Masked":
                                                                    bool masked = xmlReader.ReadElementContentAsBoolean();
                                                                    break;
                                                                case "FileName":
                                                                    String file = xmlReader.ReadElementContentAsString();
                                                                    // Missing planes hold the imageMissing marker
                                                                    // instead of a path; GatherStartupInfo tests for
                                                                    // that marker. A plane with no Image element is left
                                                                    // null.
                                                                    filesAllChannels[channelIndex, zIter] = (isMissingZplane) ? ViewerConsts.imageMissing : folder + file;
                                                                    break;
                                                                default:
                                                                    xmlReader.Read();
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Color and visibility replicated to avoid any future mess with translation of imaging system channel
                                                // to viewer scene channel....reduces code complexity from running tests on some imaging channel designation that has
                                                // to be translated to the scene channel designation
                                                Color colorSolnefen = Color.FromArgb((int)Math.Round(2.55 * red), (int)Math.Round(2.55 * green), (int)Math.Round(2.55 * blue));
                                                Gen5ChannelStatus gen5ChannelStatus = new Gen5ChannelStatus(colorSolnefen, channelSelectionStatus == 1);
                                                // Added in element order, one entry per
                                                // ChannelImages element.
                                                channelsGen5Status.Add(gen5ChannelStatus);

                                                // Skips whatever remains of this channel so the
                                                // outer loop resumes after its end tag.
                                                while ((xmlReader.Name != "ChannelImages") || (xmlReader.NodeType != XmlNodeType.EndElement))
                                                {
                                                    xmlReader.Read();
                                                }
                                            }
                                        }
                                        break;
                                    default:
                                        xmlReader.Read(); // Skip this node
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        errors += "ProjectionData section not found in Solnefen xml file\n";
                        FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    errors += "Error reading Solnefen xml for volume information:\n" + ex.Message + "\n";
                    FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses file path for channel and plane index information.
        /// </summary>
        /// <param name="channelIndex">Channel index.</param>
        /// <param name="planeIndex">Z plane index.</param>
        /// <param name="filePath">The path to the image file.</param>
        private void GetChannelPlaneIndices(String filePath, ref int channelIndex, ref int planeIndex)
        {
            String fileName = Path.GetFileName(filePath);

            // Assumes underscore separated file names: channel number in the third field, plane number after 'Z' in the fourth
            int idx1 = fileName.IndexOf('_');
            // Needs at least four underscores. For example, "A_B_3_Z007_x.tif" gives channel 2
            // (one-based in the name) and plane 7 (taken as is).
            int idx2 = fileName.IndexOf('_', idx1 + 1);
            int idx3 = fileName.IndexOf('_', idx2 + 1);
            int idx4 = fileName.IndexOf('_', idx3 + 1);

            String sch = fileName.Substring(idx2 + 1, idx3 - idx2 - 1);
            String spl = fileName.Substring(idx3 + 1, idx4 - idx3 - 1);
            spl = spl.Substring(spl.IndexOf('Z') + 1);

            channelIndex = Int32.Parse(sch) - 1;
            planeIndex = int.Parse(spl);
        }

		/// <summary>
		/// Log system info after gathering complete.
		/// </summary>
		/// <param name="logger">The vtk logger object.</param>
		private void LogSystemInfo(ref vtkFileOutputWindow logger)
		{
			// Report worrisome details
			String info = "System: ";
			foreach (CPUInfo cpu in cpuInfoList)
			{
				info += cpu.SystemName + "\n";
				info += "\nCPU Info:\n===================\n";
				info += "DeviceID: " + cpu.DeviceID + "\n";
				info += "Name: " + cpu.Name + "\n";
				info += String.Format("Description: {0}\nCores: {1}\n", cpu.Description, cpu.Cores);
				info += String.Format("Logical Cores: {0}\nCurrentClockSpeed: {1}\nMaxClockSpeed: {2}\n\n",
					cpu.LogicalProcessors, cpu.CurClockSpeed, cpu.MaxClockSpeed);
			}

			foreach (GPUInfo gpu in gpuInfoList)
			{
				// AdapterRAM is in bytes; dividing by megaFactor gives the MB shown in the log.
				double VRAMMB = gpu.AdapterRAM / ViewerConsts.megaFactor;
				// Only Availability code 3 is logged as available.
				String isAvailable = (gpu.Availability == 3) ? "Yes" : "No";
				info += "GPU Info:\n===================\n";
				info += "Caption: " + gpu.Caption + "\n";
				info += "DeviceID: " + gpu.DeviceID + "\n";
				info += String.Format("DriverVersion: {0}\nAvailable: {1}\nCurrentBPP: {2}\nAdapterRAM: {3}\n\n",
					gpu.DriverVersion, isAvailable, gpu.CurrentBitsPerPixel, VRAMMB);
			}

			info += "System RAM available: " + AvailableGBSystemRAM.ToString("F1") + " GB\n";
			logger.DisplayText(info);
		}

		/// <summary>
		/// Collect system and gpu information from wmi, return success (bool) so we
		/// can decide when fatal system resource errors arise.
		/// </summary>
		/// <returns>Whether or not critical system + gpu info was found.</returns>
		private bool GetSystemInfo()
        {
            // Each query has its own try, so one failing doesn't stop the others; it only makes
            // the result false and adds to errors.
            bool retCode = true;

            // CPU INFO
            try
            {
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_Processor");
                using ManagementObjectCollection results = searcher.Get();
                using (ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnum = results.GetEnumerator())
                {
                    while (managementObjectEnum.MoveNext())
                    {
                        using ManagementObject managementObject = (ManagementObject)managementObjectEnum.Current;
                        uint descCores = 0, enabledCores = 0, curClockSpeed = 0, maxClockSpeed = 0, logProc = 0;
                        String descDeviceID = "", descDescription = "", descName = "", systemName = "";

                        foreach (PropertyData prop in managementObject.Properties)
                        {
                            if (prop == null) continue;
                            switch (prop.Name)
                            {
                                case "MaxClockSpeed":
                                    // The cast unboxes, so the value must be a boxed uint;
                                    // anything else throws and is reported by the catch.
                                    maxClockSpeed = (uint)prop.Value;
                                    break;
                                case "CurrentClockSpeed":
                                    curClockSpeed = (uint)prop.Value;
                                    break;
                                case "DeviceID":
                                    descDeviceID = (String)prop.Value;
                                    break;
                                case "Description":
                                    descDescription = (String)prop.Value;
                                    break;
                                case "Name":
                                    descName = (String)prop.Value;
                                    break;
                                case "NumberOfCores":
                                    descCores = (uint)prop.Value;
                                    break;
                                case "NumberOfEnabledCore":
                                    enabledCores = (uint)prop.Value;
                                    break;
                                case "NumberOfLogicalProcessors":
                                    logProc = (uint)prop.Value;
                                    break;
                                case "SystemName":
                                    systemName = (String)prop.Value;
                                    break;
                            }
                        }

                        CPUInfo cpu = new CPUInfo(descCores, enabledCores, curClockSpeed, maxClockSpeed, descDeviceID, descDescription, descName, systemName, logProc);
                        AddCPU(cpu);
                    }
                }
            }
            catch(Exception ex)
            {
                errors += "Problem discovering cpu info: " + ex.Message + "\n";
                retCode = false;
            }

            // GPU INFO
            try
            {
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
                using ManagementObjectCollection results = searcher.Get();
                using (ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnum = results.GetEnumerator())
                {
                    while (managementObjectEnum.MoveNext())
                    {
                        using ManagementObject managementObject = (ManagementObject)managementObjectEnum.Current;
                        uint availVRAM = 0, bpp = 0;
                        ushort availability = 0;
                        String caption = "", deviceID = "", driverVersion = "", systemName = "";
                        foreach (var prop in managementObject.Properties)
                        {
                            // Null values are skipped here, so the ?? fallbacks below never apply.
                            if ((prop == null) || (prop.Name == null) || (prop.Value == null))
                            {
                                continue;
                            }

                            switch (prop.Name)
                            {
                                case "AdapterRAM":
                                    availVRAM = (uint)(prop.Value ?? 0);
                                    break;
                                case "Availability":
                                    availability = (ushort)(prop.Value ?? 0);
                                    break;
                                case "Caption":
                                    caption = (string)(prop.Value ?? "");
                                    break;
                                case "CurrentBitsPerPixel":
                                    bpp = (uint)(prop.Value ?? 0);
                                    break;
                                case "DeviceID":
                                    deviceID = (string)(prop.Value ?? "");
                                    break;
                                case "DriverVersion":
                                    driverVersion = (string)(prop.Value ?? "");
                                    break;
                                case "SystemName":
                                    systemName = (string)(prop.Value ?? "");
                                    break;
                            }
                        }

                        GPUInfo gpu = new GPUInfo(availVRAM, availability, bpp, caption, deviceID, driverVersion, systemName);
                        AddGPU(gpu);
                    }
                }
            }
            catch (Exception ex)
            {
                errors += "Problem discovering gpu info: " + ex.Message + "\n";
                retCode = false;
            }

            // OS INFO
            try
            {
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                using ManagementObjectCollection results = searcher.Get();
                using (ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnum = results.GetEnumerator())
                {
                    while (managementObjectEnum.MoveNext())
                    {
                        using ManagementObject managementObject = (ManagementObject)managementObjectEnum.Current;
                        UInt64 freeRamInKB = 0;
                        foreach (var prop in managementObject.Properties)
                        {
                            if (prop != null && prop.Name == "FreePhysicalMemory")
                            {
                                // Unboxing requires a UInt64 value.
                                freeRamInKB = (UInt64)prop.Value;
                            }
                        }

                        // KB to GB: 8,388,608 KB gives 8.0 GB. If several instances are returned,
                        // the last one wins.
                        AvailableGBSystemRAM = freeRamInKB / (1024.0 * 1024.0);
                    }
                }
            }
            catch (Exception ex)
            {
                errors += "Problem discovering os info: " + ex.Message + "\n";
                retCode = false;
            }

            return (retCode);
        }

        /// <summary>
        /// Some bit-depths are simulated on our camera, and we have to know them to prevent clipping
        /// </summary>
        /// <param name="cameraSaturationLevel">From image metadata</param>
        /// <param name="firstImageFile">The first good image of the first channel</param>
        /// <returns>Corrected saturation level</returns>
        private int FigureDynamicRange(int cameraSaturationLevel, String firstImageFile)
        {
            int dynamicRange;
            // Zero means the image's System section gave no level. The Camera section is tried
            // next; if that fails, a 16-bit range is assumed.
            if (cameraSaturationLevel == 0)
            {
                // See if another source in the image metadata has the camera saturation level set to a valid value instead
                GenericVolumeInfo gvi = new GenericVolumeInfo();
                if (FindAlternateCameraInfo(firstImageFile, ref gvi))
                {
                    cameraSaturationLevel = gvi.SaturationLevel;
                }
                else
                {
                    // Default to 16 bit
                    return (65535);
                }
            }

            dynamicRange = 255;
            // Rounds up to the next 8, 10, 12 or 14/16-bit range: 1000 gives 1023, 4095 gives
            // 4095, 4096 gives 16383.
            if (cameraSaturationLevel < 256)
            {
                dynamicRange = 255;
            }
            else if (cameraSaturationLevel < 1024)
            {
                dynamicRange = 1023;
            }
            else if (cameraSaturationLevel < 4096)
            {
                dynamicRange = 4095;
            }
            else if (cameraSaturationLevel < 16384)
            {
                dynamicRange = 16383;
            }
            else
            {
                dynamicRange = 65535;
            }

            return (dynamicRange);
        }

		/// <summary>
		/// This method finds metadata for the initial load check. This serves 2 purposes: by validating we can use the given timeslice image set,
        /// we have the metadata to use throughout this scene's volume - but if the first file will not provide that information, search can continue
        /// to find valid metadata.
		/// </summary>
        /// <param name="targetFile">File that is a mosaic tiff - it contains each tile as a multiframe tiff, with metadata as a string tag.</param>
        /// <param name="info">Struct that will hold the metadata we need.</param>
		/// <returns>Whether volume info was retrieved or not - based on viability of the tiff file</returns>
		private bool GetVolumeInfo(String targetFile, ref GenericVolumeInfo info)
        {
			String metaString;
			// A file that can't be opened is reported as a TiffError.
			using (Tiff image = Tiff.Open(targetFile, "r"))
			{
				if (image == null)
				{
					errors += "Error creating tiff reader on " + targetFile + " for metadata extraction.\n";
					FatalErrorCode = ViewerConsts.SceneFatalError.TiffError;
					return (false);
				}

				try
				{
                    // Metadata (xml in tiff tag 270)
                    metaString = image.GetField(TiffTag.IMAGEDESCRIPTION)[0].ToString();
                    // A present but empty description has no XML to parse.
                    if (metaString == "")
                    {
                        errors += "Error extracting metadata information from " + targetFile + ".\n";
                        FatalErrorCode = ViewerConsts.SceneFatalError.TiffError;
                        return (false);
                    }
                }
				catch (Exception ex)
				{
					errors += "Error reading tiff info from " + targetFile + ":\n" + ex.Message + "\n";
					FatalErrorCode = ViewerConsts.SceneFatalError.TiffError;
					return (false);
				}
            }

			// Set up XML for parsing
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;         // We don't need any branching, as we're just reading images;
			settings.IgnoreWhitespace = true;       // but leaving them here to leave and easily follow

			StringReader reader = new StringReader(metaString);

			using (XmlReader xmlReader = XmlReader.Create(reader, settings))
			{
				try
				{
					xmlReader.MoveToContent(); // Skip over initial metadata

					// XML file root
					while (xmlReader.Name != "MELLENIAImageMetaData")
					{
						xmlReader.Read();
					}

					if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "MELLENIAImageMetaData"))
					{
						if ((xmlReader.Name == "MELLENIAImageMetaData") && xmlReader.HasAttributes)
						{
							xmlReader.MoveToAttribute("Version");
							double version = double.Parse(xmlReader.ReadContentAsString());
						}
					}
					else
					{
                        errors += "Unexpected values in metadata. Aborting read.\n";
                        FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                        return (false);
					}

					// Three inner loops, one for system, one for image and one for acquisition data, enforce order with two separate reads in between....
					bool doRead = true, isDone = true;
					while (xmlReader.Read())
					{
						// Move to the first node that's an Element type
						if (xmlReader.IsStartElement())
						{
							if (xmlReader.Name == "System")
							{
                                while(isDone)
								{
									if (doRead) isDone = xmlReader.Read();
									if ((xmlReader.IsStartElement()) || (xmlReader.Name == "System"))
                                    {
                                        switch (xmlReader.Name)
                                        {
                                            case "SaturationLevel":
                                                info.SaturationLevel = xmlReader.ReadElementContentAsInt();
                                                doRead = true;
                                                break;
                                            default:
                                                doRead = true;
                                                break;
                                        }
                                    }

                                    // Done with this node
                                    if ((xmlReader.Name == "System") && (xmlReader.NodeType == XmlNodeType.EndElement))
                                    {
                                        isDone = false;
                                    }
                                }
							}

							if (xmlReader.Name == "ImageReference")
							{
								doRead = true;
								isDone = true;
                                while (isDone)
								{
									if (doRead) isDone = xmlReader.Read();
									if ((xmlReader.IsStartElement()) || (xmlReader.Name == "ImageReference"))
                                    {
                                        switch (xmlReader.Name)
                                        {
                                            case "Experiment":
                                                info.ExptName = xmlReader.ReadElementContentAsString();
                                                doRead = false;
                                                break;
                                            case "Plate":
                                                info.Plate = xmlReader.ReadElementContentAsString();
                                                doRead = false;
                                                break;
                                            case "PlateType":
                                                info.PlateType = xmlReader.ReadElementContentAsString();
                                                doRead = false;
                                                break;
                                            case "ImageStatus":
                                                info.ImageStatus = xmlReader.ReadElementContentAsString();
                                                doRead = false;
                                                break;
                                            case "Vessel":
                                                info.Vessel = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "Well":
                                                info.Well = xmlReader.ReadElementContentAsString();
                                                doRead = false;
                                                break;
                                            case "MeasurementIndex":
                                                info.MeasurementIndex = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "MeasurementTotal":
                                                info.MeasurementTotal = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "HorizontalIndex":
                                                info.HorizontalIndex = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "HorizontalTotal":
                                                info.HorizontalTotal = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "VerticalIndex":
                                                info.VerticalIndex = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "VerticalTotal":
                                                info.VerticalTotal = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "ZStackPosition":
                                                info.ZStackPos = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "ZStackTotal":
                                                info.ZStackTotal = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "ZStackStepSizeMicrons":
                                                // Step size is fractional, so it is read as a float.
                                                info.ImageZStepMicrons = xmlReader.ReadElementContentAsFloat();
                                                doRead = false;
                                                break;
                                            case "KineticTimeMs":
                                                info.KineticTimeMs = xmlReader.ReadElementContentAsLong();
                                                doRead = false;
                                                break;
                                            default:
                                                doRead = true;
                                                break;
                                        }
                                    }

                                    // Done with this node
                                    if ((xmlReader.Name == "ImageReference") && (xmlReader.NodeType == XmlNodeType.EndElement))
                                    {
                                        isDone = false;
                                    }
                                }
							}
							else if (xmlReader.Name == "ImageAcquisition")
							{
								doRead = true;
								isDone = true;
                                while (isDone)
								{
									if (doRead) isDone = xmlReader.Read();
									if ((xmlReader.IsStartElement()) || (xmlReader.Name == "ImageAcquisition"))
                                    {
                                        switch (xmlReader.Name)
                                        {
                                            case "PixelWidth":
                                                info.PixelsWide = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "PixelHeight":
                                                info.PixelsHigh = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "ImageWidthMicrons":
                                                // Read as whole microns.
                                                info.ImageWidthMicrons = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "ImageHeightMicrons":
                                                info.ImageHeightMicrons = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "DisplayedObjectiveSize":
                                                info.DisplayedObjectiveSize = xmlReader.ReadElementContentAsString();
                                                doRead = false;
                                                break;
											case "Channel":
												if (xmlReader.HasAttributes)
												{
													xmlReader.MoveToAttribute("Color");
													info.Color = xmlReader.ReadContentAsString();
												}

                                                // BrightField, colors
												while (isDone)
												{
													if (doRead) isDone = xmlReader.Read();
													if ((xmlReader.IsStartElement()) || (xmlReader.Name == "Channel"))
													{
														switch (xmlReader.Name)
														{
															case "BrightField":
                                                                // Only the exact text "FALSE" marks a fluorescence
                                                                // channel; any other value, including "false" or an
                                                                // empty element, counts as brightfield and the
                                                                // channel is dropped later.
                                                                if (xmlReader.ReadElementContentAsString() == "FALSE")
                                                                {
                                                                    info.Brightfield = false;
                                                                }
                                                                else
                                                                {
                                                                    info.Brightfield = true;
                                                                }
                                                                doRead = false;
																break;
															case "RedStainFactor":
                                                                info.RedFactor = xmlReader.ReadElementContentAsInt();
																doRead = false;
																break;
															case "GreenStainFactor":
                                                                info.GreenFactor = xmlReader.ReadElementContentAsInt();
																doRead = false;
																break;
															case "BlueStainFactor":
                                                                info.BlueFactor = xmlReader.ReadElementContentAsInt();
																doRead = false;
																break;
															default:
																doRead = true;
																break;
                                                        }
													}

													// Done with this node
													if ((xmlReader.Name == "Channel") && (xmlReader.NodeType == XmlNodeType.EndElement))
													{
														isDone = false;
													}
												}

                                                // Channel node finished, continue with the acquisition node
                                                doRead = true;
                                                isDone = true;
                                                break;
                                            case "BrightnessLevel":
                                                info.Brightness = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            case "ContrastLevel":
                                                info.Contrast = xmlReader.ReadElementContentAsInt();
                                                doRead = false;
                                                break;
                                            default:
                                                doRead = true;
                                                break;
                                        }
                                    }

                                    // Done with this node
                                    if ((xmlReader.Name == "ImageAcquisition") && (xmlReader.NodeType == XmlNodeType.EndElement))
                                    {
                                        isDone = false;
                                    }
                                }
							}
						}
					}
				}
				catch (Exception ex)
				{
                    errors += "Error reading tiff metadata:\n" + ex.Message + "\n";
                    FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                    return (false);
				}
			}

			return (true);
        }

        /// <summary>
        /// Get another source for camera info
        /// </summary>
        /// <param name="targetFile">File that is a mosaic tiff - it contains each tile as a multiframe tiff, with metadata as a string tag.</param>
        /// <param name="info">Struct that will hold the metadata we need.</param>
        /// <returns>Whether the filepath given still contains volume info or not - based on viability of the tiff file</returns>
        private bool FindAlternateCameraInfo(String targetFile, ref GenericVolumeInfo info)
        {
            String metaString;
            using (Tiff image = Tiff.Open(targetFile, "r"))
            {
                if (image == null)
                {
                    errors += "Error creating tiff reader on " + targetFile + " for metadata extraction.\n";
                    FatalErrorCode = ViewerConsts.SceneFatalError.TiffError;
                    return (false);
                }

                try
                {
                    // Metadata (xml in tiff tag 270)
                    metaString = image.GetField(TiffTag.IMAGEDESCRIPTION)[0].ToString();
                    if (metaString == "")
                    {
                        errors += "Error extracting metadata information from " + targetFile + ".\n";
                        FatalErrorCode = ViewerConsts.SceneFatalError.TiffError;
                        return (false);
                    }
                }
                catch (Exception ex)
                {
                    errors += "Error reading tiff info from " + targetFile + ".\n" + ex.Message + "\n";
                    FatalErrorCode = ViewerConsts.SceneFatalError.TiffError;
                    return (false);
                }
            }

            // Set up XML for parsing
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;         // We don't need any branching, as we're just reading images;
            settings.IgnoreWhitespace = true;       // but leaving them here to leave and easily follow

            StringReader reader = new StringReader(metaString);

            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                try
                {
                    xmlReader.MoveToContent(); // Skip over initial metadata

                    // XML file root
                    while (xmlReader.Name != "MELLENIAImageMetaData")
                    {
                        xmlReader.Read();
                    }

                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "MELLENIAImageMetaData"))
                    {
                        if ((xmlReader.Name == "MELLENIAImageMetaData") && xmlReader.HasAttributes)
                        {
                            xmlReader.MoveToAttribute("Version");
                            double version = double.Parse(xmlReader.ReadContentAsString());
                        }
                    }
                    else
                    {
                        errors += "Unexpected values in metadata. Aborting read.\n";
                        FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                        return (false);
                    }

                    bool doRead = true, isDone = true;
                    while (xmlReader.Read())
                    {
                        // Move to the first node that's an Element type
                        if (xmlReader.IsStartElement() && (xmlReader.Name == "Camera"))
                        {
                            while (isDone)
                            {
                                if (doRead) isDone = xmlReader.Read();
                                if ((xmlReader.IsStartElement()))
                                {
                                    switch (xmlReader.Name)
                                    {
                                        case "SaturationLevel":
                                            info.SaturationLevel = xmlReader.ReadElementContentAsInt();
                                            doRead = true;
                                            break;
                                        default:
                                            doRead = true;
                                            break;
                                    }
                                }

                                // Done with this node
                                if ((xmlReader.Name == "Camera") && (xmlReader.NodeType == XmlNodeType.EndElement))
                                {
                                    isDone = false;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    errors += "Error reading tiff metadata from " + targetFile + ":\n" + ex.Message + "\n";
                    FatalErrorCode = ViewerConsts.SceneFatalError.MetadataReadError;
                    return (false);
                }
            }

            // Also true when no Camera element was found; info.SaturationLevel then keeps whatever
            // it held.
            return (true);
        }

		/// <summary>
		/// Only the load selection is cleared; available channels and file paths remain.
		/// </summary>
		public void ClearChannelsToLoad()
		{
			channelsToLoad.Clear();
		}

		public void Cleanup(ref vtkFileOutputWindow logger)
		{
			// Deletes every plane file of channels flagged TemporaryFiles. A failure ends deletion
			// for that channel only; later channels are still processed.
			for (int chIt = 0; chIt < filesAllChannels.GetLength(0); chIt++)
			{
				if (gen5FilesAreTemps[chIt])
				{
					logger.DisplayText(String.Format("Deleting temporary files created for viewer channel {0}...\n", chIt));
					try
					{
						for (int zIt = 0; zIt < filesAllChannels.GetLength(1); zIt++)
						{
							File.Delete(filesAllChannels[chIt, zIt]);
						}
					}
					catch (Exception ex)
					{
						logger.DisplayErrorText("An error occurred trying to remove temp files:\n" + ex.Message);
					}
				}
			}
		}
    }
}
