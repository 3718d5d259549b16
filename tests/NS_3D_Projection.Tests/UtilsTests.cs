/*
 * Tests conversion between zero-based row and column indices and well names, with and without a
 * zero-padded column, and the round trip of a string through a file.
 */
using System.IO;
using Xunit;

namespace NS_3D_Projection.Tests
{
    public class UtilsTests
    {
        [Theory]
        [InlineData(0, 0, "A1", "A01")]
        [InlineData(1, 11, "B12", "B12")]
        [InlineData(7, 8, "H9", "H09")]
        public void WellNames_ToAndFromRowAndColumn(int p_row, int p_col, string p_well, string p_wellLeadingZero)
        {
            Assert.Equal(p_well, Utils.ConvertRowColToString(p_row, p_col));
            Assert.Equal(p_wellLeadingZero, Utils.ConvertRowColToStringLeadingZero(p_row, p_col));
            // Parsing must give the same row and column for the plain name and for the padded name
            // followed by extra text.
            foreach (string well in new[] { p_well, p_wellLeadingZero + " extra" })
            {
                Utils.ConvertStringToRowCol(well, out byte row, out byte col);
                Assert.Equal((p_row, p_col), ((int)row, (int)col));
            }
        }

        [Fact]
        public void SerializeString_RoundTripsAndAMissingFileGivesEmpty()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Utils.SerializeString(file, "Author <one> & two");
                Assert.Equal("Author <one> & two", Utils.DeserializeString(file));
            }
            finally
            {
                File.Delete(file);
            }
            // Runs after the finally block has deleted the file, so this checks the missing-file
            // case.
            Assert.Equal("", Utils.DeserializeString(file));
        }
    }
}
