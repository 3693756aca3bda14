/*
 * Targets JyDoc's edge rules: JYC round trips, refusal of wrongly typed tables and damaged files,
 * which copy wins when a reading is stored twice, which displacement channels become columns,
 * where unloading begins, the five-times and negative-settlement checks, ground-test unit
 * switching, repeated loads and empty documents. Each test builds a fresh detail or grade table
 * from the Tables helpers, changes one thing, and reads the outcome through the made tables, the
 * check strings or GetJyFileStatus.
 */
using System;
using System.Data;
using System.Text;
using Xunit;

namespace BelreRo.Tests
{
    public class JyDocTests
    {
        [Fact]
        public void JycRoundTripKeepsEachReadingAtItsMinute()
        {
            JyDoc doc = new JyDoc(Tables.JyTest());
            string load = Tables.Flatten(doc.MakeLoadTable());
            // The minute-5 row serves as a check that each reading stays in the row of its minute.
            Assert.Contains("5|0.2|2.2|4.2|6.2|17.2", load);

            JyDoc back = new JyDoc(doc.MakeJycFile("proj", "P1"));

            // Writing the JYC file and reading it back must rebuild the same load table.
            Assert.Equal(load, Tables.Flatten(back.MakeLoadTable()));
        }

        [Fact]
        public void WrongInputIsRefused()
        {
            DataTable table = Tables.JyTest();
            // Clone copies only the schema, so after Grade becomes int, ImportRow refills the rows
            // under the new type.
            DataTable wrongType = table.Clone();
            wrongType.Columns["Grade"].DataType = typeof(int);
            foreach (DataRow r in table.Rows) wrongType.ImportRow(r);
            // A wrongly typed column raises a plain Exception whose message starts with the text
            // below, not an argument exception.
            Exception e = Assert.Throws<Exception>(() => new JyDoc(wrongType));
            Assert.StartsWith("选中的记录集有错误或者类型不符", e.Message);

            byte[] jyc = new JyDoc(table).MakeJycFile();
            // Byte 6 lies inside the 8-byte magic, so the changed file is refused as not being a
            // JYC file.
            jyc[6] = (byte)'X';
            Assert.Contains("静载数据文件格式", Assert.Throws<Exception>(() => new JyDoc(jyc)).Message);
            // A two-byte array, too short for the magic, is refused with the same message.
            Assert.Contains("静载数据文件格式", Assert.Throws<Exception>(() => new JyDoc(new byte[] { 64, 82 })).Message);
        }

        [Fact]
        public void AnEditKeepsTheHigherIdWhicheverComesFirst()
        {
            DataTable table = Tables.JyTest(true);
            table.Rows[3]["U2"] = 1.5f;
            // The unedited reading gets Id 200 and the older edit below gets 100, so the edit sits
            // later in the table but has the lower Id.
            table.Rows[13]["Id"] = 200;
            // An older version of grade 2's second reading, read after the newer one.
            Tables.AddReading(table, 100, 2, 1, 2, 5, 600f, 4.25f, Tables.Start.AddMinutes(125));
            JyDoc doc = new JyDoc(table);

            // The Id-200 reading stands, so 4.2 stays in the load table rather than 4.25.
            Assert.Equal(4.2f, (float)doc.MakeLoadTable().Rows[1][3], 4);
            DataTable change = doc.MakeChangeTable();
            // The change table lists the lower Id first and the higher Id second. Id 200 has no up
            // channel 2 value, because only row 3 was given one.
            Assert.Equal(new object[] { 100, 200 }, new[] { change.Rows[0]["原始ID"], change.Rows[1]["原始ID"] });
            Assert.Equal(4.25f, change.Rows[0]["平均位移"]);
            Assert.Equal(DBNull.Value, change.Rows[1]["位移通道2↑"]);
            // IsModifyData is 1 here, where a reading is stored twice.
            Assert.Equal(1, doc.GetJyFileStatus().IsModifyData);
        }

        [Fact]
        public void DownChannelNeedsEveryValueUpChannelAnyAndGetsItsOwnColumns()
        {
            DataTable table = Tables.JyTest(true);
            // One missing value drops down channel 2 entirely.
            table.Rows[5]["S2"] = DBNull.Value;
            // One value is enough to keep up channel 2.
            table.Rows[3]["U2"] = 1.5f;
            JyDoc doc = new JyDoc(table);

            DataTable source = doc.MakeSourceTable();
            Assert.True(source.Columns.Contains("位移通道1↓"));
            Assert.False(source.Columns.Contains("位移通道2↓"));
            Assert.True(source.Columns.Contains("位移通道2↑"));
            Assert.False(source.Columns.Contains("位移通道1↑"));
            Assert.Equal(1.5f, source.Rows[3]["位移通道2↑"]);
            Assert.True(doc.IsIncludeUpChannel);

            doc.IsDrawUpChannel = true;
            doc.IsUp = true;
            DataTable gather = doc.MakeGatherTable();
            // With IsUp set, the settlement columns become uplift columns, and IsDrawUpChannel
            // adds the ↑ pair after them.
            Assert.Equal(new[] { "本级上拔", "累计上拔", "本级上拔↑", "累计上拔↑" }, new[] { gather.Columns[4].ColumnName,
                gather.Columns[5].ColumnName, gather.Columns[6].ColumnName, gather.Columns[7].ColumnName });
        }

        [Fact]
        public void UnloadingStartsAtTheFirstGradeThatIsNotLoading()
        {
            DataTable table = Tables.JyTest();
            // The last grade says "load" again, but it comes after unloading began.
            foreach (DataRow r in table.Select("Grade = 6")) r["LoadDirect"] = (byte)1;
            JyDoc doc = new JyDoc(table);

            // Grade 6 still counts as unloading: the load table keeps time plus five grades, and
            // the unload table time plus two.
            Assert.Equal(6, doc.MakeLoadTable().Columns.Count);
            Assert.Equal(3, doc.MakeUnloadTable().Columns.Count);
            Assert.Equal(Tables.Start.AddMinutes(300), doc.GetJyFileStatus().UnLoadTime);
        }

        [Theory]
        [InlineData(new float[] { 1, 2, 3, 4, 25 }, "4,1.00,21.00;", 0, "")]
        [InlineData(new float[] { 1, 2, 3, 4, 45 }, "4,1.00,41.00;", 1, "")]
        [InlineData(new float[] { 10, 20, 30, 40, 45 }, "", 0, "")]
        [InlineData(new float[] { 1, 2, 2, 10, 45 }, "3,0.00,8.00;", 1, "2,0.00;")]
        [InlineData(new float[] { 0.5f, -0.5f, 1, 2, 3 }, "", 0, "-1,-0.50;1,-1.00;")]
        public void FiveTimesRuleAndNegativeSettlement(float[] ends, string fiveS, short isFiveS, string negative)
        {
            DataTable table = Tables.JyDetail();
            for (int g = 0; g < ends.Length; g++)
            {
                // Grade g is read once, at minute 60, under 100·g kN, with ends[g] as its
                // settlement. Increments are the differences of successive ends, so {1, 2, 3, 4,
                // 25} gives 1, 1, 1, 21.
                Tables.AddReading(table, g + 1, g, 1, 1, 60, 100f * g, ends[g], Tables.Start.AddMinutes(60 * g));
            }
            JyDoc doc = new JyDoc(table);

            // A reported pair alone doesn't set IsFiveS: the 25 case reports 21 after 1 and stays
            // 0, while the 45 case reports 41 after 1 and gives 1. In {1, 2, 2, 10, 45}, grade 3
            // is reported with 0 before it and 8 at it.
            Assert.Equal(fiveS, doc.GetJyFileFiveS());
            JyFileStatus status = doc.GetJyFileStatus();
            Assert.Equal(isFiveS, status.IsFiveS);
            // A zero increment, like grade 2 in {1, 2, 2, 10, 45}, is listed among negative
            // settlements, yet IsNegativeS is 1 only when ends[1] is below zero.
            Assert.Equal(negative, doc.GetNegativeS());
            Assert.Equal(ends[1] < 0 ? 1 : 0, status.IsNegativeS);
            // No grade here unloads, so IsUnLoad is 0.
            Assert.Equal(0, status.IsUnLoad);
        }

        [Fact]
        public void GroundTestIgnoresIsUpAndConvertsOnce()
        {
            JyDoc doc = new JyDoc(Tables.JyTest());
            doc.IsUp = true;
            doc.BoardArea = 2f;
            doc.IsGroundTest = true;
            // Turning on the ground test clears IsUp, and IsUp can't be set again while the test
            // is on.
            Assert.False(doc.IsUp);
            doc.IsUp = true;
            Assert.False(doc.IsUp);
            Assert.True(doc.MakeGatherTable().Columns.Contains("累计沉降"));

            doc.IsGroundTest = true;
            doc.BoardArea = 0.001f;
            // Switching it on a second time converts nothing more, and the 0.001 area goes unused:
            // 600 is still 1200 / 2.
            Assert.Equal(600f, doc.MakeGatherTable().Rows[4]["荷载"]);
        }

        [Fact]
        public void RepeatedLoadGetsANumberedColumn()
        {
            DataTable load = Tables.JyGrades(new[] { 0, 5 }, new[] { 200f, 200f, 400f },
                new[] { new float?[] { 0.5f, 1.0f, 2.0f }, new float?[] { 0.7f, 1.2f, 2.5f } });

            // A null unload table is accepted.
            DataTable table = new JyDoc(load, (DataTable)null).MakeLoadTable();

            // A load already used as a column name gets the suffix (2).
            Assert.Equal(new[] { "时间", "200", "200(2)", "400" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName, table.Columns[3].ColumnName });
            Assert.Equal(1.2f, table.Rows[1]["200(2)"]);
        }

        [Fact]
        public void JycFileOfAnEmptyDocumentIsEmpty()
        {
            // A detail table with no rows, or an empty grade table, gives an empty byte array
            // rather than a header.
            Assert.Empty(new JyDoc(Tables.JyDetail()).MakeJycFile());
            Assert.Empty(new JyDoc(new DataTable(), (DataTable)null).MakeJycFile("proj"));
        }

        [Fact]
        public void SourceParametersWriteTheSourceBlock()
        {
            DataTable table = Tables.JyTest();
            // The same table is written without and with source parameters, and then with an edit
            // added.
            byte[] plain = new JyDoc(table, Tables.JyBasic("", false, 1f)).MakeJycFile();
            byte[] source = new JyDoc(table, Tables.JyBasic(Tables.SourceParam, false, 1f)).MakeJycFile();
            Tables.AddReading(table, 100, 2, 1, 2, 5, 600f, 4.25f, Tables.Start.AddMinutes(125));
            byte[] edited = new JyDoc(table, Tables.JyBasic(Tables.SourceParam, false, 1f)).MakeJycFile();

            // 42 readings of 144 bytes with their length, then the ROM block (16 + 4 + 512).
            Assert.Equal(plain.Length + 4 + 144 * 42 + 532, source.Length);
            // An edit adds three readings in a block of its own.
            Assert.Equal(source.Length + 4 + 144 * 3, edited.Length);
            string noUplift = Tables.SourceParam.Replace("<最大允许上拔量>0 mm</最大允许上拔量>", "");
            // Dropping the uplift tag from the parameters leaves the file length unchanged.
            Assert.Equal(source.Length, new JyDoc(Tables.JyTest(), Tables.JyBasic(noUplift, false, 1f)).MakeJycFile().Length);
            // The source head follows the 42 detail records: test method 行标慢速 (0), the counts
            // and the maximum load.
            int head = 8 + 508 + 4 + 4 + 120 * 42 + 4;
            Assert.Equal("S-2020", Encoding.ASCII.GetString(edited, head, 6));
            // The three edit readings appear as the third count, 3.
            Assert.Equal(new[] { 0, 42, 3, 1200, 10, 1 }, new[] { BitConverter.ToInt32(edited, head + 36), BitConverter.ToInt32(edited, head + 40),
                BitConverter.ToInt32(edited, head + 44), BitConverter.ToInt32(edited, head + 48), BitConverter.ToInt32(edited, head + 52), BitConverter.ToInt32(edited, head + 56) });
        }
    }
}
