/*
 * Builds the DataTables and rows that the document tests feed in, with fixed values so that
 * outputs can be compared exactly. All timestamps derive from Start. JyTest fills JyDetail from
 * the parallel Loads, Minutes and Bases arrays, and AddSection encodes nodes as binary. Round and
 * Flatten turn tables into text for comparison, and ImageSize reads back the dimensions of
 * rendered images.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;

namespace BelreRo.Tests
{
    /// <summary>
    /// Builds the input tables the way a caller does, with the column types the README lists.
    /// </summary>
    internal static class Tables
    {
        /// <summary>
        /// One fixed instant serves as the test, creation and sample time everywhere, and as the
        /// base that reading times are offset from, so repeated runs give identical output.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2020, 5, 6, 8, 0, 0);

        public static Size ImageSize(byte[] data)
        {
            // Decodes the bytes as an image. Size is a struct, so it is copied out before the
            // using block disposes the image.
            using (Image img = Image.FromStream(new MemoryStream(data)))
            {
                return img.Size;
            }
        }

        /// <summary>
        /// Floats rounded to 4 places, so that values read back compare equal.
        /// </summary>
        public static object[] Round(object[] row)
        {
            for (int i = 0; i < row.Length; i++)
            {
                // The float widens to double, is rounded, and is cast back. For example,
                // 0.30000001f becomes 0.3f. The array is changed in place and also returned.
                if (row[i] is float) row[i] = (float)Math.Round((float)row[i], 4);
            }
            return row;
        }

        /// <summary>
        /// A table's rows, one line each, cells joined by "|".
        /// </summary>
        public static string Flatten(DataTable t)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow r in t.Rows)
            {
                // string.Join calls ToString on each cell, so DBNull cells show as empty text
                // between the bars.
                sb.AppendLine(string.Join("|", Round(r.ItemArray)));
            }
            return sb.ToString();
        }

        #region DcDoc
        public static DataTable DcBasic(string machineId = "KS1001", string diameter = "Φ600", bool gps = true, bool highStrain = false)
        {
            DataTable t = new DataTable("DcBasic");
            t.Columns.Add("BasicInfoId", typeof(int));
            t.Columns.Add("MachineId", typeof(string));
            t.Columns.Add("SerialNo", typeof(string));
            t.Columns.Add("PileNo", typeof(string));
            t.Columns.Add("TestTime", typeof(DateTime));
            t.Columns.Add("PileLength", typeof(float));
            t.Columns.Add("PileDiameter", typeof(string));
            t.Columns.Add("PileVelocity", typeof(float));
            t.Columns.Add("ConcreteStrength", typeof(string));
            t.Columns.Add("GpsIsValid", typeof(byte));
            t.Columns.Add("GpsLongitude", typeof(double));
            t.Columns.Add("GpsLatitude", typeof(double));
            t.Columns.Add("ShangGangZheng", typeof(string));
            t.Columns.Add("CreateTime", typeof(DateTime));
            t.Columns.Add("CreaterName", typeof(string));
            // One row with id 7. The GPS flag becomes byte 1 or 0, and the coordinates are filled
            // either way.
            DataRow r = t.Rows.Add(7, machineId, "SN-01", "P12", Start, 12.5f, diameter, 4000f, "C30",
                (byte)(gps ? 1 : 0), 114.25, 30.5, "SG-9", Start, "tester");
            if (highStrain)
            {
                // These columns are added after the row already exists, so the row holds DBNull in
                // each one until it is set just below.
                t.Columns.Add("IsHighStrainTest", typeof(byte));
                string[] names = { "LengthUnderSensor", "HammerWeight", "HammerDropHeight", "SectionArea", "BottomArea", "Density", "SectionCircum", "Jc", "DepthIn", "Vs" };
                foreach (string name in names)
                {
                    t.Columns.Add(name, typeof(float));
                    r[name] = 1.5f;
                }
                r["IsHighStrainTest"] = (byte)1;
            }
            return t;
        }

        /// <summary>
        /// One channel a value of ids: 200 samples at 25 us, each 10 but sample 20 (210) and
        /// sample 40 (-190), so the mean is 10.
        /// </summary>
        public static DataTable DcChannels(byte signalType, params int[] ids)
        {
            DataTable t = new DataTable("DcChannels");
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("SampleInterval", typeof(float));
            t.Columns.Add("ChannelData", typeof(byte[]));
            t.Columns.Add("SignalType", typeof(byte));
            t.Columns.Add("SampleGain", typeof(short));
            t.Columns.Add("SampleTime", typeof(DateTime));
            t.Columns.Add("SensorSensitive", typeof(float));
            t.Columns.Add("FilterFrequency", typeof(short));
            foreach (int id in ids)
            {
                // 200 Int16 samples at 2 bytes each, written low byte first.
                byte[] data = new byte[400];
                for (int i = 0; i < 200; i++)
                {
                    short v = (short)(i == 20 ? 210 : (i == 40 ? -190 : 10));
                    // For -190, which is 0xFF42 as a 16-bit value, this stores 0x42 and then 0xFF.
                    data[2 * i] = (byte)(v & 0xff);
                    data[2 * i + 1] = (byte)((v >> 8) & 0xff);
                }
                // FilterFrequency is left DBNull. Gain is 2 and sensitivity 0.5, and all channels
                // share the same wave and signal type.
                t.Rows.Add(id, 25f, data, signalType, (short)2, Start, 0.5f, DBNull.Value);
            }
            return t;
        }

        public static DataTable DcResult(int channelId, float defect = 5f)
        {
            DataTable t = new DataTable("DcResult");
            t.Columns.Add("ChannelId", typeof(int));
            t.Columns.Add("ResultPileLength", typeof(float));
            t.Columns.Add("ResultVelocity", typeof(short));
            t.Columns.Add("PileDefect1", typeof(float));
            t.Columns.Add("PileDefect2", typeof(float));
            t.Columns.Add("PileDefect3", typeof(float));
            t.Columns.Add("PileGrade", typeof(byte));
            t.Columns.Add("Integrity", typeof(string));
            // A single result row tied to channelId. Only the first defect position varies, with
            // defect 2 and 3 fixed at 0, grade 2 and "II".
            t.Rows.Add(channelId, 12f, (short)4000, defect, 0f, 0f, (byte)2, "II");
            return t;
        }
        #endregion

        #region JyDoc
        public static DataTable JyDetail(bool withUp = false)
        {
            DataTable t = new DataTable("JyDetail");
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("SampleTime", typeof(DateTime));
            t.Columns.Add("LoadDirect", typeof(byte));
            t.Columns.Add("Grade", typeof(byte));
            t.Columns.Add("SampleCount", typeof(short));
            t.Columns.Add("TimeCount", typeof(short));
            t.Columns.Add("Loading", typeof(float));
            t.Columns.Add("RealLoading", typeof(float));
            t.Columns.Add("RealPress", typeof(float));
            // Twelve settlement gauge columns, S1 to S12. AddReading fills only S1 and S2, so S3
            // to S12 stay DBNull.
            for (int i = 1; i <= 12; i++) t.Columns.Add("S" + i, typeof(float));
            t.Columns.Add("SAverage", typeof(float));
            t.Columns.Add("CreateTime", typeof(DateTime));
            if (withUp)
            {
                // The optional U1 to U12 columns come after CreateTime, and no helper here fills
                // them.
                for (int i = 1; i <= 12; i++) t.Columns.Add("U" + i, typeof(float));
            }
            return t;
        }

        /// <summary>
        /// Adds one reading; S1 and S2 are average - 0.1 and average + 0.1.
        /// </summary>
        public static DataRow AddReading(DataTable t, int id, int grade, int direct, int count, int minutes, float load, float average, DateTime time)
        {
            DataRow r = t.NewRow();
            r["Id"] = id;
            r["SampleTime"] = time;
            r["LoadDirect"] = (byte)direct;
            r["Grade"] = (byte)grade;
            r["SampleCount"] = (short)count;
            r["TimeCount"] = (short)minutes;
            r["Loading"] = load;
            r["RealLoading"] = load;
            // RealPress is load / 100, so a load of 1200 gives 12.
            r["RealPress"] = load / 100f;
            r["S1"] = average - 0.1f;
            // The two gauges straddle the average by 0.1, so their mean equals SAverage up to
            // float rounding.
            r["S2"] = average + 0.1f;
            r["SAverage"] = average;
            r["CreateTime"] = time;
            t.Rows.Add(r);
            return r;
        }

        /// <summary>
        /// Seven grade loads climbing to 1200 and then unloading through 600 to 0. These arrays run
        /// in parallel with Bases.
        /// </summary>
        public static readonly float[] Loads = { 0f, 300f, 600f, 900f, 1200f, 600f, 0f };
        public static readonly int[] Minutes = { 0, 5, 15, 30, 45, 60 };
        /// <summary>
        /// The settlement that each grade starts from; a reading adds 0.1 for each sample taken.
        /// </summary>
        public static readonly float[] Bases = { 0f, 2f, 4f, 6f, 17f, 16f, 15f };

        /// <summary>
        /// Seven grades (five loading, two unloading), readings at minutes 0, 5, 15, 30, 45 and 60.
        /// </summary>
        public static DataTable JyTest(bool withUp = false)
        {
            DataTable t = JyDetail(withUp);
            int id = 0;
            for (int g = 0; g < Loads.Length; g++)
            {
                // Grades are spaced 60 minutes apart, so grade 2's reading at minute 30 is stamped
                // Start plus 150 minutes.
                DateTime gradeStart = Start.AddMinutes(60 * g);
                for (int k = 0; k < Minutes.Length; k++)
                {
                    // This produces ids 1 to 42, seven grades times six readings. Grades 0 to 4
                    // are loading (direction 1) and grades 5 and 6 are unloading (0). For example,
                    // grade 4's sixth reading has count 6 and average 17 + 0.6 = 17.6.
                    AddReading(t, ++id, g, g < 5 ? 1 : 0, k + 1, Minutes[k], Loads[g], Bases[g] + 0.1f * (k + 1), gradeStart.AddMinutes(Minutes[k]));
                }
            }
            return t;
        }

        public static DataRow JyBasic(string sourceParam, bool ground, float area)
        {
            DataTable t = new DataTable("JyBasic");
            t.Columns.Add("CreaterName", typeof(string));
            t.Columns.Add("MachineID", typeof(string));
            t.Columns.Add("SerialNo", typeof(string));
            t.Columns.Add("PileNo", typeof(string));
            t.Columns.Add("SourceParam", typeof(string));
            t.Columns.Add("IsGroundTest", typeof(byte));
            t.Columns.Add("BoardArea", typeof(float));
            // Returns the added row, which stays owned by its throwaway table. The ground flag
            // becomes byte 1 or 0.
            return t.Rows.Add("fenlerio", "JY-7", "S-2020", "P3", sourceParam, (byte)(ground ? 1 : 0), area);
        }

        /// <summary>
        /// A run of tagged values with no enclosing element. One of them is 1200 kN, matching the
        /// top entry in Loads.
        /// </summary>
        public const string SourceParam = "<试验方法>行标慢速</试验方法><最大预估荷载>1200 kN</最大预估荷载>" +
            "<预分级数>10</预分级数><首次加载等级>2</首次加载等级><千斤顶内径>320 mm</千斤顶内径><千斤顶数量>1</千斤顶数量>" +
            "<最大允许沉降量>40 mm</最大允许沉降量><最大允许上拔量>0 mm</最大允许上拔量><千斤顶率定编号>J-1</千斤顶率定编号>" +
            "<位移传感器编号>D1,D2</位移传感器编号><压力传感器编号>P-1</压力传感器编号>";

        /// <summary>
        /// A load or unload table: column 0 the minutes, one column a grade captioned "load (kN)".
        /// </summary>
        public static DataTable JyGrades(int[] minutes, float[] loads, float?[][] cells)
        {
            DataTable t = new DataTable();
            t.Columns.Add("时间", typeof(int));
            for (int i = 0; i < loads.Length; i++)
            {
                // Columns are named G0, G1 and so on. Their captions carry the load, so 300f gives
                // "300 (kN)".
                t.Columns.Add("G" + i, typeof(float)).Caption = loads[i] + " (kN)";
            }
            for (int j = 0; j < minutes.Length; j++)
            {
                DataRow r = t.NewRow();
                r[0] = minutes[j];
                for (int i = 0; i < loads.Length; i++)
                {
                    // cells is indexed [minute row][grade] and needs at least loads.Length entries
                    // per row. A null leaves the cell as DBNull.
                    if (cells[j][i].HasValue) r[i + 1] = cells[j][i].Value;
                }
                t.Rows.Add(r);
            }
            return t;
        }
        #endregion

        #region KsDoc
        /// <summary>
        /// Realpress 0..4 with settlement 0.1x² + 0.2x, press 0, 10, 20 ... .
        /// </summary>
        public static DataTable KsGrades()
        {
            DataTable t = new DataTable("KsGrades");
            t.Columns.Add("Press", typeof(float));
            t.Columns.Add("OilPress", typeof(float));
            t.Columns.Add("RealPress", typeof(float));
            t.Columns.Add("S1", typeof(float));
            t.Columns.Add("S2", typeof(float));
            t.Columns.Add("SAverage", typeof(float));
            t.Columns.Add("Grade", typeof(byte));
            for (int i = 0; i < 5; i++)
            {
                float s = 0.1f * i * i + 0.2f * i;
                // For example, i = 3 gives press and real press 3, oil press 30, and settlement
                // 0.9 + 0.6 = 1.5 in all three settlement columns.
                t.Rows.Add(i * 1f, i * 10f, i * 1f, s, s, s, (byte)i);
            }
            return t;
        }

        /// <summary>
        /// The same curve as KsGrades as records: each grade has a stale reading too (RecordId
        /// lower, settlement 9), after the one that stands in even grades and before it in odd.
        /// </summary>
        public static DataTable KsRecords()
        {
            DataTable t = new DataTable("KsRecords");
            t.Columns.Add("OilPress", typeof(float));
            t.Columns.Add("RealPres", typeof(float));
            t.Columns.Add("Press", typeof(float));
            t.Columns.Add("S1", typeof(float));
            t.Columns.Add("S2", typeof(float));
            t.Columns.Add("SAverage", typeof(float));
            t.Columns.Add("Grade", typeof(byte));
            t.Columns.Add("RecordId", typeof(int));
            t.Columns.Add("SampleCount", typeof(short));
            t.Columns.Add("SampleTime", typeof(DateTime));
            for (int i = 0; i < 5; i++)
            {
                float s = 0.1f * i * i + 0.2f * i;
                // For odd grades the stale row comes first. For grade 1 that means RecordId 3 with
                // settlement 9, then RecordId 4 with 0.3.
                if (i % 2 == 1) t.Rows.Add(i * 10f, i * 1f, i * 1f, 9f, 9f, 9f, (byte)i, 2 * i + 1, (short)1, Start.AddMinutes(i));
                // The row that counts always has the higher RecordId, 2i + 2, and SampleCount 2,
                // against the stale row's 2i + 1 and 1. So a reader that takes just the first or
                // the last row per grade gets 9 for one parity.
                t.Rows.Add(i * 10f, i * 1f, i * 1f, s, s, s, (byte)i, 2 * i + 2, (short)2, Start.AddMinutes(i));
                // For even grades the stale row comes last. Grade 2 gives RecordId 6 with 0.8,
                // then 5 with 9, for ten rows in all.
                if (i % 2 == 0) t.Rows.Add(i * 10f, i * 1f, i * 1f, 9f, 9f, 9f, (byte)i, 2 * i + 1, (short)1, Start.AddMinutes(i));
            }
            return t;
        }

        public static DataRow KsBasic(int kdjReal)
        {
            DataTable t = new DataTable("KsBasic");
            t.Columns.Add("KdjReal", typeof(int));
            // A one-column row holding only KdjReal, returned from its own table.
            return t.Rows.Add(kdjReal);
        }
        #endregion

        #region SbDoc
        public static DataTable SbBasic(string diameter = "Φ800")
        {
            DataTable t = new DataTable("SbBasic");
            t.Columns.Add("BasicInfoId", typeof(int));
            t.Columns.Add("MachineId", typeof(string));
            t.Columns.Add("SerialNo", typeof(string));
            t.Columns.Add("PileNo", typeof(string));
            t.Columns.Add("TestTime", typeof(DateTime));
            t.Columns.Add("PileLength", typeof(float));
            t.Columns.Add("PileDiameter", typeof(string));
            t.Columns.Add("ConcreteStrength", typeof(string));
            t.Columns.Add("TubeCount", typeof(byte));
            t.Columns.Add("SectionCount", typeof(byte));
            t.Columns.Add("Step", typeof(short));
            t.Columns.Add("Angle", typeof(short));
            t.Columns.Add("GpsIsValid", typeof(byte));
            t.Columns.Add("GpsLongitude", typeof(double));
            t.Columns.Add("GpsLatitude", typeof(double));
            t.Columns.Add("ShangGangZheng", typeof(string));
            t.Columns.Add("CreateTime", typeof(DateTime));
            t.Columns.Add("CreaterName", typeof(string));
            // Three tubes, one section and a step of 250. ConcreteStrength and ShangGangZheng are
            // DBNull, and GPS is marked invalid with zero coordinates.
            t.Rows.Add(9, "SB-1", "SN-9", "P9", Start, 10.5f, diameter, DBNull.Value, (byte)3, (byte)1,
                (short)250, (short)0, (byte)0, 0.0, 0.0, DBNull.Value, Start, "tester");
            return t;
        }

        public static DataTable SbSections()
        {
            DataTable t = new DataTable("SbSections");
            // DataVersion comes first, and AddSection sets it per row so that the version checks
            // can be exercised.
            t.Columns.Add("DataVersion", typeof(byte));
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("SectionName", typeof(string));
            t.Columns.Add("TestMode", typeof(byte));
            t.Columns.Add("TubeDistance", typeof(short));
            t.Columns.Add("Step", typeof(short));
            t.Columns.Add("ZeroTime", typeof(float));
            t.Columns.Add("SampleInterval", typeof(float));
            t.Columns.Add("SampleLength", typeof(short));
            t.Columns.Add("NodesCount", typeof(short));
            t.Columns.Add("SectionData", typeof(byte[]));
            return t;
        }

        /// <summary>
        /// Adds a section of 512 samples a node, one node a depth, with the wave a sine of
        /// amplitude 50 from sample 30 on.
        /// </summary>
        public static void AddSection(DataTable t, byte version, string name, byte mode, params int[] depths)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            for (int n = 0; n < depths.Length; n++)
            {
                // Each node is an Int32 depth, five floats and 512 signed bytes, 536 bytes in all,
                // written little-endian by BinaryWriter.
                w.Write(depths[n]);
                // EllipsisTime and FirstPeakTime rise with the node index n, so nodes at the same
                // depth can still be told apart in the output.
                w.Write(2f + n);        // EllipsisTime
                w.Write(100f);          // Gain
                w.Write(120f + n);      // FirstPeakTime
                w.Write(60f);           // FirstPeakValue (dB)
                w.Write(35f);           // Frequency
                for (int i = 0; i < 512; i++)
                {
                    // Samples before 30 are 0. After that the sine, at most 50 in size, is cut
                    // toward zero to fit an sbyte.
                    w.Write((sbyte)(i < 30 ? 0 : 50 * Math.Sin(i / 4.0)));
                }
            }
            // Ids run 1, 2, 3 in the order sections are added. NodesCount matches the number of
            // depths written, and SampleLength matches the 512 bytes per node.
            t.Rows.Add(version, t.Rows.Count + 1, name, mode, (short)600, (short)250, 4f, 2f, (short)512, (short)depths.Length, ms.ToArray());
        }
        #endregion
    }
}
