/*
 * Tests the sounding-document class by building section tables with Tables.AddSection and checking
 * the JSON and binary file it produces. The checks cover which data version is accepted, how
 * repeated depths collapse, how the test mode names a section, and where the diameter and square
 * flag land in the binary header.
 */
using System;
using System.Data;
using Xunit;

namespace BelreRo.Tests
{
    public class SbDocTests
    {
        [Fact]
        public void OnlyDataVersionOneIsRead()
        {
            DataTable sections = Tables.SbSections();
            Tables.AddSection(sections, 2, "AB", 0, 0, 250);

            // Version 2 is expected to be refused with a plain Exception carrying exactly this
            // message text.
            Exception e = Assert.Throws<Exception>(() => new SbDoc(Tables.SbBasic(), sections));
            Assert.Equal("不能识别测点数据格式。", e.Message);
        }

        [Fact]
        public void JsonKeepsTheLastNodeOfARepeatedDepth()
        {
            DataTable sections = Tables.SbSections();
            // Depths 0, 250, 0 give nodes with FirstPeakTime 120, 121 and 122. The expected JSON
            // lists depth 0 with 122, from the third node, and depth 250 with 121, so a repeated
            // depth keeps its first position but takes the last node's values.
            Tables.AddSection(sections, 1, "AB", 0, 0, 250, 0);

            string json = new SbDoc(Tables.SbBasic(), sections).ToJson();

            Assert.Contains("\"Depth\":[0,250],\"PeakValue\":[60.0,60.0],\"PeakTime\":[122.0,121.0]}", json);
        }

        [Theory]
        [InlineData(1, "ABX", "斜同步")]
        [InlineData(3, "AB", "未知")]
        [InlineData(9, "AB", "未知")]
        public void TestModeNamesTheSection(byte mode, string name, string modeName)
        {
            DataTable sections = Tables.SbSections();
            // The section is always added as "AB". In mode 1 the JSON name is expected to gain an
            // X, while modes 3 and 9 both give the same fallback mode name.
            Tables.AddSection(sections, 1, "AB", mode, 0, 250);

            string json = new SbDoc(Tables.SbBasic(), sections).ToJson();

            Assert.Contains("\"SectionName\":\"" + name + "\",\"TestMode\":\"" + modeName + "\",", json);
        }

        [Theory]
        [InlineData("Φ800", 800, 0)]
        [InlineData("400×400", 400, 1)]
        public void SbeHeaderHoldsDiameterAndSquareFlag(string diameter, int size, byte square)
        {
            DataTable sections = Tables.SbSections();
            Tables.AddSection(sections, 1, "AB", 0, 0, 250);

            // "Φ800" should store 800 with square flag 0, and "400×400" should store 400 with flag
            // 1.
            byte[] sbe = new SbDoc(Tables.SbBasic(diameter), sections).MakeSbeFile();

            // After the fixed head, seven strings (57 bytes here) and the GPS fields.
            Assert.Equal(size, BitConverter.ToInt32(sbe, 85));
            // The square flag is a single byte at offset 106, after the four-byte size read at
            // offset 85.
            Assert.Equal(square, sbe[106]);
        }
    }
}
