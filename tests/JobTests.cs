/*
 * Runs each public use of the library end to end: DcDoc and SbDoc JSON and binary files, JyDoc
 * tables, checks, curves and JYC files, KsDoc fitting and images, and LeastSquareMethod. Inputs
 * come from the Tables helpers. Binary files are checked by their magic text and by fields at
 * fixed offsets, and images by their signature bytes and the size Tables.ImageSize reports. The
 * JYC test builds a second JyDoc from the bytes it writes and compares flattened tables, so it
 * proves the round trip rather than the byte layout alone.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

namespace BelreRo.Tests
{
    /// <summary>
    /// One test for each use of the library, through its public calls.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void LowStrainRecordToJson()
        {
            DataSet two = new DataSet();
            two.Tables.Add(Tables.DcBasic());
            two.Tables.Add(Tables.DcChannels(1, 3, 4));
            // Copy duplicates schema and rows, so adding the result table to three leaves two with
            // just two tables.
            DataSet three = two.Copy();
            three.Tables.Add(Tables.DcResult(4));

            // Builds JSON from a two-table DataSet. The checks below show that adding a result
            // table, or passing the tables directly, gives the same text.
            string json = new DcDoc(two).ToJson();

            // The output is an array with one object per channel, and each object repeats the
            // basic fields; PileDiameter keeps its text as given.
            Assert.StartsWith("[{\"BasicInfoId\":7,\"Id\":3,\"MachineId\":\"KS1001\",\"SerialNo\":\"SN-01\",\"PileNo\":\"P12\",\"PileDiameter\":\"Φ600\",", json);
            // Numbers keep fixed formats: two decimals for the length, none for the velocity and
            // one for the sample interval.
            Assert.Contains("\"PileLength\":12.50,\"PileVelocity\":4000,\"SampleInterval\":25.0,\"SampleLength\":200,", json);
            Assert.Contains("},{\"BasicInfoId\":7,\"Id\":4,", json);
            // A force signal only loses its mean of 10: samples 20 and 40 become 200 and -200.
            Assert.Contains("\"ChannelData\":[0,0,", json);
            Assert.Contains(",0,200,0,", json);
            Assert.Contains(",0,-200,0,", json);
            Assert.Equal(json, new DcDoc(three).ToJson());
            Assert.Equal(json, new DcDoc(Tables.DcBasic(), Tables.DcChannels(1, 3, 4)).ToJson());
            Assert.Equal(json, new DcDoc(Tables.DcBasic(), Tables.DcChannels(1, 3, 4), Tables.DcResult(4)).ToJson());
            DataTable quoted = Tables.DcBasic();
            quoted.Rows[0]["PileNo"] = "P\"12\\";
            // A quote and a backslash in PileNo come out escaped as \" and \\.
            Assert.Contains(",\"PileNo\":\"P\\\"12\\\\\",", new DcDoc(quoted, Tables.DcChannels(1, 3)).ToJson());
        }

        [Fact]
        public void LowStrainSssFile()
        {
            byte[] sss = new DcDoc(Tables.DcBasic(), Tables.DcChannels(0, 3, 4)).MakeSssFile();

            // The file is a 720-byte header plus one 2112-byte block per channel; each block is 64
            // bytes of head and 1024 two-byte samples.
            Assert.Equal(720 + 2112 * 2, sss.Length);
            Assert.Equal("RS-V2.00", Encoding.ASCII.GetString(sss, 0, 8));
            // Pile length and velocity are stored as floats at 337 and 341, matching the 12.50 and
            // 4000 in the JSON.
            Assert.Equal(12.5f, BitConverter.ToSingle(sss, 337));
            Assert.Equal(4000f, BitConverter.ToSingle(sss, 341));
            Assert.Equal(2, sss[345]);
            Assert.Equal(200, BitConverter.ToInt16(sss, 720 + 2112 + 8));
            // Samples of the second channel start 64 bytes into its block, two bytes each. With
            // first argument 0, samples 20 and 40 read 210 and -190, which is 10 above the 200 and
            // -200 that the mean-removed JSON gives.
            Assert.Equal(210, BitConverter.ToInt16(sss, 720 + 2112 + 64 + 2 * 20));
            Assert.Equal(-190, BitConverter.ToInt16(sss, 720 + 2112 + 64 + 2 * 40));
        }

        [Fact]
        public void LowStrainCurveImage()
        {
            DcDoc doc = new DcDoc(Tables.DcBasic(), Tables.DcChannels(0, 3, 4), Tables.DcResult(4));
            // The width and height set before MakeCurveImage fix the GIF size, as checked below.
            doc.ImageWidth = 400;
            doc.ImageHeight = 200;
            doc.IsShowSource = true;

            byte[] gif = doc.MakeCurveImage();

            Assert.Equal("GIF8", Encoding.ASCII.GetString(gif, 0, 4));
            Assert.Equal(new Size(400, 200), Tables.ImageSize(gif));
        }

        [Fact]
        public void StaticLoadFromDetailTable()
        {
            // The gather table is built from the detail table alone, with no basic-info table.
            DataTable gather = new JyDoc(Tables.JyTest()).MakeGatherTable();

            Assert.Equal(7, gather.Rows.Count);
            // Rows are numbered from 0 here; the grade tables in the next test number them from 1.
            Assert.Equal(0, gather.Rows[0]["序号"]);
            Assert.Equal(1200f, gather.Rows[4]["荷载"]);
            Assert.Equal(300, gather.Rows[4]["累计历时"]);
            // At the 1200 kN grade, after 300 minutes in all, 17.6 is the total settlement and
            // 11.0 the settlement of that grade alone.
            Assert.Equal(17.6f, (float)gather.Rows[4]["累计沉降"], 4);
            Assert.Equal(11.0f, (float)gather.Rows[4]["本级沉降"], 4);

            // The second and third JyBasic arguments come back as IsGroundTest and BoardArea.
            JyDoc ground = new JyDoc(Tables.JyTest(), Tables.JyBasic(Tables.SourceParam, true, 2f));
            Assert.True(ground.IsGroundTest);
            Assert.Equal(2f, ground.BoardArea);
        }

        [Fact]
        public void StaticLoadFromLoadAndUnloadTables()
        {
            // Grades 200 and 400 are read at minutes 0, 5 and 10, and the 400 grade is missing its
            // last reading.
            DataTable load = Tables.JyGrades(new[] { 0, 5, 10 }, new[] { 200f, 400f },
                new[] { new float?[] { 0.5f, 1.6f }, new float?[] { 0.8f, 2.0f }, new float?[] { 1.0f, null } });
            DataTable unload = Tables.JyGrades(new[] { 0, 30 }, new[] { 200f, 0f },
                new[] { new float?[] { 1.8f, 1.2f }, new float?[] { 1.5f, 0.9f } });

            JyDoc doc = new JyDoc(load, unload);

            DataTable loadTable = doc.MakeLoadTable();
            // The missing reading becomes DBNull, and the load columns are named by their load
            // value.
            Assert.Equal(new object[] { 10, 1.0f, DBNull.Value }, loadTable.Rows[2].ItemArray);
            Assert.Equal("400", loadTable.Columns[2].ColumnName);
            DataTable unloadTable = doc.MakeUnloadTable();
            Assert.Equal(new object[] { 30, 1.5f, 0.9f }, unloadTable.Rows[1].ItemArray);
            DataTable gather = doc.MakeGatherTable();
            // There are four rows, for two loading and two unloading grades, numbered from 1.
            Assert.Equal(4, gather.Rows.Count);
            Assert.Equal(1, gather.Rows[0]["序号"]);
            // The last row's total settlement is the last reading of the 0 kN unload grade, 0.9.
            Assert.Equal(0.9f, gather.Rows[3]["累计沉降"]);
        }

        [Fact]
        public void StaticLoadDataChecks()
        {
            DataTable table = Tables.JyTest();
            // Grade 1's third reading (minute 15) is taken 3 minutes late.
            table.Rows[8]["SampleTime"] = ((DateTime)table.Rows[8]["SampleTime"]).AddMinutes(3);
            JyDoc doc = new JyDoc(table);

            Assert.Equal("4,2.00,11.00;", doc.GetJyFileFiveS());
            Assert.Equal("", doc.GetNegativeS());
            // A 3-minute delay at minute 15 stretches the interval before it from 10 to 13 minutes
            // and cuts the one after it from 15 to 12. That is why two rows are reported, both for
            // grade 1 at 300.
            DataTable abnormal = doc.GetAbnormalTimeCount();
            Assert.Equal(2, abnormal.Rows.Count);
            Assert.Equal(new object[] { 1, 300f, 3, 10, 13 }, abnormal.Rows[0].ItemArray);
            Assert.Equal(new object[] { 1, 300f, 4, 15, 12 }, abnormal.Rows[1].ItemArray);
            JyFileStatus status = doc.GetJyFileStatus();
            // There are 42 detail rows in all. The last load and the start of unloading both fall
            // at minute 300, and the last reading at 420.
            Assert.Equal(42, status.RecordCount);
            Assert.Equal(17.6f, status.MaxS, 4);
            Assert.Equal(1200f, status.RealMaxLoad);
            Assert.Equal(0, status.IsFiveS);
            Assert.Equal(1, status.IsUnLoad);
            Assert.Equal(1, status.IsUnLoadZero);
            Assert.Equal(0, status.IsModifyData);
            Assert.Equal(Tables.Start.AddMinutes(300), status.LastLoadTime);
            Assert.Equal(Tables.Start.AddMinutes(300), status.UnLoadTime);
            Assert.Equal(Tables.Start.AddMinutes(420), status.LastTime);
        }

        [Fact]
        public void StaticLoadCurves()
        {
            DataTable table = Tables.JyTest(true);
            // Each up-channel 1 reading is set to half the average settlement, so there is an up
            // curve to draw.
            foreach (DataRow r in table.Rows) r["U1"] = (float)r["SAverage"] / 2;
            JyDoc doc = new JyDoc(table);
            doc.ImageWidth = 300;
            doc.ImageHeight = 400;
            doc.IsDrawUpChannel = true;

            // All three curve images keep the size set on the document, both with the up channel
            // drawn and after IsUp switches the Q-s image.
            Assert.Equal(new Size(300, 400), Tables.ImageSize(doc.MakeQsImage()));
            Assert.Equal(new Size(300, 400), Tables.ImageSize(doc.MakeSlgtImage()));
            Assert.Equal(new Size(300, 400), Tables.ImageSize(doc.MakeSlgQImage()));
            doc.IsUp = true;
            Assert.Equal(new Size(300, 400), Tables.ImageSize(doc.MakeQsImage()));
            JyDoc ground = new JyDoc(Tables.JyTest(), Tables.JyBasic("", true, 0.5f));
            // A document whose size was never set renders at 480 × 640.
            Assert.Equal(new Size(480, 640), Tables.ImageSize(ground.MakeSlgQImage()));
        }

        [Fact]
        public void StaticLoadReportTables()
        {
            DataTable table = Tables.JyTest();
            // An edit of grade 2's second reading: the higher Id stands.
            Tables.AddReading(table, 100, 2, 1, 2, 5, 600f, 4.25f, Tables.Start.AddMinutes(125));
            JyDoc doc = new JyDoc(table);

            DataTable source = doc.MakeSourceTable();
            Assert.Equal(42, source.Rows.Count);
            // Row 13 is the edited reading, and 原始ID shows the edit's Id of 100.
            Assert.Equal(100, source.Rows[13]["原始ID"]);
            Assert.Equal(4.15f, source.Rows[13]["位移通道1↓"]);
            // No third down channel appears; channel columns exist only for channels the data
            // fills.
            Assert.False(source.Columns.Contains("位移通道3↓"));
            DataTable load = doc.MakeLoadTable();
            // The edited 4.25 stands in the minute-5 row where the unedited table has 4.2 (compare
            // JyDocTests).
            Assert.Equal(new object[] { 5, 0.2f, 2.2f, 4.25f, 6.2f, 17.2f }, Tables.Round(load.Rows[1].ItemArray));
            DataTable unload = doc.MakeUnloadTable();
            // The unload table starts at the 600 grade and ends at 0.
            Assert.Equal(new[] { "时间", "600", "0" }, new[] { unload.Columns[0].ColumnName, unload.Columns[1].ColumnName, unload.Columns[2].ColumnName });
            Assert.Equal(6, unload.Rows.Count);
            DataTable change = doc.MakeChangeTable();
            // The change table pairs the replaced reading, Id 14, marked 修改前, with the edit,
            // average 4.25, marked 修改后.
            Assert.Equal(2, change.Rows.Count);
            Assert.Equal("修改前", change.Rows[0]["状态"]);
            Assert.Equal(14, change.Rows[0]["原始ID"]);
            Assert.Equal("修改后", change.Rows[1]["状态"]);
            Assert.Equal(4.25f, change.Rows[1]["平均位移"]);
        }

        [Fact]
        public void JycFileWrittenAndReadBack()
        {
            JyDoc doc = new JyDoc(Tables.JyTest(), Tables.JyBasic(Tables.SourceParam, false, 1f));

            byte[] jyc = doc.MakeJycFile();
            // The file opens with the 8-byte magic. The project name sits at 12 and the pile
            // number at 44, both taken from the basic table when they are not passed.
            Assert.Equal("@RS-JYC\0", Encoding.ASCII.GetString(jyc, 0, 8));
            Assert.Equal("S-2020", Encoding.ASCII.GetString(jyc, 12, 6));
            Assert.Equal("P3", Encoding.ASCII.GetString(jyc, 44, 2));
            // One argument replaces only the project name, and a zero byte ends it.
            byte[] named = doc.MakeJycFile("proj");
            Assert.Equal("proj\0", Encoding.ASCII.GetString(named, 12, 5));
            Assert.Equal("P3", Encoding.ASCII.GetString(named, 44, 2));
            byte[] both = doc.MakeJycFile("proj", "P1");
            Assert.Equal("P1\0", Encoding.ASCII.GetString(both, 44, 3));

            // Reading the file back gives the same gather and unload tables, flattened to text for
            // the comparison.
            JyDoc back = new JyDoc(both);
            Assert.Equal(Tables.Flatten(doc.MakeGatherTable()), Tables.Flatten(back.MakeGatherTable()));
            Assert.Equal(Tables.Flatten(doc.MakeUnloadTable()), Tables.Flatten(back.MakeUnloadTable()));
        }

        [Fact]
        public void GroundTestSwitchesBetweenKNAndKPa()
        {
            JyDoc doc = new JyDoc(Tables.JyTest());

            doc.IsGroundTest = true;
            doc.BoardArea = 2f;
            // With a board area of 2, the 1200 kN grade shows as 600 in the gather table, while
            // the source table keeps the theoretical load of 1200.
            Assert.Equal(600f, doc.MakeGatherTable().Rows[4]["荷载"]);
            Assert.Equal(1200f, doc.MakeSourceTable().Rows[24]["理论荷载"]);
            doc.BoardArea = 0.5f;
            // BoardArea is applied each time a table is made: 1200 / 0.5 gives 2400, and turning
            // IsGroundTest off brings back 1200.
            Assert.Equal(2400f, doc.MakeGatherTable().Rows[4]["荷载"]);
            doc.IsGroundTest = false;
            Assert.Equal(1200f, doc.MakeGatherTable().Rows[4]["荷载"]);
        }

        [Fact]
        public void KsFit()
        {
            // Three inputs must give the same fit: the record table, the grade table with second
            // argument 2, and the record table with second argument 1.
            KsDoc records = new KsDoc(Tables.KsRecords());
            KsDoc grades = new KsDoc(Tables.KsGrades(), 2);

            foreach (KsDoc doc in new[] { records, grades, new KsDoc(Tables.KsRecords(), 1) })
            {
                Assert.Equal(3, doc.N);
                Assert.Equal(0.1, doc.A, 4);
                Assert.Equal(0.2, doc.B, 4);
                // 0.1 s² + 0.2 s = 1.25 at s = 2.6742, and RealKdj = s / 0.00125.
                Assert.Equal(2.6742, doc.Sigma, 3);
                Assert.Equal(2139.4, doc.RealKdj, 0);
            }
            // A stored value of 400000 becomes RealKdj 400. Sigma then follows as 400 × 0.00125 =
            // 0.5 instead of the fitted 2.6742.
            KsDoc stored = new KsDoc(Tables.KsRecords(), Tables.KsBasic(400000));
            Assert.Equal(400f, stored.RealKdj);
            Assert.Equal(0.5, stored.Sigma, 6);
        }

        [Fact]
        public void KsImage()
        {
            KsDoc doc = new KsDoc(Tables.KsGrades(), 2);
            doc.ImageWidth = 720;
            doc.ImageHeight = 480;

            byte[] png = doc.MakeKsImage();

            // The PNG signature is 0x89 followed by the letters PNG.
            Assert.Equal(0x89, png[0]);
            Assert.Equal("PNG", Encoding.ASCII.GetString(png, 1, 3));
            Assert.Equal(new Size(720, 480), Tables.ImageSize(png));
        }

        [Fact]
        public void SonicRecordToJson()
        {
            DataTable sections = Tables.SbSections();
            Tables.AddSection(sections, 1, "AB", 0, 500, 0, 250);
            DataSet ds = new DataSet();
            ds.Tables.Add(Tables.SbBasic());
            ds.Tables.Add(sections);

            string json = new SbDoc(ds).ToJson();

            // Unlike DcDoc's array, SbDoc writes a single object, with TestTime as yyyy-MM-dd
            // HH:mm:ss and PileLength with two decimals.
            Assert.StartsWith("{\"BasicInfoId\":9,\"MachineId\":\"SB-1\",\"SerialNo\":\"SN-9\",\"PileNo\":\"P9\",\"TestTime\":\"2020-05-06 08:00:00\",\"PileLength\":10.50,", json);
            Assert.Contains("\"Section\":[{\"Id\":1,\"SectionName\":\"AB\",\"TestMode\":\"水平同步\",\"TubeDistance\":600,\"Step\":250,", json);
            // Depths are written as integers, and peak values and times with one decimal; the text
            // then closes the section array and the object.
            Assert.Contains("\"Depth\":[0,250,500],\"PeakValue\":[60.0,60.0,60.0],\"PeakTime\":[121.0,122.0,120.0]}]}", json);
            // Passing the two tables directly gives the same text as passing the DataSet.
            Assert.Equal(json, new SbDoc(Tables.SbBasic(), sections).ToJson());
            DataTable quoted = Tables.SbBasic();
            quoted.Rows[0]["PileNo"] = "P\"9\\";
            Assert.Contains(",\"PileNo\":\"P\\\"9\\\\\",", new SbDoc(quoted, sections).ToJson());
        }

        [Fact]
        public void SonicImages()
        {
            DataTable sections = Tables.SbSections();
            // Section AB reaches 500 and BC reaches 1000, both with steps of 250.
            Tables.AddSection(sections, 1, "AB", 0, 0, 250, 500);
            Tables.AddSection(sections, 1, "BC", 0, 0, 250, 500, 750, 1000);
            SbDoc doc = new SbDoc(Tables.SbBasic(), sections);

            Assert.Equal(new[] { 576, 576 }, doc.WaveTrainWidth);
            // (MaxDepth + 2 steps) * 0.1 + 24 + 1, and (MaxDepth + 1 step) / 50 + 24 + 8.
            Assert.Equal(new[] { 125, 175 }, doc.WaveTrainHeight);
            // The striograph heights work the same way: (500 + 250) / 50 + 32 = 47 for AB, and
            // (1000 + 250) / 50 + 32 = 57 for BC.
            Assert.Equal(new[] { 47, 57 }, doc.WaveStriographHeight);
            // Index 1 is the second section, BC, so its image is 576 × 175.
            Assert.Equal(new Size(576, 175), Tables.ImageSize(doc.MakeWaveTrain(1)));
            byte[] png = doc.MakeWaveStriograph(1);
            Assert.Equal("PNG", Encoding.ASCII.GetString(png, 1, 3));
            Assert.Equal(new Size(576, 57), Tables.ImageSize(png));
        }

        [Fact]
        public void SonicSbeFile()
        {
            DataTable sections = Tables.SbSections();
            Tables.AddSection(sections, 1, "AB", 0, 0, 250);
            // Writes the SBE file for one section with two points.
            byte[] sbe = new SbDoc(Tables.SbBasic(), sections).MakeSbeFile();

            BinaryReader r = new BinaryReader(new MemoryStream(sbe));
            Assert.Equal("RS-ST01E", Encoding.ASCII.GetString(r.ReadBytes(8)));
            Assert.Equal(0, r.ReadInt16());
            Assert.Equal(3, r.ReadByte());
            string[] strings = new string[7];
            // Seven strings follow, each an int32 length and then its ASCII bytes; an empty string
            // has length 0.
            for (int i = 0; i < 7; i++) strings[i] = Encoding.ASCII.GetString(r.ReadBytes(r.ReadInt32()));
            Assert.Equal(new[] { "SN-9", "", "SB-1", "P9", "2020-05-06 08:00:00", "", "" }, strings);
            r.ReadBytes(1 + 8 + 8);
            Assert.Equal(800, r.ReadInt32());       // 桩径
            Assert.Equal(10500, r.ReadInt32());     // 桩长 mm
            r.ReadBytes(8);
            Assert.Equal(3, r.ReadByte());          // 测管数
            r.ReadBytes(4);
            Assert.Equal(0, r.ReadByte());          // 方桩
            Assert.Equal(20, r.ReadByte());         // 250 * 2 / 25
            Assert.Equal(4f, r.ReadSingle());       // 零点
            Assert.Equal(1, r.ReadInt32());         // 剖面数
            r.ReadBytes(9);
            Assert.Equal("AB", Encoding.ASCII.GetString(r.ReadBytes(r.ReadInt32())));
            Assert.Equal(0, r.ReadByte());          // 水平同步
            r.ReadBytes(4 + 4 + 2 + 4 + 1 + 1 + 1);
            Assert.Equal(2, r.ReadInt32());         // 测点数
            // After the point count, each point takes a fixed 559 bytes, the last 512 of them in
            // one block, and the file ends right after the second point.
            Assert.Equal(sbe.Length, r.BaseStream.Position + 2 * (8 + 4 + 1 + 4 + 4 + 1 + 1 + 4 + 4 + 4 + 4 + 4 + 4 + 512));
        }

        [Fact]
        public void LeastSquareFit()
        {
            double[] x = { 0, 1, 2, 3, 4 };
            double[] y = { 1, 3.5, 7, 11.5, 17 };     // 1 + 2x + 0.5x²
            // The third argument, 3, asks for three coefficients, which come back lowest power
            // first.
            LeastSquareMethod method = new LeastSquareMethod(x, y, 3);

            double[] c = method.getCoefficient();
            Assert.Equal(1, c[0], 6);
            Assert.Equal(2, c[1], 6);
            Assert.Equal(0.5, c[2], 6);
            // fit(5) = 1 + 10 + 12.5 = 23.5, and solve turns 23.5 back into 5.
            Assert.Equal(23.5, method.fit(5), 6);
            Assert.Equal(5, method.solve(23.5), 6);
            // y = 1 has two roots, 0 and -4 (1 - 8 + 8). solve alone returns 0, and the second
            // argument, -3, leads it to -4.
            Assert.Equal(0, method.solve(1), 6);
            Assert.Equal(-4, method.solve(1, -3), 6);
        }
    }
}
