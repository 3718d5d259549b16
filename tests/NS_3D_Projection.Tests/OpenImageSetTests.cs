/*
 * Checks that gathering startup information from a freshly written two-channel, three-slice set
 * reports the channel, dimension, spacing, saturation, refraction, well and file values that the
 * set's XML and TIFF metadata give.
 */
using System.Drawing;
using Xunit;

namespace NS_3D_Projection.Tests
{
    public class OpenImageSetTests
    {
        [Fact]
        public void GatherStartupInfo_ReadsTheSetAndItsImageMetadata()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.True(ok, info.GetErrors());
                Assert.Equal(2, info.NumChannels());
                Assert.Equal("DAPI", info.ChannelName(0));
                Assert.Equal("GFP", info.ChannelName(1));
                // DAPI is written with a blue factor of 100 only, yet full blue is expected;
                // colour, visibility and file lookups take their index from ChannelIndex.
                Assert.Equal(Color.FromArgb(0, 0, 255), info.ChannelColor(info.ChannelIndex(0)));
                Assert.Equal(Color.FromArgb(0, 255, 0), info.ChannelColor(info.ChannelIndex(1)));
                Assert.True(info.ChannelVisibleSolnefen(info.ChannelIndex(0)));
                Assert.False(info.ChannelVisibleSolnefen(info.ChannelIndex(1)));
                Assert.Equal(new[] { 8, 6, 3 }, info.FullImageDims);
                Assert.Equal(new[] { 1, 1, 1 }, info.ImageDimsBegin);
                Assert.Equal(new[] { 8, 6, 3 }, info.ImageDimsEnd);
                // The metadata gives 4 microns over 8 pixels across and 6 microns over 6 pixels
                // down, hence 0.5 and 1.0.
                Assert.Equal(0.5, info.PixelWidth, 6);
                Assert.Equal(1.0, info.PixelHeight, 6);
                Assert.Equal(2.5, info.PixelZSpacing, 6);
                Assert.Equal(4095, info.CameraSaturationLevel);
                Assert.Equal(4095, info.CameraDynamicRange);
                Assert.Equal(1.33, info.RefrIndexImmersion);
                Assert.Equal(1.45, info.RefrIndexSample);
                Assert.Equal("B2", info.Well);
                // ImagePath(1, 2) is the images folder joined by a backslash to c2_z3.tif.
                Assert.Equal(set.ImagePath(1, 2), info.GetImageFilename(info.ChannelIndex(1), 2));
            }
        }
    }
}
