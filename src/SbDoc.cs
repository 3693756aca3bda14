/*
 * Turns one pile test record into in-memory section and node objects, and from them produces
 * images, JSON and a binary export. The record arrives as a basic-info row plus one row per
 * section, each holding a packed binary blob of measuring points. A constructor validates the
 * tables and calls CreateSbDoc, which fills the read-only properties and the private Section
 * array; the later methods only read that array. MakeWaveTrain and MakeWaveStriograph size a
 * bitmap from the matching size properties and draw with the same left and top margins, so the
 * size formulas and the drawing code must stay in step. ToJson and MakeSbeFile write the same data
 * as text and as a length-prefixed binary layout.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;

namespace BelreRo
{
    /// <summary>
    /// SbDoc数据
    /// </summary>
    public class SbDoc
    {
        #region 属性
        /// <summary>
        /// Pixel margins shared by the size properties and every drawing method: the left gap holds
        /// the right-aligned depth labels and the top gap holds the line drawn by DrawPileInfo.
        /// </summary>
        private int _leftGap = 64;
        private int _topGap = 24;
        /// <summary>
        /// 基本信息Id
        /// </summary>
        public int BasicInfoId { get; private set; }
        /// <summary>
        /// 仪器机身编号
        /// </summary>
        public string MachineId { get; private set; }
        /// <summary>
        /// 检测编号
        /// </summary>
        public string SerialNo { get; private set; }
        /// <summary>
        /// 桩号
        /// </summary>
        public string PileNo { get; private set; }
        /// <summary>
        /// 测试时间
        /// </summary>
        public DateTime TestTime { get; private set; }
        /// <summary>
        /// 桩长
        /// </summary>
        public float PileLength { get; private set; }
        /// <summary>
        /// 桩径
        /// </summary>
        public string PileDiameter { get; private set; }
        /// <summary>
        /// 桩身混凝土强度等级
        /// </summary>
        public string ConcreteStrength { get; private set; }
        /// <summary>
        /// 测管数
        /// </summary>
        public byte TubeCount { get; private set; }
        /// <summary>
        /// 剖面数量
        /// </summary>
        public byte SectionCount { get; private set; }
        /// <summary>
        /// 测点间隔(0.5cm)
        /// </summary>
        public short Step { get; private set; }
        /// <summary>
        /// 测试夹角
        /// </summary>
        public short Angle { get; private set; }
        /// <summary>
        /// 测量时是否有GPS数据，0无效，1有效
        /// </summary>
        public bool GpsIsValid { get; private set; }
        /// <summary>
        /// GPS经度
        /// </summary>
        public double GpsLongitude { get; private set; }
        /// <summary>
        /// GPS纬度
        /// </summary>
        public double GpsLatitude { get; private set; }
        /// <summary>
        /// 上下行正方向描述
        /// </summary>
        public string ShangGangZheng { get; private set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; private set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreaterName { get; private set; }
        /// <summary>
        /// 深度缩放比例
        /// </summary>
        public float DepthRatio { get; set; }
        /// <summary>
        /// 节点数据缩放比例
        /// </summary>
        public float NodeValueRatio { get; set; }
        /// <summary>
        /// 获取波列图宽度
        /// </summary>
        public int[] WaveTrainWidth
        {
            get
            {
                // Each section gets its own width: one pixel column per waveform sample plus the
                // left margin, so SampleLength 1024 gives 1088 pixels.
                int[] ret = new int[Section.Length];
                for (int i = 0; i < ret.Length; i++)
                {
                    ret[i] = Section[i].SampleLength + _leftGap;
                }
                return ret;
            }
        }
        /// <summary>
        /// 获取波列图高度
        /// </summary>
        public int[] WaveTrainHeight
        {
            get
            {
                int[] ret = new int[Section.Length];
                for (int i = 0; i < ret.Length; i++)
                {
                    // Rows are placed at (Depth + Step) * DepthRatio below the top gap, and the
                    // height adds one more Step below the deepest row for the trace to swing into.
                    // With MaxDepth 20000, Step 100 and DepthRatio 0.1 the height is (20000 + 200)
                    // * 0.1 + 24 + 1 = 2045.
                    ret[i] = (int)((Section[i].MaxDepth + Section[i].Step * 2f) * DepthRatio + _topGap + 1f);
                }
                return ret;
            }
        }
        /// <summary>
        /// 获取波形拉平二维图宽度
        /// </summary>
        public int[] WaveStriographWidth
        {
            get
            {
                int[] ret = new int[Section.Length];
                for (int i = 0; i < ret.Length; i++)
                {
                    // Same width rule as the wave train, since both draw one column per sample
                    // after the left gap.
                    ret[i] = Section[i].SampleLength + _leftGap;
                }
                return ret;
            }
        }
        /// <summary>
        /// 获取波形拉平二维图高度
        /// </summary>
        public int[] WaveStriographHeight
        {
            get
            {
                int[] ret = new int[Section.Length];
                for (int i = 0; i < ret.Length; i++)
                {
                    // The striograph uses a fixed 50 depth units per pixel row with integer
                    // division, and adds one Step so the last node's band fits; MaxDepth 20000 and
                    // Step 100 give 20100 / 50 + 24 + 8 = 434.
                    ret[i] = (Section[i].MaxDepth + Section[i].Step) / 50 + _topGap + 8;
                }
                return ret;
            }
        }
        /// <summary>
        /// 剖面
        /// </summary>
        private SectionData[] Section { get; set; }
        #endregion

        #region 构造
        /// <summary>
        /// Private, so an instance can only be built through the constructors that load data.
        /// </summary>
        private SbDoc()
        {
        }

        /// <summary>
        /// 从DataSet创建SbDoc类的实例
        /// </summary>
        /// <param name="ds">包含基本信息表和剖面数据表</param>
        /// <exception cref="ArgumentNullException">
        /// ds为 null。
        /// </exception>
        public SbDoc(DataSet ds)
        {
            if (ds == null)
                throw new ArgumentNullException("ds");
            // Only the first two tables are used: table 0 as basic info and table 1 as the section
            // rows.
            if (ds.Tables == null || ds.Tables.Count < 2)
                throw new ArgumentException("DataSet中至少需要包含两个DataTable", "ds.Tables");
            this.CreateSbDoc(ds.Tables[0], ds.Tables[1]);
        }

        /// <summary>
        /// 从DataTable创建SbDoc类的实例
        /// </summary>
        /// <param name="basicInfo">基本信息，包含一行数据</param>
        /// <param name="sectionData">剖面数据</param>
        /// <exception cref="ArgumentNullException">
        /// basicInfo 或 sectionData 为 null。
        /// </exception>
        public SbDoc(DataTable basicInfo, DataTable sectionData)
        {
            if (basicInfo == null)
                throw new ArgumentNullException("basicInfo");
            if (sectionData == null)
                throw new ArgumentNullException("sectionData");
            this.CreateSbDoc(basicInfo, sectionData);
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 制作指定剖面波列图
        /// </summary>
        /// <param name="index">剖面的索引</param>
        /// <returns>返回GIF图像字节数组</returns>
        public byte[] MakeWaveTrain(int index)
        {
            // index must be a valid position in the section array. The width and height arrays are
            // rebuilt on each property access, with one entry per section.
            using (Bitmap bmp = new Bitmap(WaveTrainWidth[index], WaveTrainHeight[index]))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        this.DrawWaveTrain(g, index);
                        // The image is saved as GIF, so its colors are reduced to a palette; the
                        // striograph below is saved as PNG.
                        bmp.Save(ms, ImageFormat.Gif);
                        return ms.ToArray();
                    }
                }
            }
        }
        /// <summary>
        /// 制作指定剖面二维图
        /// </summary>
        /// <param name="index">剖面的索引</param>
        /// <returns>返回PNG图像字节数组</returns>
        public byte[] MakeWaveStriograph(int index)
        {
            using (Bitmap bmp = new Bitmap(WaveStriographWidth[index], WaveStriographHeight[index]))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        this.DrawWaveStriograph(g, index);
                        bmp.Save(ms, ImageFormat.Png);
                        return ms.ToArray();
                    }
                }
            }
        }


        /// <summary>
        /// 返回Json格式字符串
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            StringBuilder sb = new StringBuilder(8192);
            sb.Append("{");
            // This builds JSON text by hand. Strings are escaped as JavaScript strings, dates use a
            // fixed pattern, and floats use fixed decimals in the invariant culture.
            sb.AppendFormat(inv, "\"BasicInfoId\":{0},\"MachineId\":\"{1}\",\"SerialNo\":\"{2}\",\"PileNo\":\"{3}\",\"TestTime\":\"{4}\",\"PileLength\":{5:F2},\"PileDiameter\":\"{6}\",\"ConcreteStrength\":\"{7}\",",
                BasicInfoId, HttpUtility.JavaScriptStringEncode(MachineId), HttpUtility.JavaScriptStringEncode(SerialNo), HttpUtility.JavaScriptStringEncode(PileNo),
                TestTime.ToString("yyyy-MM-dd HH:mm:ss", inv), PileLength, HttpUtility.JavaScriptStringEncode(PileDiameter), HttpUtility.JavaScriptStringEncode(ConcreteStrength));
            sb.AppendFormat(inv, "\"TubeCount\":{0},\"SectionCount\":{1},\"Step\":{2},\"Angle\":{3},\"GpsIsValid\":{4},\"GpsLongitude\":{5:F6},\"GpsLatitude\":{6:F6},\"ShangGangZheng\":\"{7}\",",
                TubeCount, SectionCount, Step, Angle,
                GpsIsValid.ToString().ToLower(), GpsLongitude, GpsLatitude, HttpUtility.JavaScriptStringEncode(ShangGangZheng));
            // This call has no culture argument, but it formats only strings that already have a
            // fixed pattern or are escaped.
            sb.AppendFormat("\"CreateTime\":\"{0}\",\"CreaterName\":\"{1}\",",
                CreateTime.ToString("yyyy-MM-dd HH:mm:ss", inv), HttpUtility.JavaScriptStringEncode(CreaterName));
            sb.Append("\"Section\":[");
            for (int i = 0; i < Section.Length; i++)
            {
                // Each section becomes one object; a comma goes before every object except the
                // first.
                sb.Append(i == 0 ? "{" : ",{");
                sb.AppendFormat(inv, "\"Id\":{0},\"SectionName\":\"{1}\",\"TestMode\":\"{2}\",\"TubeDistance\":{3},\"Step\":{4},\"ZeroTime\":{5:F2},\"SampleInterval\":{6:F2},\"SampleLength\":{7},",
                    Section[i].Id, HttpUtility.JavaScriptStringEncode(Section[i].SectionName), Section[i].TestMode, Section[i].TubeDistance,
                    Section[i].Step, Section[i].ZeroTime, Section[i].SampleInterval, Section[i].SampleLength);
                sb.AppendFormat(inv, "\"XcHeight\":{0},", Section[i].XcHeight);
                // A SortedList keyed by depth orders the arrays by ascending depth and keeps only
                // the last node seen for a repeated depth. For example, depths 3000, 1000, 3000
                // give two entries: 1000, then the second 3000.
                SortedList<int, NodeData> sl = new SortedList<int, NodeData>(Section[i].Nodes.Length);
                foreach (NodeData fnd in Section[i].Nodes)
                {
                    sl[fnd.Depth] = fnd;
                }
                sb.Append("\"Depth\":[");
                // b marks the first element so commas go only between values. It is reset for each
                // of the three parallel arrays, which share one order and one length.
                bool b = true;
                foreach (KeyValuePair<int, NodeData> pair in sl)
                {
                    if (!b) sb.Append(",");
                    else b = false;
                    sb.Append(pair.Value.Depth.ToString(inv));
                }
                sb.Append("],");
                sb.Append("\"PeakValue\":[");
                b = true;
                foreach (KeyValuePair<int, NodeData> pair in sl)
                {
                    if (!b) sb.Append(",");
                    else b = false;
                    // Peak values and peak times are written with one decimal place.
                    sb.Append(pair.Value.FirstPeakValue.ToString("F1", inv));
                }
                sb.Append("],");
                sb.Append("\"PeakTime\":[");
                b = true;
                foreach (KeyValuePair<int, NodeData> pair in sl)
                {
                    if (!b) sb.Append(",");
                    else b = false;
                    sb.Append(pair.Value.FirstPeakTime.ToString("F1", inv));
                }
                sb.Append("]}");
            }
            sb.Append("]}");
            return sb.ToString();
        }
        /// <summary>
        /// 生成超对建标文件内容
        /// </summary>
        /// <returns></returns>
        public byte[] MakeSbeFile()
        {
            // Gain steps used to turn a node's Gain into an index in the export. The index is the
            // first step at or above the gain, and it stops at the last entry.
            int[] GainData ={ 1, 2, 4, 8, 10, 20, 40, 80, 100, 200, 400, 800, 1000, 2000, 4000, 8000 };
            using (MemoryStream ms = new MemoryStream(4096))
            {
                using (BinaryWriter w = new BinaryWriter(ms))
                {
                    //写入格式标识
                    w.Write(Encoding.GetEncoding("gb2312").GetBytes("RS-ST01E"));
                    //写入格式版本
                    w.Write((short)0);
                    //写入参数类型标识
                    w.Write((byte)3);
                    // The order of these fields is part of the file layout. Each string is a
                    // 4-byte length plus GB2312 bytes, and an empty field is still written, as
                    // length 0.
                    WriteString(SerialNo, w);
                    WriteString(ShangGangZheng, w);
                    WriteString(MachineId, w);
                    WriteString(PileNo, w);
                    WriteString(TestTime.ToString("yyyy-MM-dd HH:mm:ss"), w);
                    WriteString("", w);
                    WriteString(ConcreteStrength, w);
                    // GpsIsValid is written as one byte, and the two coordinates as 8-byte
                    // doubles.
                    w.Write(GpsIsValid);
                    w.Write(GpsLongitude);
                    w.Write(GpsLatitude);
                    //整理桩径
                    string[] arrPd = PileDiameter.Split(new char[] { 'Φ', '×' });
                    int pd = 0;
                    int sidelen = 0;
                    byte isquare = 0;
                    int.TryParse(arrPd[0], out pd);
                    if (arrPd.Length >= 2)
                    {
                        int.TryParse(arrPd[1], out sidelen);
                    }
                    if (pd == 0 || sidelen == 0) isquare = 0;
                    else isquare = 1;
                    pd = pd > sidelen ? pd : sidelen;
                    w.Write(pd);
                    //写入桩长
                    w.Write((int)(PileLength * 1000 + 0.001));
                    //写入额定桩长场地长度
                    w.Write((int)(PileLength * 1000 + 0.001));
                    //写入实测桩长场地长度
                    w.Write((int)0);
                    //写入测管数
                    w.Write(TubeCount);
                    //写入测试夹角
                    w.Write((int)Angle);
                    //写入是否为方桩
                    w.Write(isquare);
                    //写入当前测试参数-采点间隔
                    w.Write((byte)(Step * 2 / 25));
                    // Only the first section's zero-time correction goes in the header;
                    // CreateSbDoc throws on an empty section table, so a section is always
                    // present.
                    w.Write(Section[0].ZeroTime);
                    //其他信息及测点数据
                    w.Write(Section.Length);//写入测试剖面/点数量
                    w.Write((byte)20);//写入测管直径，长度
                    w.Write(0.0f);
                    w.Write(0.0f);
                    string[] modename = new string[] { "水平同步", "斜同步", "扇形测量" };
                    for (int i = 0; i < Section.Length; i++)
                    {
                        SectionData sec = Section[i];
                        // CreateSbDoc throws on any other version, so for loaded data every
                        // section is written and the count written above matches.
                        if (sec.DataVersion != 1) continue;
                        WriteString(sec.SectionName, w);
                        byte j = 0;
                        // j ends as the position of the matching mode name, or 3 when none of the
                        // three names matches, for example a section whose mode is 复测1 or 未知.
                        for (j = 0; j < modename.Length; j++)
                        {
                            if (sec.TestMode.CompareTo(modename[j]) == 0) break;
                        }
                        w.Write(j);//写入测试模式
                        w.Write(sec.XcHeight);
                        // The start depth and the direction flag below read Nodes[0], so each
                        // section needs at least one node here.
                        w.Write(sec.Nodes[0].Depth);//写入起始深度
                        w.Write(sec.TubeDistance);
                        w.Write(sec.SampleInterval);
                        // Maps the sample count to an index: 512 gives 0, 1024 gives 1, and 2048
                        // or more gives 2. Below 512 the result is -1, which becomes 255 as a byte
                        // and is then capped to 2.
                        byte lengthIndex = (byte)(sec.SampleLength / 512 - 1);
                        lengthIndex = lengthIndex < 2 ? lengthIndex : (byte)2;
                        w.Write(lengthIndex);
                        w.Write((byte)(sec.Step * 2 / 25));
                        // Flag 1 when the depth does not increase from the first node to the last
                        // (including a single node), and 0 when it increases.
                        w.Write(sec.Nodes[0].Depth >= sec.Nodes[sec.Nodes.Length - 1].Depth ? (byte)1 : (byte)0);
                        w.Write(sec.Nodes.Length);
                        for (int j2 = 0; j2 < sec.Nodes.Length; j2++)
                        {
                            NodeData nd = sec.Nodes[j2];
                            //写入测点编号
                            byte[] numStr = Encoding.GetEncoding("gb2312").GetBytes((j2 + 1).ToString());
                            w.Write(numStr);
                            w.Write(new byte[8 - numStr.Length]);//补足总长度
                            w.Write(sec.SampleInterval);
                            // The per-node length index uses the node's own sample count, with the
                            // same mapping and cap as the section.
                            lengthIndex = (byte)(nd.Data.Length / 512 - 1);
                            lengthIndex = lengthIndex < 2 ? lengthIndex : (byte)2;
                            w.Write(lengthIndex);
                            w.Write(nd.EllipsisTime);
                            w.Write(1);//测点平均次数
                            w.Write((byte)0);//跳波信号识别
                            byte gainindex = 0;
                            // Gain index search: Gain 30 stops at index 6 (value 40), Gain 8 at
                            // index 3, and Gain 9000 runs out at index 15.
                            for (gainindex = 0; gainindex < GainData.Length - 1; gainindex++)
                            {
                                if (GainData[gainindex] >= nd.Gain) break;
                            }
                            w.Write(gainindex);//接收增益
                            w.Write(0);//超声脉冲宽度，无用字段
                            w.Write(nd.FirstPeakTime);
                            // FirstPeakValue is treated as decibels and turned into a linear
                            // amplitude divided by 1000: 60 gives 10^3 / 1000 = 1.0, and 0 gives
                            // 0.001.
                            w.Write((float)(Math.Pow(10, nd.FirstPeakValue / 20.0) / 1000.0));
                            w.Write(nd.Frequency);
                            w.Write((int)sec.TubeDistance);
                            w.Write(nd.Depth);
                            // Samples are stored as bytes in two's complement, so -1 becomes 255
                            // and 127 stays 127.
                            byte[] data = new byte[nd.Data.Length];
                            for (int m = 0; m < data.Length; m++)
                            {
                                data[m] = nd.Data[m] >= 0 ? (byte)nd.Data[m] : (byte)(256 + nd.Data[m]);
                            }
                            w.Write(data);
                        }
                    }
                    // Trimming the capacity to the written length drops unused buffer space.
                    // ToArray below still works after the writer has closed the stream.
                    ms.Capacity = (int)ms.Length;
                }
                return ms.ToArray();
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 用DataTable数据生成SbDoc数据
        /// </summary>
        /// <param name="basicInfo">基本信息，包含一行数据</param>
        /// <param name="sectionData">剖面数据</param>
        /// <exception cref="ArgumentNullException">
        /// basicInfo 或 sectionData 中没有数据行。
        /// </exception>
        private void CreateSbDoc(DataTable basicInfo, DataTable sectionData)
        {
            // Empty tables are rejected with ArgumentNullException, naming the Rows collection.
            if (basicInfo.Rows == null || basicInfo.Rows.Count == 0)
                throw new ArgumentNullException("basicInfo.Rows");
            if (sectionData.Rows == null || sectionData.Rows.Count == 0)
                throw new ArgumentNullException("sectionData.Rows");
            //缩放参数
            this.DepthRatio = 0.1f;
            this.NodeValueRatio = 0.5f;
            //解析基本信息
            DataRow dr = basicInfo.Rows[0];
            // Each unboxing cast needs the column to hold exactly that type, such as int for
            // BasicInfoId or byte for TubeCount, so a DBNull or another type throws
            // InvalidCastException. Only the three nullable text columns are read with an IsNull
            // check.
            this.BasicInfoId = (int)dr["BasicInfoId"];
            this.MachineId = (string)dr["MachineId"];
            this.SerialNo = (string)dr["SerialNo"];
            this.PileNo = (string)dr["PileNo"];
            this.TestTime = (DateTime)dr["TestTime"];
            this.PileLength = (float)dr["PileLength"];
            this.PileDiameter = (dr.IsNull("PileDiameter") ? "" : (string)dr["PileDiameter"]);
            this.ConcreteStrength = (dr.IsNull("ConcreteStrength") ? "" : (string)dr["ConcreteStrength"]);
            this.TubeCount = (byte)dr["TubeCount"];
            this.SectionCount = (byte)dr["SectionCount"];
            this.Step = (short)dr["Step"];
            this.Angle = (short)dr["Angle"];
            // GpsIsValid is stored as a byte, and any nonzero value counts as valid.
            this.GpsIsValid = (byte)dr["GpsIsValid"] != 0;
            this.GpsLongitude = (double)dr["GpsLongitude"];
            this.GpsLatitude = (double)dr["GpsLatitude"];
            this.ShangGangZheng = dr.IsNull("ShangGangZheng") ? "" : (string)dr["ShangGangZheng"];
            this.CreateTime = (DateTime)dr["CreateTime"];
            this.CreaterName = (string)dr["CreaterName"];
            //解析剖面数据
            this.Section = new SectionData[sectionData.Rows.Count];
            string[] aryMode = new string[] { "水平同步", "斜同步", "扇形测量", "未知", "复测1", "复测2" };
            for (int i = 0; i < Section.Length; i++)
            {
                dr = sectionData.Rows[i];
                SectionData item = new SectionData();
                item.DataVersion = (byte)dr["DataVersion"];
                // Only format version 1 is understood; any other version stops loading the whole
                // document.
                if (item.DataVersion != 1)
                    throw new Exception("不能识别测点数据格式。");
                item.Id = (int)dr["Id"];
                // Mode 1 adds an X suffix to the section name. The mode number picks a name from
                // aryMode, and numbers 6 and above map to 未知.
                item.SectionName = (string)dr["SectionName"] + ((byte)dr["TestMode"] == 1 ? "X" : "");
                item.TestMode = (byte)dr["TestMode"] < aryMode.Length ? aryMode[(byte)dr["TestMode"]] : "未知";
                item.TubeDistance = (short)dr["TubeDistance"];
                item.Step = (short)dr["Step"];
                item.ZeroTime = (float)dr["ZeroTime"];
                item.SampleInterval = (float)dr["SampleInterval"];
                item.SampleLength = (short)dr["SampleLength"];
                item.NodesCount = (short)dr["NodesCount"];
                // The running extremes start at neutral values. If a section has no nodes,
                // MinEllipsisTime stays float.MaxValue and MaxValue and MaxDepth stay 0.
                item.MaxValue = 0;
                item.MaxDepth = 0;
                item.MinEllipsisTime = float.MaxValue;
                // XcHeight may be missing, null or of another type; any failure while reading it
                // leaves 0.
                try
                {
                    item.XcHeight = (int)dr["XcHeight"];
                }
                catch
                {
                    item.XcHeight = 0;
                }
                byte[] data = (byte[])dr["SectionData"];
                switch (item.DataVersion)
                {
                    case 1:
                        item.Nodes = new NodeData[item.NodesCount];
                        // pos is passed by reference, so each NodeData reads its own record and
                        // moves the cursor to the next. Each record is 24 header bytes plus
                        // SampleLength sample bytes, so 1024 samples make 1048 bytes per node.
                        int pos = 0;
                        for (int j = 0; j < item.NodesCount; j++)
                        {
                            item.Nodes[j] = new NodeData(data, item.SampleLength, ref pos);
                            // The section maxima feed the amplitude scaling and the image heights;
                            // the minimum emission time is the reference for horizontal shifting
                            // in both drawings.
                            if (item.MaxValue < item.Nodes[j].MaxValue)
                            {
                                item.MaxValue = item.Nodes[j].MaxValue;
                            }
                            if (item.MaxDepth < item.Nodes[j].Depth)
                            {
                                item.MaxDepth = item.Nodes[j].Depth;
                            }
                            if (item.MinEllipsisTime > item.Nodes[j].EllipsisTime)
                            {
                                item.MinEllipsisTime = item.Nodes[j].EllipsisTime;
                            }
                        }
                        break;
                    default:
                        break;
                }
                this.Section[i] = item;
            }
        }
        /// <summary>
        /// 绘制波列
        /// </summary>
        /// <param name="g"></param>
        /// <param name="index"></param>
        private void DrawWaveTrain(Graphics g, int index)
        {
            Pen penColor = new Pen(Color.Green, 2);
            Pen penBlack = new Pen(Color.Black, 0);
            Font font = new Font("Microsoft Sans Serif", 12, GraphicsUnit.Pixel);
            SolidBrush brush = new SolidBrush(Color.DarkBlue);
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Far;
            stringFormat.LineAlignment = StringAlignment.Center;
            SectionData data = this.Section[index];
            // Scales samples so the section's largest magnitude reaches Step * DepthRatio * (0.5 +
            // NodeValueRatio) pixels from the row line. With Step 100, DepthRatio 0.1,
            // NodeValueRatio 0.5 and MaxValue 100, ratio is 0.1, so a peak of 100 rises 10 pixels,
            // one row spacing. A section of all zeros gets 0 and draws flat lines.
            float ratio = data.MaxValue > 0 ? data.Step * this.DepthRatio * (0.5f + this.NodeValueRatio) / data.MaxValue : 0;
            g.Clear(Color.White);
            DrawPileInfo(g, index);
            for (int i = 0; i < data.NodesCount; i++)
            {
                NodeData node = data.Nodes[i];
                // Row baseline for this node; the Step added here matches the extra space in
                // WaveTrainHeight.
                float y = _topGap + (node.Depth + data.Step) * this.DepthRatio;
                g.DrawString(string.Format("{0:F2}m", node.Depth / 1000f), font, brush, _leftGap - 4, y, stringFormat);
                // Horizontal shift, in samples, from the earliest emission time in the section:
                // EllipsisTime 20, minimum 10 and SampleInterval 0.5 give 20 pixels.
                float dt = (node.EllipsisTime - data.MinEllipsisTime) / data.SampleInterval;
                if (dt > 0)
                {
                    // A flat black line fills the shifted gap, so every row starts at the left
                    // margin.
                    g.DrawLine(penBlack, _leftGap, y, _leftGap + dt, y);
                }
                // The trace is shortened by the shift so that every row ends at the same column
                // inside WaveTrainWidth; it keeps the first samples and drops the tail.
                PointF[] pts = new PointF[node.Data.Length - (int)dt];
                for (int j = 0; j < pts.Length; j++)
                {
                    pts[j].X = _leftGap + dt + j;
                    // Subtracting makes positive samples go up.
                    pts[j].Y = y - node.Data[j] * ratio;
                }
                g.DrawLines(penBlack, pts);
                // Green tick at the first arrival: FirstPeakTime plus the zero-time correction,
                // measured in samples from the earliest emission time and clamped so it never
                // falls left of the margin.
                float dt2 = (node.FirstPeakTime + data.ZeroTime - data.MinEllipsisTime) / data.SampleInterval;
                if (dt2 < 0) dt2 = 0;
                g.DrawLine(penColor, _leftGap + dt2, y - 5, _leftGap + dt2, y + 6);
            }
            penColor.Dispose();
            penBlack.Dispose();
            font.Dispose();
            brush.Dispose();
            stringFormat.Dispose();
        }
        /// <summary>
        /// 绘制成扁平图
        /// </summary>
        /// <param name="g"></param>
        /// <param name="index"></param>
        private void DrawWaveStriograph(Graphics g, int index)
        {
            SectionData data = this.Section[index];
            // Each node is a band Step / 50 pixels tall, using the same 50 units per pixel as y
            // and WaveStriographHeight.
            float h = (float)data.Step / 50;
            // Polarity is chosen once, from the first node. If that node's sample at the
            // first-arrival index is negative, every node is drawn inverted.
            bool vPositive = true;
            SolidBrush dtbrush = new SolidBrush(Color.FromArgb(240, 240, 240));
            
            g.Clear(Color.White);
            DrawPileInfo(g, index);
            for (int i = 0; i < data.NodesCount; i++)
            {
                NodeData node = data.Nodes[i];
                float y = _topGap + node.Depth / 50.0f;
                // Index of the first arrival within this node's samples, counted from the node's
                // own emission time.
                int ti = (int)((node.FirstPeakTime + data.ZeroTime - node.EllipsisTime) / data.SampleInterval);
                if (i == 0 && ti >= 0 && node.Data[ti] < 0)
                {
                    vPositive = false;
                }
                // Same shift as in the wave train; here the gap is filled with light grey instead
                // of a line.
                float dt = (node.EllipsisTime - data.MinEllipsisTime) / data.SampleInterval;
                if (dt > 0)
                {
                    g.FillRectangle(dtbrush, _leftGap, y, dt, h);
                }
                // The gray mapping starts in a high-contrast mode for each node. It switches to a
                // lower-contrast mode once any sample's magnitude times 16 exceeds the section
                // MaxValue, and stays there for the rest of that node. With MaxValue 128, a sample
                // of 9 switches it.
                bool bZoom = true;
                for (int j = 0; j < node.Data.Length - (int)dt; j++)
                {
                    int vv = vPositive ? node.Data[j] : -node.Data[j];
                    int v = vv >= 0 ? vv : -vv;
                    if (v * 16 > data.MaxValue)
                    {
                        bZoom = false;
                    }
                    // High contrast is 240 - 16 * value and low contrast is 127 - 8 * value, both
                    // clamped to 0..255. A value of 5 gives 160 or 87; -5 gives 280, clamped to
                    // 255, or 167. Positive samples are darker.
                    v = bZoom ? 240 - 16 * vv : 127 - 8 * vv;
                    if (v < 0) v = 0;
                    else if (v > 255) v = 255;
                    Pen p = new Pen(Color.FromArgb(v, v, v), 0);
                    // One vertical line per sample column, one band tall.
                    g.DrawLine(p, _leftGap + dt + j, y, _leftGap + dt + j, y + h);
                    p.Dispose();
                }
            }
            dtbrush.Dispose();
            //绘制坐标尺
            Pen penBlack = new Pen(Color.Black, 0);
            Font font = new Font("Microsoft Sans Serif", 12, GraphicsUnit.Pixel);
            SolidBrush brush = new SolidBrush(Color.DarkBlue);
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Far;
            stringFormat.LineAlignment = StringAlignment.Center;
            //绘制波形缓冲区
            g.DrawRectangle(penBlack, _leftGap, _topGap, data.SampleLength - 1, (data.MaxDepth + data.Step) / 50);
            // Major ticks with labels every 2000 depth units, shown in 2.00 m steps; the Step /
            // 100 offset puts each tick in the middle of a band.
            for (float i = 0; i <= data.MaxDepth; i += 2000)
            {
                float y = _topGap + i / 50.0f + data.Step / 100.0f;
                g.DrawLine(penBlack, _leftGap - 6, y, _leftGap, y);
                g.DrawString(string.Format("{0:F2}m", i / 1000f), font, brush, _leftGap - 8, y, stringFormat);
            }
            // Minor unlabeled ticks every two Steps, skipping positions that already have a major
            // tick; with Step 100 that is every 200 units, skipping 2000, 4000 and so on.
            for (float i = 0; i <= data.MaxDepth; i += data.Step * 2)
            {
                if (i % 2000 == 0) continue;
                float y = _topGap + i / 50.0f + data.Step / 100.0f;
                g.DrawLine(penBlack, _leftGap - 3, y, _leftGap, y);
            }
            penBlack.Dispose();
            font.Dispose();
            brush.Dispose();
            stringFormat.Dispose();
        }

        /// <summary>
        /// 桩信息
        /// </summary>
        /// <param name="g"></param>
        /// <param name="index"></param>
        private void DrawPileInfo(Graphics g, int index)
        {
            Font font = new Font("Microsoft Sans Serif", 14.4f, GraphicsUnit.Pixel);
            SolidBrush brush = new SolidBrush(Color.Black);
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.LineAlignment = StringAlignment.Center;
            // The line is left-aligned at the left margin and vertically centred on y = 24 / 2 + 1
            // = 13 inside the top gap.
            string s = string.Format("桩号：{0}    剖面：{1}    管间距：{2} mm",this.PileNo,this.Section[index].SectionName,this.Section[index].TubeDistance);
            g.DrawString(s, font, brush, _leftGap, _topGap / 2f + 1, stringFormat);
            font.Dispose();
            brush.Dispose();
            stringFormat.Dispose();
        }

        /// <summary>
        /// 写入字符串数据
        /// </summary>
        /// <param name="str"></param>
        /// <param name="w"></param>
        private static void WriteString(string str, BinaryWriter w)
        {
            // Any encoding failure, such as a null string, leaves the empty array, so the field is
            // written as length 0 with no bytes after it.
            byte[] arr = new byte[0];
            try
            {
                arr = Encoding.GetEncoding("gb2312").GetBytes(str);
            }
            catch { }
            w.Write(arr.Length);
            if (arr.Length > 0) w.Write(arr);
        }

        #endregion

        /// <summary>
        /// 节点数据
        /// </summary>
        internal class NodeData
        {
            /// <summary>
            /// 深度
            /// </summary>
            public int Depth { get; private set; }
            /// <summary>
            /// 发射时标
            /// </summary>
            public float EllipsisTime { get; private set; }
            /// <summary>
            /// 接收增益（增益第0点值）
            /// </summary>
            public float Gain { get; private set; }
            /// <summary>
            /// 首波到达时间（当前增益下的首波达时间）
            /// </summary>
            public float FirstPeakTime { get; private set; }
            /// <summary>
            /// 首波振幅（当前增益下的首波实际振幅）
            /// </summary>
            public float FirstPeakValue { get; private set; }
            /// <summary>
            /// 频率
            /// </summary>
            public float Frequency { get; private set; }
            /// <summary>
            /// 波形数据数组
            /// </summary>
            public sbyte[] Data { get; private set; }
            /// <summary>
            /// 波形数据最大值
            /// </summary>
            public int MaxValue { get; private set; }
            /// <summary>
            /// 创建节点数据
            /// </summary>
            /// <param name="data"></param>
            /// <param name="dataLength"></param>
            /// <param name="pos"></param>
            public NodeData(byte[] data, int dataLength, ref int pos)
            {
                // Reads six 4-byte fields in the machine's byte order, advancing pos after each
                // one: the depth as an int, then five floats.
                this.Depth = BitConverter.ToInt32(data, pos); pos += 4;
                this.EllipsisTime = BitConverter.ToSingle(data, pos); pos += 4;
                this.Gain = BitConverter.ToSingle(data, pos); pos += 4;
                this.FirstPeakTime = BitConverter.ToSingle(data, pos); pos += 4;
                this.FirstPeakValue = BitConverter.ToSingle(data, pos); pos += 4;
                this.Frequency = BitConverter.ToSingle(data, pos); pos += 4;
                this.Data = new sbyte[dataLength];
                this.MaxValue = 0;
                for (int i = 0; i < dataLength; i++)
                {
                    byte b = data[pos + i];
                    // Turns the raw byte into a signed sample: 200 becomes -56.
                    sbyte sb = b < 128 ? (sbyte)b : (sbyte)(b - 256);
                    this.Data[i] = sb;
                    // MaxValue tracks the largest magnitude. For -128 the first test fails and the
                    // second sets 128, which an sbyte cannot hold but the int field can.
                    if (this.MaxValue < sb)
                    {
                        this.MaxValue = sb;
                    }
                    else if (this.MaxValue < -sb)
                    {
                        this.MaxValue = -sb;
                    }
                }
                // pos now points at the next node's record.
                pos += dataLength;
            }
        }
        /// <summary>
        /// 剖面数据
        /// </summary>
        internal class SectionData
        {
            /// <summary>
            /// 次数据Id
            /// </summary>
            public int Id { get; set; }
            /// <summary>
            /// 剖面名
            /// </summary>
            public string SectionName { get; set; }
            /// <summary>
            /// 测试模式（平测/斜测）
            /// </summary>
            public string TestMode { get; set; }
            /// <summary>
            /// 管间距
            /// </summary>
            public short TubeDistance { get; set; }
            /// <summary>
            /// 步距
            /// </summary>
            public short Step { get; set; }
            /// <summary>
            /// X-Y信息高度
            /// </summary>
            public int XcHeight { get; set; }
            /// <summary>
            /// 零点时间修正
            /// </summary>
            public float ZeroTime { get; set; }
            /// <summary>
            /// 波形数据采样间隔
            /// </summary>
            public float SampleInterval { get; set; }
            /// <summary>
            /// 波形数据采样长度，单位为样点数
            /// </summary>
            public short SampleLength { get; set; }
            /// <summary>
            /// 节点数
            /// </summary>
            public short NodesCount { get; set; }
            /// <summary>
            /// 数据格式版本
            /// </summary>
            public byte DataVersion { get; set; }
            /// <summary>
            /// 最大值
            /// </summary>
            public int MaxValue { get; set; }
            /// <summary>
            /// 节点数据
            /// </summary>
            public NodeData[] Nodes { get; set; }
            /// <summary>
            /// 最大深度
            /// </summary>
            public int MaxDepth { get; set; }
            /// <summary>
            /// 最小时标
            /// </summary>
            public float MinEllipsisTime { get; set; }
        }
    }
}
