/*
 * Checks DcDoc's argument guards and the details of its JSON, SSS and GIF output, with every input
 * built by the Tables helpers. SSS fields are read back at fixed byte offsets with BitConverter,
 * and images are compared byte for byte, so any change to the file layout or the drawing shows up
 * here.
 */
using System;
using System.Data;
using System.Text;
using Xunit;

namespace BelreRo.Tests
{
    public class DcDocTests
    {
        [Fact]
        public void ConstructorsRefuseMissingTablesAndRows()
        {
            // A null DataSet, a null basic table and a null result table passed explicitly to the
            // three-table overload each throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new DcDoc((DataSet)null));
            Assert.Throws<ArgumentNullException>(() => new DcDoc(null, Tables.DcChannels(0, 1)));
            Assert.Throws<ArgumentNullException>(() => new DcDoc(Tables.DcBasic(), Tables.DcChannels(0, 1), null));
            DataSet one = new DataSet();
            one.Tables.Add(Tables.DcBasic());
            // A DataSet holding only the basic table throws ArgumentException, not
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new DcDoc(one));
            // DcChannels with only its first argument gives no channel to keep, and it is refused
            // like a null table.
            Assert.Throws<ArgumentNullException>(() => new DcDoc(Tables.DcBasic(), Tables.DcChannels(0)));
            DataTable noBasic = Tables.DcBasic();
            noBasic.Rows.Clear();
            // A basic table with no rows is refused with ArgumentNullException as well.
            Assert.Throws<ArgumentNullException>(() => new DcDoc(noBasic, Tables.DcChannels(0, 1), Tables.DcResult(1)));
        }

        [Theory]
        [InlineData("PileLength")]
        [InlineData("PileVelocity")]
        [InlineData("SampleInterval")]
        [InlineData("ChannelData")]
        public void ConstructorsRefuseValuesNotAboveZero(string column)
        {
            DataTable basic = Tables.DcBasic();
            DataTable channels = Tables.DcChannels(0, 1);
            // The column decides which table is changed: basic-table columns are set on its first
            // row, and the others on the first channel row.
            DataRow row = basic.Columns.Contains(column) ? basic.Rows[0] : channels.Rows[0];
            // ChannelData gets an empty byte array and the numeric columns get 0; both count as
            // not above zero.
            row[column] = column == "ChannelData" ? (object)new byte[0] : 0f;

            ArgumentException e = Assert.Throws<ArgumentException>(() => new DcDoc(basic, channels));
            // Only the end of ParamName is checked, so a prefix before the column name still
            // passes.
            Assert.EndsWith(column, e.ParamName);
        }

        [Fact]
        public void ResultChannelIdBecomesTheIndexOfThatChannel()
        {
            // After the first argument, the channel ids are 7, 8 and 1. The result names 8, which
            // sits at index 1, so ChannelId is 1 and not 8.
            DcDoc doc = new DcDoc(Tables.DcBasic(), Tables.DcChannels(0, 7, 8, 1), Tables.DcResult(8));

            Assert.Equal(1, doc.ChannelId);
        }

        [Fact]
        public void HighStrainRecordAddsItsKeysAndMarksTheSssFile()
        {
            DcDoc low = new DcDoc(Tables.DcBasic(), Tables.DcChannels(0, 1));
            DcDoc high = new DcDoc(Tables.DcBasic(highStrain: true), Tables.DcChannels(0, 1));

            Assert.Contains("\"IsHighStrainTest\":false,\"ChannelData\":[", low.ToJson());
            // A high-strain record inserts LengthUnderSensor and HammerDropHeight, each with two
            // decimals, straight after IsHighStrainTest.
            Assert.Contains("\"IsHighStrainTest\":true,\"LengthUnderSensor\":1.50,\"HammerDropHeight\":1.50,", high.ToJson());
            // Byte 16 of the SSS file reads 0 for low strain and 2 for high strain.
            Assert.Equal(0, low.MakeSssFile()[16]);
            Assert.Equal(2, high.MakeSssFile()[16]);
            Assert.Equal("GIF8", Encoding.ASCII.GetString(high.MakeCurveImage(), 0, 4));
        }

        [Theory]
        [InlineData("Φ600", 0, 600, 0)]
        [InlineData("390×75", 1, 390, 75)]
        [InlineData("Φ390×75", 1, 390, 75)]
        public void SssDiameterIsOneNumberOrTwoWithTheirFlag(string diameter, byte flag, int first, int second)
        {
            // The diameter text sets a flag at byte 166 and two int32 values at 168 and 172.
            // "Φ600" gives 0, 600, 0, and "390×75" gives 1, 390, 75 with or without a leading Φ.
            byte[] sss = new DcDoc(Tables.DcBasic(diameter: diameter), Tables.DcChannels(0, 1)).MakeSssFile();

            Assert.Equal(flag, sss[166]);
            Assert.Equal(first, BitConverter.ToInt32(sss, 168));
            Assert.Equal(second, BitConverter.ToInt32(sss, 172));
        }

        [Fact]
        public void SssChannelKeepsItsFirst1024Samples()
        {
            DataTable channels = Tables.DcChannels(0, 1, 2);
            // 3000 bytes is more than the first channel keeps; the file still grows by exactly
            // 2112 bytes per channel, so each channel block has a fixed size.
            channels.Rows[0]["ChannelData"] = new byte[3000];

            byte[] sss = new DcDoc(Tables.DcBasic(), channels).MakeSssFile();

            Assert.Equal(720 + 2112 * 2, sss.Length);
            // The int16 at offset 8 of each block reads 1024 for the cut channel and 200 for the
            // untouched second one.
            Assert.Equal(1024, BitConverter.ToInt16(sss, 720 + 8));
            Assert.Equal(200, BitConverter.ToInt16(sss, 720 + 2112 + 8));
        }

        [Fact]
        public void SssHeaderHoldsStrengthGpsWhenValidAndTheDynamicStaticFlag()
        {
            byte[] sss = new DcDoc(Tables.DcBasic(), Tables.DcChannels(2, 1)).MakeSssFile();
            // In the header, the int16 at 164 reads 30, and a flag byte at 192 is followed by two
            // doubles at 193 and 201. The byte at 359 is 1 here.
            Assert.Equal(30, BitConverter.ToInt16(sss, 164));
            Assert.Equal(1, sss[192]);
            Assert.Equal(114.25, BitConverter.ToDouble(sss, 193));
            Assert.Equal(30.5, BitConverter.ToDouble(sss, 201));
            Assert.Equal(1, sss[359]);

            byte[] noGps = new DcDoc(Tables.DcBasic(gps: false), Tables.DcChannels(0, 1)).MakeSssFile();
            // Without GPS, the flag and both doubles, 17 bytes in all, are zero, and byte 359 is 0
            // when the first channel argument is 0.
            Assert.Equal(new byte[17], new ArraySegment<byte>(noGps, 192, 17));
            Assert.Equal(0, noGps[359]);
            byte[] high = new DcDoc(Tables.DcBasic(highStrain: true), Tables.DcChannels(2, 1)).MakeSssFile();
            // A high-strain record keeps byte 359 at 0, even with a first channel argument of 2.
            Assert.Equal(0, high[359]);
        }

        [Fact]
        public void ShowSourceMarksHeadBottomAndDefectsShallowerThanThePile()
        {
            // A defect depth of 0 serves as the image with no defect drawn.
            byte[] noDefect = CurveImage(true, 0f);

            // IsShowSource changes the drawing, and so does a defect at 5 m, which lies inside the
            // pile.
            Assert.NotEqual(CurveImage(false, 5f), CurveImage(true, 5f));
            Assert.NotEqual(noDefect, CurveImage(true, 5f));
            // The result length is 12 m: a defect at 13 m draws nothing.
            Assert.Equal(noDefect, CurveImage(true, 13f));
        }

        /// <summary>
        /// Builds a one-channel document whose result points at channel 3 with the given defect
        /// depth, so only the flag and the depth differ between calls.
        /// </summary>
        private static byte[] CurveImage(bool showSource, float defect)
        {
            DcDoc doc = new DcDoc(Tables.DcBasic(), Tables.DcChannels(0, 3), Tables.DcResult(3, defect));
            doc.IsShowSource = showSource;
            return doc.MakeCurveImage();
        }
    }
}
