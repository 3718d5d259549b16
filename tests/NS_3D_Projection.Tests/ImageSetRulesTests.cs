/*
 * Each test writes a SolnefenSet to disk, often with one thing changed first, then gathers it and
 * checks whether it opened, which fatal error code it got, or what values were gathered. The
 * channel, plane, metadata, dynamic range and memory rules each have their own tests, and the last
 * test runs Cleanup after a gather.
 */
using System.IO;
using Kitware.VTK;
using Xunit;

namespace NS_3D_Projection.Tests
{
    /// <summary>
    /// The rules that opening an image set rests on, through ViewerStartupInfo as the main window
    /// calls it.
    /// </summary>
    public class ImageSetRulesTests
    {
        [Fact]
        public void Planes_BadStatusIsReadAsMissingAndTheSetStillOpens()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // Plane 1 of channel 0 is marked missing, yet the set still opens. That plane's
                // file name reads as the imageMissing marker, and plane 2 keeps its own path.
                set.Channels[0].Status = new[] { "ImageOK", "ImageMissing", "ImageOK" };
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                // GetErrors is the failure message, so a failing run shows why gathering stopped.
                Assert.True(ok, info.GetErrors());
                Assert.Equal(ViewerConsts.imageMissing, info.GetImageFilename(info.ChannelIndex(0), 1));
                Assert.Equal(set.ImagePath(0, 2), info.GetImageFilename(info.ChannelIndex(0), 2));
            }
        }

        [Theory]
        [InlineData("no good plane")]
        [InlineData("slice out of order")]
        public void Planes_FailWithMissingOrBadImageError(string p_fault)
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // Either channel 1 has no plane marked ImageOK, or the slice numbers for z = 0, 1,
                // 2 come out as 1, 3, 3, so one slice repeats and slice 2 is absent. Both faults
                // end in MissingOrBadImageError.
                if (p_fault == "no good plane")
                    set.Channels[1].Status = new[] { "ImageMissing", "Saturated", "ImageMissing" };
                else
                    set.SliceNumber = z => z == 1 ? 3 : z + 1;
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.False(ok);
                Assert.Equal(ViewerConsts.SceneFatalError.MissingOrBadImageError, info.FatalErrorCode);
            }
        }

        [Fact]
        public void Metadata_RelativePathFailsWithBadPathToMetadata()
        {
            vtkFileOutputWindow logger = vtkFileOutputWindow.New();
            ViewerStartupInfo info = new ViewerStartupInfo();

            // A bare file name with no folder fails with BadPathToMetadata, and no set is written
            // for this case.
            Assert.False(info.GatherStartupInfo("set.Gen5Data.xml", ref logger));
            Assert.Equal(ViewerConsts.SceneFatalError.BadPathToMetadata, info.FatalErrorCode);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("<?xml version=\"1.0\"?>\n<Experiment><Well>B2</Well></Experiment>\n")]
        public void Metadata_MissingEmptyOrForeignXmlFailsWithMetadataReadError(string p_xml)
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // With null nothing is written over the XML, and Write is never called, so the set
                // has no metadata file. An empty file and an XML of another shape both also give
                // MetadataReadError.
                if (p_xml != null)
                    File.WriteAllText(set.XmlPath, p_xml);

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.False(ok);
                Assert.Equal(ViewerConsts.SceneFatalError.MetadataReadError, info.FatalErrorCode);
            }
        }

        [Fact]
        public void Metadata_TiffWithoutMetadataFailsWithTiffError()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // With Description off the TIFFs carry no metadata, which gives TiffError and not
                // a metadata read error.
                set.Description = false;
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.False(ok);
                Assert.Equal(ViewerConsts.SceneFatalError.TiffError, info.FatalErrorCode);
            }
        }

        [Fact]
        public void Metadata_StackOfOneSliceIsRefused()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // A stack of one slice is refused. Only the flag is checked here, not the error
                // code.
                set.Slices = 1;
                set.Write();

                set.Gather(out bool ok);

                Assert.False(ok);
            }
        }

        [Fact]
        public void Channels_BrightfieldIsSkippedAndNamedInTheErrors()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // Channel 0 is dropped as brightfield, so the one channel left is GFP. Its
                // ChannelIndex still gives 1, its place in the set, and ok stays true with the
                // skip named in the errors.
                set.Channels[0].Brightfield = true;
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.True(ok, info.GetErrors());
                Assert.Equal(1, info.NumChannels());
                Assert.Equal("GFP", info.ChannelName(0));
                Assert.Equal(1, info.ChannelIndex(0));
                Assert.Contains("Brightfield image data encountered in (zero-based) channel index 0", info.GetErrors());
            }
        }

        [Fact]
        public void Channels_AllBrightfieldFailsWithMissingOrBadImageError()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // With both channels brightfield no channel is left to load, which is fatal.
                set.Channels[0].Brightfield = set.Channels[1].Brightfield = true;
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.False(ok);
                Assert.Equal(ViewerConsts.SceneFatalError.MissingOrBadImageError, info.FatalErrorCode);
            }
        }

        [Fact]
        public void Channels_SameNameIsNumbered()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // The second channel with the same name gets " (2)" appended, and the first keeps
                // its name unchanged.
                set.Channels[1].Name = "DAPI";
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.True(ok, info.GetErrors());
                Assert.Equal("DAPI", info.ChannelName(0));
                Assert.Equal("DAPI (2)", info.ChannelName(1));
            }
        }

        /// <summary>
        /// The range is the smallest of 255, 1023, 4095, 16383 and 65535 that is at least the
        /// saturation level. For example, 256 gives 1023 and 4096 gives 16383. In the last row the
        /// system level is 0 and the camera level of 1023 gives the range.
        /// </summary>
        [Theory]
        [InlineData(255, null, 255)]
        [InlineData(256, null, 1023)]
        [InlineData(1023, null, 1023)]
        [InlineData(1024, null, 4095)]
        [InlineData(4095, null, 4095)]
        [InlineData(4096, null, 16383)]
        [InlineData(16383, null, 16383)]
        [InlineData(16384, null, 65535)]
        [InlineData(65535, null, 65535)]
        [InlineData(0, 1023, 1023)]
        public void DynamicRange_FollowsTheCameraSaturationLevel(int p_saturation, int? p_cameraSaturation, int p_range)
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                set.SystemSaturation = p_saturation;
                set.CameraSaturation = p_cameraSaturation;
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.True(ok, info.GetErrors());
                Assert.Equal(p_range, info.CameraDynamicRange);
            }
        }

        /// <summary>
        /// Across both sizes, from 8 by 6 up to 65536 by 2 with 8192 planes, free memory that
        /// cannot be read is logged. The load is then locked to Auto at minDownsample, with the
        /// low-memory warning set.
        /// </summary>
        [Theory]
        [InlineData(8, 6, null)]
        [InlineData(65536, 2, 8192)]
        public void Memory_UnreadableFreeMemoryLocksTheLoadToAutoAtTheSmallestFactor(int p_width, int p_height, int? p_zStackTotal)
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                set.Width = p_width;
                set.Height = p_height;
                set.ZStackTotal = p_zStackTotal;
                set.Write();

                ViewerStartupInfo info = set.Gather(out bool ok);

                Assert.True(ok, info.GetErrors());
                // The log file sits in the set's folder, and gathering appends this line there
                // when it cannot read the system information.
                Assert.Contains("Errors collecting system information", File.ReadAllText(Path.Combine(set.Folder, "log.txt")));
                Assert.Equal(LoadOption.Auto, info.PerformanceOptionSelected);
                Assert.True(info.PerformanceOptionLocked);
                Assert.True(info.PerformanceOptionWarn);
                Assert.Equal(ViewerConsts.minDownsample, info.DownsampleFactorAuto);
            }
        }

        [Fact]
        public void Cleanup_DeletesOnlyTheTemporaryImages()
        {
            using (SolnefenSet set = new SolnefenSet())
            {
                // Only channel 0's images are temporary. Cleanup removes each of its plane files
                // and leaves every file of channel 1 in place.
                set.Channels[0].Temporary = true;
                set.Write();
                ViewerStartupInfo info = set.Gather(out bool ok);
                vtkFileOutputWindow logger = vtkFileOutputWindow.New();

                info.Cleanup(ref logger);

                for (int z = 0; z < set.Slices; z++)
                {
                    Assert.False(File.Exists(set.ImagePath(0, z)));
                    Assert.True(File.Exists(set.ImagePath(1, z)));
                }
            }
        }
    }
}
