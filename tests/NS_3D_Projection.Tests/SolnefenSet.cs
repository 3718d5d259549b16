using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BitMiracle.LibTiff.Classic;
using Kitware.VTK;

namespace NS_3D_Projection.Tests
{
    /// <summary>
    /// Writes a small Solnefen image set in a temporary folder: the set's XML file and one 16-bit
    /// TIFF per channel and slice, each carrying the image metadata XML in its ImageDescription.
    /// </summary>
    internal sealed class SolnefenSet : IDisposable
    {
        internal sealed class Channel
        {
            public string Name;
            public int Red, Green, Blue;
            public bool Selected = true;
            public bool Brightfield;
            public bool Temporary;
            /// <summary>Status of each slice's image; null writes ImageOK for all.</summary>
            public string[] Status;
        }

        public readonly string Folder = Directory.CreateTempSubdirectory("solnefen").FullName;
        public readonly List<Channel> Channels = new List<Channel>
        {
            new Channel { Name = "DAPI", Blue = 100 },
            new Channel { Name = "GFP", Green = 100, Selected = false },
        };
        public int Slices = 3;
        public int Width = 8, Height = 6;
        public int SystemSaturation = 4095;
        /// <summary>When set, the ZStackTotal that the image metadata gives in place of Slices.</summary>
        public int? ZStackTotal;
        /// <summary>When set, the metadata also has a Camera section with this saturation level.</summary>
        public int? CameraSaturation;
        /// <summary>Whether the TIFFs carry the metadata XML.</summary>
        public bool Description = true;
        /// <summary>The Slice number written for a zero-based slice index.</summary>
        public Func<int, int> SliceNumber = z => z + 1;

        public string XmlPath => Path.Combine(Folder, "set.Gen5Data.xml");
        public string ImageFolder => Path.Combine(Folder, "images");

        /// <summary>
        /// Where the viewer looks for an image: it joins the folder and the file name with a
        /// backslash, as on Windows.
        /// </summary>
        public string ImagePath(int p_channel, int p_slice) => ImageFolder + "\\" + FileName(p_channel, p_slice);

        private static string FileName(int p_channel, int p_slice) => $"c{p_channel + 1}_z{p_slice + 1}.tif";

        public string Write()
        {
            StringBuilder xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ProjectionData>\n");
            xml.Append("  <Experiment><PathName>Experiment1.xpt</PathName></Experiment>\n  <Well>B2</Well>\n");
            xml.Append($"  <Channels>{Channels.Count}</Channels>\n  <Slices>{Slices}</Slices>\n");
            xml.Append("  <RefractiveCorrection><ImmersionIndex>1.33</ImmersionIndex><SampleIndex>1.45</SampleIndex></RefractiveCorrection>\n");
            for (int ch = 0; ch < Channels.Count; ch++)
            {
                Channel c = Channels[ch];
                xml.Append($"  <ChannelImages Blue=\"{c.Blue}\" Green=\"{c.Green}\" Red=\"{c.Red}\" Selected=\"{(c.Selected ? "true" : "false")}\" ChannelIndex=\"{ch + 1}\">\n");
                xml.Append($"    <ImageFolder>{ImageFolder}</ImageFolder>\n    <TemporaryFiles>{(c.Temporary ? "true" : "false")}</TemporaryFiles>\n");
                for (int z = 0; z < Slices; z++)
                {
                    string status = c.Status == null ? "ImageOK" : c.Status[z];
                    xml.Append($"    <Image Slice=\"{SliceNumber(z)}\"><Status>{status}</Status><Masked>false</Masked><FileName>{FileName(ch, z)}</FileName></Image>\n");
                    WriteTiff(ImagePath(ch, z), c);
                }
                xml.Append("  </ChannelImages>\n");
            }
            xml.Append("</ProjectionData>\n");
            File.WriteAllText(XmlPath, xml.ToString());
            return XmlPath;
        }

        private string Metadata(Channel p_channel)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<MELLENIAImageMetaData Version=\"1.0\">\n" +
                (CameraSaturation.HasValue ? $"  <Camera><SaturationLevel>{CameraSaturation}</SaturationLevel><Gain>1</Gain></Camera>\n" : "") +
                $"  <System><SaturationLevel>{SystemSaturation}</SaturationLevel></System>\n" +
                "  <ImageReference><Experiment>Experiment1</Experiment><Well>B2</Well><MeasurementTotal>1</MeasurementTotal>" +
                $"<ZStackPosition>1</ZStackPosition><ZStackTotal>{ZStackTotal ?? Slices}</ZStackTotal><ZStackStepSizeMicrons>2.5</ZStackStepSizeMicrons></ImageReference>\n" +
                $"  <ImageAcquisition><PixelWidth>{Width}</PixelWidth><PixelHeight>{Height}</PixelHeight>" +
                "<ImageWidthMicrons>4</ImageWidthMicrons><ImageHeightMicrons>6</ImageHeightMicrons><DisplayedObjectiveSize>20x</DisplayedObjectiveSize>" +
                $"<Channel Color=\"{p_channel.Name}\"><BrightField>{(p_channel.Brightfield ? "TRUE" : "FALSE")}</BrightField>" +
                $"<RedStainFactor>{p_channel.Red}</RedStainFactor><GreenStainFactor>{p_channel.Green}</GreenStainFactor><BlueStainFactor>{p_channel.Blue}</BlueStainFactor></Channel>" +
                "</ImageAcquisition>\n" +
                "</MELLENIAImageMetaData>\n";
        }

        private void WriteTiff(string p_path, Channel p_channel)
        {
            using (Tiff tiff = Tiff.Open(p_path, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, Width);
                tiff.SetField(TiffTag.IMAGELENGTH, Height);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 16);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.ROWSPERSTRIP, Height);
                if (Description)
                    tiff.SetField(TiffTag.IMAGEDESCRIPTION, Metadata(p_channel));
                byte[] row = new byte[Width * 2];
                for (int y = 0; y < Height; y++)
                    tiff.WriteScanline(row, y);
            }
        }

        /// <summary>
        /// Gathers the set's startup information as the main window does, logging beside it.
        /// </summary>
        public ViewerStartupInfo Gather(out bool p_ok)
        {
            vtkFileOutputWindow logger = vtkFileOutputWindow.New();
            logger.SetFileName(Path.Combine(Folder, "log.txt"));
            ViewerStartupInfo info = new ViewerStartupInfo();
            p_ok = info.GatherStartupInfo(XmlPath, ref logger);
            return info;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
