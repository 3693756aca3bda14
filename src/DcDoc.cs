/*
 * Loads one pile test record from ADO.NET tables: a row of pile settings, one row per channel
 * holding 16-bit raw samples, and an optional row of analysis results. It turns each channel's
 * samples into curves and exports the record in three ways: JSON text, a binary file with fixed
 * byte offsets, or a GIF chart of one channel. The constructors check their input, call InitData
 * for defaults, then call CreateDcDoc. The three-table path reads the result row first, because
 * channel processing uses the result length, velocity and channel Id. ChannelData decodes and
 * processes samples, and Curve with ResultCurve lays out and draws the chart in a fixed order of
 * calls.
 */
namespace BelreRo
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Web;

    /// <summary>
    /// 低应变检测文档类
    /// </summary>
    public class DcDoc
    {
        
        ///0表示Ks仪器  1表示WP仪器 
        public int isWp = 0;   
        /// <summary>
        /// Image size in pixels. Curve's constructor and MakeCurveImage both read it, and InitData
        /// sets it to 640 by 320.
        /// </summary>
        private int m_nImageWidth;
        private int m_nImageHeight;
        /// <summary>
        /// Curve.OnPrepareDC reads this field directly to decide whether the plot leaves room for
        /// the parameter band. The Curve's own flag decides whether the text is drawn, and
        /// MakeCurveImage copies this value into it so the two agree.
        /// </summary>
        public bool m_IsShowParam;
        /// <summary>
        /// Switches ResultCurve between the plain filtered curve and the view with head, bottom and
        /// defect markers. InitData sets it to false, and every constructor calls InitData.
        /// </summary>
        public bool m_IsShowSource;

        /// <summary>
        /// 数据库中一条桩信息的Id
        /// </summary>
        public int BasicInfoId { get; private  set ;}

        /// <summary>
        /// 仪器编号
        /// </summary>
        public  string MachineId  { get; private  set ;}

        /// <summary>
        /// 工程编号
        /// </summary>
        public string SerialNo { get; private set; }

        /// <summary>
        /// 桩号
        /// </summary>
        public string PileNo { get; private set; }

        /// <summary>
        /// 测试时间
        /// </summary>
        public DateTime TestTime { get; private  set;}

        /// <summary>
        /// 桩长
        /// </summary>
        public  float PileLength { get; private  set;}

        /// <summary>
        /// 桩身直径
        /// </summary>
        public  string PileDiameter { get; private set; }

        /// <summary>
        /// 波速
        /// </summary>
        public float PileVelocity { get; private set; }

        /// <summary>
        /// 设计混凝土强度
        /// </summary>
        public string ConcreteStrength { get; private set; }

        /// <summary>
        /// Gps是否有效
        /// </summary>
        public bool GpsIsValid { get; private set; }

        /// <summary>
        /// Gps经度
        /// </summary>
        public double GpsLongitude { get; private set; }

        /// <summary>
        /// Gps纬度
        /// </summary>
        public double GpsLatitude { get; private set; }

        /// <summary>
        /// 上岗证编号
        /// </summary>
        public string ShangGangZheng { get; private set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; private set; }

        /// <summary>
        /// 创建者姓名
        /// </summary>
        public string CreaterName { get; private set; }

        /// <summary>
        /// 是否高应变检测
        /// </summary>
        public bool IsHighStrainTest { get; private set; }

        /// <summary>
        /// 传感器位置以下的桩长
        /// </summary>
        public float LengthUnderSensor { get; private set; }

        /// <summary>
        /// 锤重
        /// </summary>
        public float HammerWeight { get; private set; }

        /// <summary>
        /// 锤击高度
        /// </summary>
        public float HammerDropHeight { get; private set; }

        /// <summary>
        /// 桩横截面积 mm²
        /// </summary>
        public float SectionArea { get; private set; }

        /// <summary>
        /// 桩端横截面积
        /// </summary>
        public float BottomArea { get; private set; }

        /// <summary>
        /// 桩密度
        /// </summary>
        public float Density { get; private set; }

        /// <summary>
        /// 桩身横截面周长
        /// </summary>
        public float SectionCircum { get; private set; }

        /// <summary>
        /// 力传感器系数
        /// </summary>
        public float Jc { get; private set; }

        /// <summary>
        /// 速度传感器埋设深度
        /// </summary>
        public float DepthIn { get; private set; }

        /// <summary>
        /// 土阻力波速
        /// </summary>
        public float Vs { get; private set; }

        /// <summary>
        /// 通道数据
        /// </summary>
        private ChannelData[] Channel { get; set; }

        #region 以下是结果数据的相关属性

        /// <summary>
        /// 通道Id
        /// </summary>
        public int ChannelId { get; private set; }

        /// <summary>
        /// 桩身完整度等级
        /// </summary>
        public byte PileGrade { get; set; }

        /// <summary>
        /// 桩身完整度
        /// </summary>
        public string Integrity { get; set; }

        /// <summary>
        /// 结果桩长
        /// </summary>
        public float ResultPileLength { get; set; }

        /// <summary>
        /// 波速
        /// </summary>
        public float ResultVelocity { get; set; }

        /// <summary>
        /// 缺陷深度
        /// </summary>
        public float[] PileDefects { get; set; }

        #endregion

        /// <summary>
        /// 图片宽度
        /// </summary>
        public int ImageWidth
        {
            get { return this.m_nImageWidth; }
            set { this.m_nImageWidth = value; }
        }

        /// <summary>
        /// 图片高度
        /// </summary>
        public int ImageHeight
        {
            get { return this.m_nImageHeight; }
            set { this.m_nImageHeight = value; }
        }

        /// <summary>
        /// 结果图像中是否显示原始波 true 显示 false 不显示
        /// </summary>
        public bool IsShowSource
        {
            set { this.m_IsShowSource = value; }
            get { return this.m_IsShowSource; }   
        }

        /// <summary>
        /// 结果图像中是否显示参数 true 显示 false 不显示
        /// </summary>
        public bool IsShowParam
        {
            set { this.m_IsShowParam = value; }
            get { return this.m_IsShowParam; }  
        }

        /// <summary>
        /// 初始化类成员数据
        /// </summary>
        private void InitData()
        {
            // These defaults stay when the tables lack matching values: a 640 by 320 image,
            // parameters shown, markers hidden, 20 for both length values, 3600 for both
            // velocities, and three zero defect depths.
            this.m_nImageWidth = 640;
            this.m_nImageHeight = 320;
            this.m_IsShowParam = true;
            this.m_IsShowSource = false;
            // PileDefects holds three entries here and in CreateDcDoc, which matches the three
            // slots that DrawResultCurve reads.
            this.PileDefects = new float[3];
            this.PileGrade = 0;
            this.Integrity = "0";
            float defaultLength = 20.0f;
            this.PileLength = defaultLength;
            this.ResultPileLength = defaultLength;
            float defaultVelocity = 3600.0f;
            this.PileVelocity = defaultVelocity;
            this.ResultVelocity = defaultVelocity;
            this.PileDefects[0] = 0f;
            this.PileDefects[1] = 0f;
            this.PileDefects[2] = 0f;
        }

        private DcDoc()
        {
            this.InitData();
        }

        /// <summary>
        /// 通过ds构造DcDoc对象
        /// </summary>
        /// <param name="ds">DataSet对象，其中第一个DataTable应满足低应变基本信息的字段定义（见文档），
        /// 第二个DataTable应满足低应变各通道数据的字段定义（见文档），第三个DataTable（可选）应满足桩分析结果数据的字段定义（见文档）</param>
        public DcDoc(DataSet ds)
        {
            if (ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            // Two tables are the minimum: the first supplies the pile row and the second the
            // channel rows. A third table, when present, is read as the result table.
            if (ds.Tables == null || ds.Tables.Count < 2)
            {
                throw new ArgumentException("DataSet中至少需要包含两个DataTable", "ds.Tables");
            }

            // InitData must run before loading, because CreateDcDoc keeps these defaults for any
            // result field the tables do not supply.
            this.InitData();

            // A DataSet with four or more tables loads its first three.
            if (ds.Tables.Count == 2)
            {
                this.CreateDcDoc(ds.Tables[0], ds.Tables[1]);
            }
            else
            {
                this.CreateDcDoc(ds.Tables[0], ds.Tables[1], ds.Tables[2]);
            }
        }

        /// <summary>
        /// 通过两个DataTable构造DcDoc对象
        /// </summary>
        /// <param name="basicInfo">应满足低应变基本信息的字段定义（见文档）</param>
        /// <param name="channelData">应满足低应变各通道数据的字段定义（见文档）</param>
        public DcDoc(DataTable basicInfo, DataTable channelData)
        {
            // Only null tables are rejected here. CreateDcDoc then requires at least one row in
            // each table.
            if (basicInfo == null)
            { 
                throw new ArgumentNullException("basicInfo"); 
            }

            if (channelData == null)
            {
                throw new ArgumentNullException("channelData");
            }

            // With no result table, ChannelId stays 0. CreateDcDoc then selects the channel whose
            // Id is 0, or index 0 when none matches. The result length and velocity keep their 20
            // and 3600 defaults.
            this.InitData();

            this.CreateDcDoc(basicInfo, channelData);
        }

        /// <summary>
        /// 通过三个DataTable构造DcDoc对象
        /// </summary>
        /// <param name="basicInfo">应满足低应变基本信息的字段定义（见文档）</param>
        /// <param name="channelData">应满足低应变各通道数据的字段定义（见文档）</param>
        /// <param name="resultData">应满足桩分析结果数据的字段定义（见文档）</param>
        public DcDoc(DataTable basicInfo, DataTable channelData, DataTable resultData)
        {
            if (basicInfo == null)
            {
                throw new ArgumentNullException("basicInfo");
            }

            if (channelData == null)
            {
                throw new ArgumentNullException("channelData");
            }

            // The result table must exist but may have no rows. An empty table leaves every result
            // default in place.
            if (resultData == null)
            {
                throw new ArgumentNullException("resultData");
            }

            this.InitData();

            this.CreateDcDoc(basicInfo, channelData, resultData);
        }

        /// <summary>
        /// 转换DcDoc对象为JSON格式的字符串，方便在网页端脚本中操作数据
        /// </summary>
        /// <returns>返回DcDoc的JSON格式字符串</returns>
        public string ToJson()
        {
            // The JSON is built by hand. String fields are escaped as JavaScript strings, and numbers
            // and times are written in the invariant culture.
            CultureInfo inv = CultureInfo.InvariantCulture;
            // The builder starts with an 8 KB capacity and grows as long sample arrays need.
            StringBuilder str = new StringBuilder(1024 * 8);

            // The output is a JSON array with one object per channel. Each object repeats the
            // pile-level fields, so three channels give three objects that share BasicInfoId but
            // differ in Id and samples.
            str.Append("[");
            for (int i = 0; i < this.Channel.Length; i++)
            {
                // A comma is written before every object except the first, so no trailing comma
                // appears.
                str.Append(i == 0 ? "{" : ",{");
                str.AppendFormat(inv, "\"BasicInfoId\":{0},\"Id\":{1},\"MachineId\":\"{2}\",\"SerialNo\":\"{3}\",\"PileNo\":\"{4}\",\"PileDiameter\":\"{5}\",",
                    this.BasicInfoId, this.Channel[i].Id, HttpUtility.JavaScriptStringEncode(this.MachineId), HttpUtility.JavaScriptStringEncode(this.SerialNo),
                    HttpUtility.JavaScriptStringEncode(this.PileNo), HttpUtility.JavaScriptStringEncode(this.PileDiameter));
                // bool.ToString gives True or False, and ToLower turns that into the JSON literals
                // true and false. Coordinates are fixed to six decimals.
                str.AppendFormat(inv, "\"GpsIsValid\":{0},\"GpsLongitude\":{1:F6},\"GpsLatitude\":{2:F6},\"ConcreteStrength\":\"{3}\",\"ShangGangZheng\":\"{4}\",",
                    this.GpsIsValid.ToString().ToLower(), this.GpsLongitude, this.GpsLatitude,
                    HttpUtility.JavaScriptStringEncode(this.ConcreteStrength), HttpUtility.JavaScriptStringEncode(this.ShangGangZheng));
                // PileLength is written with two decimals and PileVelocity as a whole number, so
                // 3600.4 becomes 3600. SampleInterval keeps one decimal.
                str.AppendFormat(inv, "\"PileLength\":{0:F2},\"PileVelocity\":{1:F0},\"SampleInterval\":{2:F1},\"SampleLength\":{3},",
                    this.PileLength, this.PileVelocity, this.Channel[i].SampleInterval, this.Channel[i].SampleLength);
                // No format provider is passed here. The only argument is a string already
                // produced with the invariant culture and a fixed pattern.
                str.AppendFormat("\"SampleTime\":\"{0}\",", this.Channel[i].SampleTime.ToString("yyyy-MM-dd HH:mm:ss", inv));
                // ChannelData stores -1 for a null filter frequency or sensitivity. That value,
                // like any value at or below 0, is written as an empty string rather than a
                // number. Sensitivity keeps three decimals.
                str.AppendFormat(inv, "\"SignalType\":{0},\"SampleGain\":{1},\"FilterFrequency\":\"{2}\",\"SensorSensitive\":\"{3}\",",
                    this.Channel[i].SignalType, this.Channel[i].SampleGain,
                    this.Channel[i].FilterFrequency > 0 ? this.Channel[i].FilterFrequency.ToString(inv) : "",
                    this.Channel[i].SensorSensitive > 0 ? this.Channel[i].SensorSensitive.ToString("F3", inv) : "");
                str.AppendFormat("\"CreateTime\":\"{0}\",\"CreaterName\":\"{1}\",", this.CreateTime.ToString("yyyy-MM-dd HH:mm:ss", inv), HttpUtility.JavaScriptStringEncode(this.CreaterName));
                // These numbers use the default formatting of the invariant culture.
                str.AppendFormat(inv, "\"HammerWeight\":{0},\"SectionArea\":{1},\"Density\":{2},\"IsHighStrainTest\":{3},",
                    this.HammerWeight, this.SectionArea, this.Density, this.IsHighStrainTest.ToString().ToLower());

                // High-strain fields are added only for high-strain records, so a reader must
                // treat them as optional.
                if (this.IsHighStrainTest)
                {//高应变测试
                    str.AppendFormat(inv, "\"LengthUnderSensor\":{0:F2},\"HammerDropHeight\":{1:F2},\"BottomArea\":{2:F3},\"SectionCircum\":{3:F2},\"Jc\":{4:F3},\"DepthIn\":{5:F2},\"Vs\":{6:F0},",
                        this.LengthUnderSensor, this.HammerDropHeight, this.BottomArea, this.SectionCircum, this.Jc, this.DepthIn, this.Vs);
                }

                // The samples come from the channel's Data array, not ResultVelData, and each
                // value is written as a whole number with no decimals.
                str.Append("\"ChannelData\":[");
                for (int j = 0; j < this.Channel[i].Data.Length; j++)
                {
                    if (j > 0)
                    {
                        str.Append(",");
                    }

                    str.Append(this.Channel[i].Data[j].ToString("F0", inv));
                }

                str.Append("]}");
            }
            str.Append("]");

            return str.ToString();
        }
        
        /// <summary>
        /// 将DcDoc类生成为SSS文件数据
        /// </summary>
        /// <returns>返回SSS文件数据的数组，将该数组保存成.SSS文件可以导入到瑞雷波分析软件中进行分析</returns>
        public byte[] MakeSssFile()
        {
            // The file layout is a 720-byte header, then one block of 64 * 33 = 2112 bytes per
            // channel. Each block has a 64-byte channel header followed by up to 1024 samples of 2
            // bytes each. A channel longer than 1024 samples is cut to its first 1024.
            byte[] pbyFile = new byte[720 + 64 * 33 * this.Channel.Length];
            // pbyStr is reused for every string. StringToBytes returns an empty array for null,
            // empty or unencodable text; the copy then writes nothing and the field stays zero.
            byte[] pbyStr = new byte[0];

            // Header strings are written at their full encoded length with no terminator added.
            // The room up to the next field's offset is all the room a value has, and the
            // zero-filled array supplies the trailing zeros.
            pbyStr = StringToBytes("RS-V2.00");                           // version
            Array.Copy(pbyStr, 0, pbyFile, 0, pbyStr.Length);
            // Byte 16 records the test kind: 2 for a high-strain record, 0 otherwise.
            pbyFile[16] = (byte)(this.IsHighStrainTest ? 2 : 0);
            pbyStr = StringToBytes(this.SerialNo);                           // 编号
            Array.Copy(pbyStr, 0, pbyFile, 52, pbyStr.Length);             
            pbyStr = StringToBytes(this.PileNo);                             // 桩号
            // PileNo goes to offset 148, written as 128 + 20.
            Array.Copy(pbyStr, 0, pbyFile, 128 + 20, pbyStr.Length);       
            pbyStr = StringToBytes(this.ShangGangZheng);                     // 上岗证编号
            Array.Copy(pbyStr, 0, pbyFile, 241, pbyStr.Length);   

            pbyStr = StringToBytes(this.MachineId);                          // 仪器编号
            Array.Copy(pbyStr, 0, pbyFile, 209, pbyStr.Length);

            
            // Float and int fields go through BitConverter, which writes in the machine's byte
            // order. PileLength and PileVelocity are written here and again at 401 and 405.
            Array.Copy(BitConverter.GetBytes(this.PileLength), 0, pbyFile, 337, 4);        // 桩长
            Array.Copy(BitConverter.GetBytes(this.PileVelocity), 0, pbyFile, 341, 4);    //波速
            int nStrength = 0;
            // Substring(1) drops the first character before parsing, so a value such as C30 gives
            // 30, stored as two bytes at 164. Text that is not an integer after its first
            // character leaves the field zero.
            if (this.ConcreteStrength.Length > 0 && Int32.TryParse(this.ConcreteStrength.Substring(1), out nStrength))
            {
                Array.Copy(BitConverter.GetBytes(nStrength), 0, pbyFile, 164, 2);       //设计混凝土强度

            }

            // Only the low byte of the channel count is stored, so 256 channels would write 0.
            pbyFile[345] = (byte)(this.Channel.Length & 0xff);

            // HammerWeight is stored unscaled here and divided by 1000 at offset 413.
            Array.Copy(BitConverter.GetBytes(this.HammerWeight), 0, pbyFile, 347, 4);

            Array.Copy(BitConverter.GetBytes(this.SectionArea), 0, pbyFile, 351, 4);

            Array.Copy(BitConverter.GetBytes(this.Density), 0, pbyFile, 355, 4);

            // Byte 359 is set to 1 when the record is not high-strain and any channel has signal
            // type 2. The loop stops at the first such channel, since one is enough.
            for (int i = 0; i < this.Channel.Length; i++)
            {
                if (this.Channel[i].SignalType == 2 && !this.IsHighStrainTest)   //仪器没有设置高应变时候默认为动静
                {
                    pbyFile[359] = 1; // 是否进行动静测试 0无 1是
                    break;
                }
            }

            string[] arrPd;
            int pd, sidelen;
            // The diameter text is split on Φ and ×, and a leading Φ leaves no empty element, so
            // "Φ600" gives 600 alone and "Φ390×75" gives 390 and 75.
            arrPd = this.PileDiameter.Split(new char[] { 'Φ', '×' }, StringSplitOptions.RemoveEmptyEntries);
            pd = 0;
            sidelen = 0;
            // An empty diameter gives no elements. The empty string then fails to parse and pd
            // stays 0, and so does any part that is not a number.
            Int32.TryParse(arrPd.Length > 0 ? arrPd[0] : "", out pd);
            if (arrPd.Length >= 2)
            {
                Int32.TryParse(arrPd[1], out sidelen);
            }
            // Two positive numbers mark a two-part diameter. Byte 166 is set to 1, and both
            // numbers are stored as four-byte integers at 168 and 172, so Φ390×75 stores 390 and
            // 75.
            if (pd > 0 && sidelen > 0)   // Φ390×75 
            {
                pbyFile[128 + 38] = 1;
                Array.Copy(BitConverter.GetBytes(pd), 0, pbyFile, 168, 4);
                Array.Copy(BitConverter.GetBytes(sidelen), 0, pbyFile, 172, 4);
               
            }
            else     // Φ600
            {
                // Otherwise the larger of the two numbers is stored at 168 when it is positive.
                // Φ600 stores 600, and a diameter with no number stores nothing.
                pd = pd > sidelen ? pd : sidelen;
                if (pd > 0)
                {
                    Array.Copy(BitConverter.GetBytes(pd), 0, pbyFile, 168, 4);
                }
            }

            
            // Test time parts sit at even offsets 176 to 188. The year fills two bytes, low byte
            // first, and each other part fills the low byte of its slot, leaving the odd bytes
            // after it zero. DayOfWeek is stored as its enum value, 0 for Sunday through 6 for
            // Saturday.
            pbyFile[176] = (byte)(this.TestTime.Year & 0xff);
            pbyFile[177] = (byte)(this.TestTime.Year >> 8);
            pbyFile[178] = (byte)(this.TestTime.Month & 0xff);
            pbyFile[180] = (byte)((int)this.TestTime.DayOfWeek & 0xff);
            pbyFile[182] = (byte)(this.TestTime.Day & 0xff);
            pbyFile[184] = (byte)(this.TestTime.Hour & 0xff);
            pbyFile[186] = (byte)(this.TestTime.Minute & 0xff);
            pbyFile[188] = (byte)(this.TestTime.Second & 0xff);


            // The flag byte at 192 and both eight-byte double coordinates are written only when
            // GpsIsValid. Otherwise all 17 bytes stay zero.
            if (this.GpsIsValid)
            {
                pbyFile[192] = 1;
                Array.Copy(BitConverter.GetBytes(this.GpsLongitude), 0, pbyFile, 193, 8);
                Array.Copy(BitConverter.GetBytes(this.GpsLatitude), 0, pbyFile, 201, 8);
            }

            
            // A second block from 401 to 448 holds twelve four-byte floats in this order.
            // HammerWeight is divided by 1000 here, so 2000 is stored as 2.
            Array.Copy(BitConverter.GetBytes(this.PileLength), 0, pbyFile, 401, 4);
            Array.Copy(BitConverter.GetBytes(this.PileVelocity), 0, pbyFile, 405, 4);
            Array.Copy(BitConverter.GetBytes(this.LengthUnderSensor), 0, pbyFile, 409, 4);
            Array.Copy(BitConverter.GetBytes(this.HammerWeight / 1000), 0, pbyFile, 413, 4);
            Array.Copy(BitConverter.GetBytes(this.HammerDropHeight), 0, pbyFile, 417, 4);
            Array.Copy(BitConverter.GetBytes(this.SectionArea), 0, pbyFile, 421, 4);
            Array.Copy(BitConverter.GetBytes(this.BottomArea), 0, pbyFile, 425, 4);
            Array.Copy(BitConverter.GetBytes(this.Density), 0, pbyFile, 429, 4);
            Array.Copy(BitConverter.GetBytes(this.SectionCircum), 0, pbyFile, 433, 4);
            Array.Copy(BitConverter.GetBytes(this.Jc), 0, pbyFile, 437, 4);
            Array.Copy(BitConverter.GetBytes(this.DepthIn), 0, pbyFile, 441, 4);
            Array.Copy(BitConverter.GetBytes(this.Vs), 0, pbyFile, 445, 4);
            
            // Channel i's block starts at 720 + 2112 × i, so channel 1 starts at 2832. Its first
            // 64 bytes hold settings and the rest hold samples.
            for (int i1 = 0; i1 < this.Channel.Length; i1++)
            {
                int j1 = 720 + 64 * 33 * i1;
                Array.Copy(BitConverter.GetBytes(this.Channel[i1].SensorSensitive), 0, pbyFile, j1, 4);
                Array.Copy(BitConverter.GetBytes(this.Channel[i1].SampleInterval), 0, pbyFile, j1 + 4, 4);
                // SampleLength is capped at 1024 so that 2048 sample bytes fit after the 64-byte
                // header. A 1500-sample channel writes only its first 1024.
                int sampleCount = Math.Min((int)this.Channel[i1].SampleLength, 1024);
                pbyFile[j1 + 8] = (byte)(sampleCount & 0xFF);
                pbyFile[j1 + 9] = (byte)(sampleCount >> 8);
                // SampleGain is a short but is stored as a four-byte float, so a gain of 16 is
                // written as 16.0f.
                Array.Copy(BitConverter.GetBytes((float)this.Channel[i1].SampleGain), 0, pbyFile, j1 + 10, 4);
                pbyFile[j1 + 16] = this.Channel[i1].SignalType;
               
                // FilterFrequency is split into a low byte and a high byte. The -1 stored for a
                // null value writes 0xFF twice, the two's complement form of -1.
                pbyFile[j1 + 18] = (byte)(this.Channel[i1].FilterFrequency & 0xFF);
                pbyFile[j1 + 19] = (byte)(this.Channel[i1].FilterFrequency >> 8);
                
                // Sample time uses the same slot layout as the test time in the main header, at
                // block offsets 20 to 32.
                pbyFile[j1 + 20] = (byte)(this.Channel[i1].SampleTime.Year & 0xFF);
                pbyFile[j1 + 21] = (byte)(this.Channel[i1].SampleTime.Year >> 8);
                pbyFile[j1 + 22] = (byte)(this.Channel[i1].SampleTime.Month & 0xFF);
                pbyFile[j1 + 24] = (byte)((int)this.Channel[i1].SampleTime.DayOfWeek & 0xFF);
                pbyFile[j1 + 26] = (byte)(this.Channel[i1].SampleTime.Day & 0xFF);
                pbyFile[j1 + 28] = (byte)(this.Channel[i1].SampleTime.Hour & 0xFF);
                pbyFile[j1 + 30] = (byte)(this.Channel[i1].SampleTime.Minute & 0xFF);
                pbyFile[j1 + 32] = (byte)(this.Channel[i1].SampleTime.Second & 0xFF);
                // Samples start right after the 64-byte channel header.
                j1 += 64;
                for (int k = 0; k < sampleCount; k++)
                {
                    // The raw signed counts from SourceData are written, not the processed Data.
                    // Each is written low byte first, so -1 becomes 0xFF 0xFF.
                    short sc = this.Channel[i1].SourceData[k];
                    pbyFile[j1] = (byte)(sc & 0xFF);
                    j1++;
                    pbyFile[j1] = (byte)(sc >> 8);
                    j1++;
                }
            }
            return pbyFile;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="MachineId"></param>
        /// <returns>0表示Ks仪器  1表示WP仪器</returns>
        private int GetKsWpInstrument(string MachineId)
        {
            // Reads the first two characters of MachineId in upper case, so ks01 and KS01 both
            // give 0 and a WP prefix gives 1. Any other prefix also gives 0, and MachineId needs
            // at least two characters for Substring.
            int flag = 0;
            string InstruType = MachineId.Substring(0, 2);
            InstruType = InstruType.ToUpper();
            if (InstruType.CompareTo("KS") == 0)
                flag = 0;
            if (InstruType.CompareTo("WP") == 0)
                flag = 1;

            return flag;

        }
        /// <summary>
        /// 将DcDoc类生成为曲线图片文件
        /// </summary>
        /// <returns>返回Gif格式图片数据的数组，将该数组保存成Gif文件可以用图片查看器查看</returns>
        public byte[] MakeCurveImage()
        {
            // The bitmap is ImageWidth by ImageHeight, and Curve reads the same two values from
            // this object, so the chart fills the whole image.
            using (Bitmap bitmap = new Bitmap(this.m_nImageWidth, this.m_nImageHeight))
            {
                // The stream's initial capacity is only a size estimate; the stream grows if the
                // GIF is larger.
                using (MemoryStream ms = new MemoryStream(this.m_nImageWidth * this.m_nImageHeight + 1024))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // ResultCurve's constructor sets its own title and axis texts, and the lines
                    // below replace them. SelectChannel receives ChannelId, which CreateDcDoc has
                    // already turned into an index into Channel.
                    ResultCurve curve = new ResultCurve(this);
                    curve.SelectChannel = this.ChannelId;
                    curve.Title = "低应变结果 曲线";
                    curve.strScaleX = "L (m)";
                    curve.strScaleY = "V (mm/s)";
                    curve.IsShowParam = this.IsShowParam;
                    curve.IsShowSource = this.IsShowSource;

                    // OnDraw renders the whole chart into the bitmap through g, before the logo is
                    // drawn on top.
                    curve.OnDraw(g);

                    // The bytes returned by Common.DrawLogo are decoded with Image.FromStream. The
                    // image is drawn with its top-left corner 80 pixels from the right edge and 48
                    // from the top.
                    byte[] data = Common.DrawLogo(64, 64);
                    MemoryStream logoStream = new MemoryStream(data);
                    Image img = Image.FromStream(logoStream);
                    PointF point = new PointF(bitmap.Width - 80, 48.0f);
                    g.DrawImage(img, point);
                    img.Dispose();
                    logoStream.Dispose();

                    bitmap.Save(ms, ImageFormat.Gif);
                    // ToArray copies the encoded bytes out of the stream before it is disposed.
                    byte[] imageData = ms.ToArray();
                    g.Dispose();

                    ms.Close();
                    ms.Dispose();
                    bitmap.Dispose();

                    return imageData;
                }
            }
        }

        private void CreateDcDoc(DataTable basicInfo, DataTable channelData)
        {
            // Only the first row of basicInfo is read and any further rows are ignored. Every row
            // of channelData becomes a channel.
            if (basicInfo.Rows == null || basicInfo.Rows.Count == 0)
            {
                throw new ArgumentNullException("basicInfo.Rows");
            }

            if (channelData.Rows == null || channelData.Rows.Count == 0)
            {
                throw new ArgumentNullException("channelData.Rows");
            }

            DataRow row = basicInfo.Rows[0];

            // Each cast unboxes the column value, so the column type must match exactly.
            // PileLength must come from a float column; a double column or a DBNull value throws
            // InvalidCastException.
            this.PileLength = (float)row["PileLength"];
            if (this.PileLength <= 0)
            {
                throw new ArgumentException("桩长必须大于0", "basicInfo.Rows[0].PileLength");
            }

            // PileVelocity later divides the defect positions in DrawResultCurve and scales the
            // distance labels on the X axis.
            this.PileVelocity = (float)row["PileVelocity"];
            if (this.PileVelocity <= 0)
            {
                throw new ArgumentException("波速必须大于0", "basicInfo.Rows[0].PileVelocity");
            }

            this.BasicInfoId = (int)row["BasicInfoId"];
            this.MachineId = (string)row["MachineId"];
            this.SerialNo = (string)row["SerialNo"];
            this.PileNo = (string)row["PileNo"];
            this.TestTime = (DateTime)row["TestTime"];
            // Nullable text columns become empty strings, which ConcreteStrength.Length and
            // PileDiameter.Split in MakeSssFile rely on. MachineId, SerialNo, PileNo and
            // CreaterName are cast directly, so a null in any of them throws.
            this.PileDiameter = row.IsNull("PileDiameter") ? "" : (string)row["PileDiameter"];
            this.ConcreteStrength = row.IsNull("ConcreteStrength") ? "" : (string)row["ConcreteStrength"];
            // GpsIsValid is read from a byte column, and any nonzero value means true.
            this.GpsIsValid = ((byte)row["GpsIsValid"]) != 0;
            this.GpsLongitude = (double)row["GpsLongitude"];
            this.GpsLatitude = (double)row["GpsLatitude"];
            this.ShangGangZheng = row.IsNull("ShangGangZheng") ? "" : (string)row["ShangGangZheng"];
            this.CreateTime = (DateTime)row["CreateTime"];
            this.CreaterName = (string)row["CreaterName"];

            /*高应变的相关属性 begin*/
            try
            {
                // Fields are assigned in turn. When one column is missing or has another type, the
                // fields before it keep what was read and the rest stay 0 or false. For example, a
                // table without HammerWeight still sets IsHighStrainTest and LengthUnderSensor.
                this.IsHighStrainTest = ((byte)row["IsHighStrainTest"]) != 0;
                this.LengthUnderSensor = (float)row["LengthUnderSensor"];
                this.HammerWeight = (float)row["HammerWeight"];
                this.HammerDropHeight = (float)row["HammerDropHeight"];
                this.SectionArea = (float)row["SectionArea"];
                this.BottomArea = (float)row["BottomArea"];
                this.Density = (float)row["Density"];
                this.SectionCircum = (float)row["SectionCircum"];
                this.Jc = (float)row["Jc"];
                this.DepthIn = (float)row["DepthIn"];
                this.Vs = (float)row["Vs"];
            }
            catch
            {
                /*DataTable可能不包含以上字段*/
            }
            // isWp comes from MachineId's prefix and is passed to every channel for the unit
            // conversion in GetPhyData.
            this.isWp = GetKsWpInstrument(this.MachineId);
            /*高应变的相关属性 end*/

            int resultChannelId = this.ChannelId;
            this.ChannelId = 0;
            // Channels are built in row order, so array index i holds channelData row i.
            this.Channel = new ChannelData[channelData.Rows.Count];
            for (int i = 0; i < this.Channel.Length; i++)
            {
                // Two-way travel time to the pile bottom, in the same microsecond unit as
                // SampleInterval, from the result length and velocity. With the defaults 20 and
                // 3600 it is 20 × 2 × 1,000,000 / 3600 ≈ 11111. The value is the same for every
                // channel.
                float pilebot_time = this.ResultPileLength*2*1000000/this.ResultVelocity;
                // IsShowSource is passed as it stands during construction, and InitData has just
                // set it to false. So the low-filter and amplification steps in ChannelData do not
                // run from these constructors, and setting IsShowSource later only changes what
                // ResultCurve draws.
                this.Channel[i] = new ChannelData(channelData.Rows[i], this.IsHighStrainTest,this.isWp, this.ChannelId,this.IsShowSource,pilebot_time);
                // ChannelId arrives as a database channel Id from the result row and is replaced
                // here by the array index of the matching channel, which Curve.SelectChannel later
                // uses as an index. Each Id is compared with the Id the result row gave, so a
                // later channel whose Id equals the index found does not take its place. With no
                // matching channel the first one is drawn.
                if (resultChannelId == this.Channel[i].Id)
                {
                    this.ChannelId = i;
                }
            }
        }

        private void CreateDcDoc(DataTable basicInfo, DataTable channelData, DataTable resultData)
        {
            // Rows are checked before the result table is read. The two-table overload repeats the
            // same checks.
            if (basicInfo.Rows == null || basicInfo.Rows.Count == 0)
            {
                throw new ArgumentNullException("basicInfo.Rows");
            }

            if (channelData.Rows == null || channelData.Rows.Count == 0)
            {
                throw new ArgumentNullException("channelData.Rows");
            }

            // The result row must be read before the two-table overload runs. That overload uses
            // ChannelId to choose the drawn channel, and ResultPileLength and ResultVelocity for
            // the pile-bottom time.
            try
            {
                if (resultData.Rows != null && resultData.Rows.Count > 0)
                {
                    DataRow row = resultData.Rows[0];

                    // As with the basic row, each cast needs the exact column type; ResultVelocity
                    // comes from a short column and is widened to float. A missing or mistyped
                    // column stops reading at that point and keeps the earlier values, so
                    // ChannelId may be set while the defects stay zero.
                    this.ChannelId = (int)row["ChannelId"];
                    this.ResultPileLength = (float)row["ResultPileLength"];
                    this.ResultVelocity = (short)row["ResultVelocity"];
                    
                    // PileDefects is replaced before the depths are read. A failure on PileDefect2
                    // therefore leaves depth 1 set and depths 2 and 3 at 0.
                    this.PileDefects = new float[3];
                    this.PileDefects[0] = (float)row["PileDefect1"];
                    this.PileDefects[1] = (float)row["PileDefect2"];
                    this.PileDefects[2] = (float)row["PileDefect3"];
                    this.PileGrade = (byte)row["PileGrade"];
                    // Integrity is read through ToString, so any column type works, and a DBNull
                    // value gives an empty string.
                    this.Integrity = row["Integrity"].ToString();
                    
                }
            }
            catch
            {
                /*DataTable可能不包含以上字段*/
            }

            this.CreateDcDoc(basicInfo, channelData);
        }
     
        private static byte[] StringToBytes(string str)
        {
            // Null or empty text gives an empty array. So does any failure to get or use the
            // GB2312 encoding. Callers then copy nothing and the target bytes stay zero.
            if (str == null || str.Length == 0)
            {
                return new byte[0];
            }
            else
            {
                try
                {
                    return Encoding.GetEncoding("gb2312").GetBytes(str);
                }
                catch
                {
                    return new byte[0];
                }
            }
        }
        #region ChannelData Internal Class--通道数据

        /// <summary>
        /// 低应变通道数据
        /// </summary>
        internal class ChannelData
        {
            #region 相关属性

            /// <summary>
            /// 通道Id
            /// </summary>
            public int Id { get; private set; }

            /// <summary>
            /// 信号类型  0 速度信号  1力信号
            /// </summary>
            public byte SignalType { get; private set; }

            /// <summary>
            /// 采样间隔微妙为单位
            /// </summary>
            public float SampleInterval { get; private set; }

            /// <summary>
            /// 增益
            /// </summary>
            public short SampleGain { get; private set; }

            /// <summary>
            /// 采样长度
            /// </summary>
            public short SampleLength { get; private set; }

            /// <summary>
            /// 速度传感器灵敏度（单位：v/(cm/s)）  只有低应变数据通道时该值有效，高应变时该值为-1
            /// </summary>
            public float SensorSensitive { get; private set; }

            /// <summary>
            /// 采样时间
            /// </summary>
            public DateTime SampleTime { get; private set; }

            /// <summary>
            /// 滤波频率Hz   只有低应变数据通道时该值有效，高应变时该值为-1
            /// </summary>
            public short FilterFrequency { get; private set; }

            /// <summary>
            /// 原始数据
            /// </summary>
            public short[] SourceData { get; private set; }

            /// <summary>
            /// 物理值数据
            /// </summary>
            public float[] Data { get; private set; }

            /// <summary>
            /// The processed curve in physical units that ResultCurve draws and CalcMaxMinValue
            /// scales. For high-strain records it is the same array as Data.
            /// </summary>
            public float[] ResultVelData { get; private set; }

            /// <summary>
            /// 桩头索引
            /// </summary>
            public short HeadIndex { get; set; }
            
            /// <summary>
            /// 低频滤波Hz
            /// </summary>
            public short LowFilter { get; set; }
            
            /// <summary>
            /// 指数放大系数
            /// </summary>
            public float Amp { get; set; }

            /// <summary>
            /// 指数放大索引
            /// </summary>
            public short AmpIndex { get; set; }

            /// <summary>
            /// 数据版本
            /// </summary>
            public short DataVersion { get; set; }
        #endregion

            private ChannelData()
            {
            }

            public ChannelData(DataRow dr, bool isHighStrainTest,int iswp, int ChannelId, bool IsShowSource, float pilebot_time)
            {
                if (dr == null)
                {
                    throw new ArgumentNullException("dr");
                }

                /*验证数据众是否存在空数组*/
                this.SampleInterval = (float)dr["SampleInterval"];
                // SampleInterval divides the pile-bottom and defect sample offsets, and it scales
                // the filter coefficient, so it must be positive.
                if (this.SampleInterval <= 0)
                {
                    throw new ArgumentException("采样间隔必须要大于0", "dr.SampleInterval");
                }

                // The blob holds two bytes per sample, and integer division drops an odd final
                // byte, so 2049 bytes give 1024 samples.
                byte[] rawdata = (byte[])dr["ChannelData"];
                this.SampleLength = (short)(rawdata.Length / 2);
                if (this.SampleLength == 0)
                {
                    throw new ArgumentException("通道采样数据不能为空数组", "dr.ChannelData");
                }

                this.Id = (int)dr["Id"];
                this.SignalType = (byte)dr["SignalType"];
                // Id, SignalType and SampleGain must come from int, byte and short columns to
                // match these unboxing casts.
                this.SampleGain = (short)dr["SampleGain"];
                this.SampleTime = (DateTime)dr["SampleTime"];
                // Null sensitivity and filter frequency are stored as -1. The filter steps and
                // ToJson check for values above 0, so -1 means off there.
                this.SensorSensitive = (dr.IsNull("SensorSensitive")) ? -1 : (float)dr["SensorSensitive"];
                this.FilterFrequency = (dr.IsNull("FilterFrequency")) ? (short)-1 : (short)dr["FilterFrequency"];

                /*以下是高应变特有的字段，用try..catch捕获异常*/
                try
                {
                    // If any of these four columns is missing or mistyped, all four are reset to
                    // 0, including any already read. A zero HeadIndex then triggers the head
                    // search below.
                    this.HeadIndex = (short)dr["HeadIndex"];
                    this.LowFilter = (short)dr["LowFilter"];
                    this.Amp = (float)dr["Amp"];
                    this.AmpIndex = (short)dr["AmpIndex"];
                }
                catch
                {
                    this.HeadIndex = 0;
                    this.LowFilter = 0;
                    this.Amp = 0;
                    this.AmpIndex = 0;
                }

                /*读取原始字节码为Int16*/
                this.SourceData = new short[this.SampleLength];
                for (int i = 0; i < this.SampleLength; i++)
                {
                    // Samples are little-endian 16-bit two's complement. Bytes 0x34 0x12 give
                    // 4660, and bytes 0xFF 0xFF give 65535, which becomes -1.
                    int u = rawdata[2 * i] + rawdata[2 * i + 1] * 256;
                    this.SourceData[i] = (u < 32768 ? (short)u : (short)(u - 65536));
                }
                
                // Data, which is exported to JSON, is built from raw counts without unit
                // conversion. ResultVelData, which is drawn on the curve, goes through GetPhyData
                // first for low strain. For high strain the curve draws Data.
                if (isHighStrainTest)
                {/* 高应变 */
                    // High-strain velocity channels remove the mean of all samples and then
                    // integrate. Other high-strain channels subtract the mean of samples 4 to 13
                    // only, so they need at least 14 samples.
                    if (this.SignalType == 0)
                    {
                        this.Data = this.RemoveDC(this.SourceData, 0, this.SourceData.Length);
                        this.Data = this.Integral(this.Data);
                    }
                    else
                    {
                        this.Data = this.RemoveDC(this.SourceData, 4, 10);
                    }
                    // ResultVelData refers to the same array as Data here, so both names see the
                    // same values.
                    this.ResultVelData = this.Data;
                }
                else
                {/*低应变*/

                    // Data and ResultVelData follow parallel chains. Data stays in raw counts with
                    // the mean of all samples removed. ResultVelData is first converted to
                    // physical units, then has its mean removed, velocity signals integrated with
                    // the sample interval, and a filter applied.
                    this.Data = this.RemoveDC(this.SourceData, 0, this.SourceData.Length);
                    if (this.SignalType == 0)
                    {/* 低应变速度信号 */
                        this.Data = this.Integral(this.Data);
                    }

                    // A positive FilterFrequency applies the one-pole low-pass filter to Data.
                    if (this.FilterFrequency > 0)
                    {
                        this.Data = this.Filter(this.Data, this.FilterFrequency, this.SampleInterval);
                    }
              
                    this.ResultVelData = this.GetPhyData(this.SourceData, this.SignalType, this.SensorSensitive, this.SampleGain,iswp);
                    this.ResultVelData = this.ResultRemoveDC(this.ResultVelData, 0, this.SourceData.Length);
                    if (this.SignalType == 0)
                    {
                        // ResultIntegral also multiplies by SampleInterval / 1000, so a 25 µs
                        // interval scales each integrated value by 0.025.
                        this.ResultVelData = this.ResultIntegral(this.ResultVelData, this.SampleInterval);
                    }

                    if (this.FilterFrequency > 0)
                    {
                        this.ResultVelData = this.ResultFilter(this.ResultVelData, this.FilterFrequency, this.SampleInterval);
                    }

                    // A HeadIndex read from the row is kept when it lies from 1 to SampleLength.
                    // Otherwise the peak search over the first quarter of ResultVelData supplies
                    // it.
                    if (this.HeadIndex <= 0 || this.HeadIndex > this.SampleLength)
                    {
                        this.HeadIndex = this.GetPileHead(this.ResultVelData);
                    }
                    if (IsShowSource)
                    {
                        // LowFilter applies a second low-pass filter on top of the FilterFrequency
                        // output.
                        if (this.LowFilter > 0)
                        {
                            this.ResultVelData = this.ResultFilter(this.ResultVelData, this.LowFilter, this.SampleInterval);
                        }
                        if (this.Amp > 1)
                        {
                            // Sample index of the pile bottom: HeadIndex plus the two-way time in
                            // samples. With head 50, a time of 11111 µs and a 25 µs interval, 50 +
                            // 444.4 gives 494 after the cast.
                            float index = this.HeadIndex + pilebot_time / this.SampleInterval;
                            // ResultExpAmp scales the array it is given in place and returns a
                            // copy, and the copy replaces ResultVelData. AmpIndex is passed as the
                            // start of the ramp.
                            this.ResultVelData = this.ResultExpAmp(this.ResultVelData, this.SourceData.Length, this.HeadIndex, (int)index, this.AmpIndex, this.Amp);
                        }
                    }

                }
            }

            #region 数据处理公式
            /// <summary>
            /// 
            /// </summary>
            /// <param name="data"></param>
            /// <param name="start"></param>
            /// <param name="length"></param>
            /// <returns></returns>
            private float[] RemoveDC(short[] data, int start, int length)
            {
                // Sums samples start to start + length - 1 as integers and divides by length to
                // get the mean. That mean is subtracted from every sample of the whole array, not
                // just the window. Samples 10, 12, 14 with start 0 and length 3 give mean 12 and
                // output -2, 0, 2.
                int i = 0;
                for (int j = start; j < (start + length); ++j)
                {
                    i += data[j];
                }

                float fValue = (float)i / (float)length;
                float[] fData ;
                fData = new float[data.Length];

                for (int j = 0; j < fData.Length; ++j)
                {
                    fData[j] = (data[j] - fValue);
                }
                return fData;
            }
            /// <summary>
            /// 积分
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            private float[] Integral(float[] data)
            {
                // Accumulates weighted steps (previous + 4 × current + next) / 6 from a zero
                // start. The last sample has no next neighbour, so it copies the one before. A
                // constant input of 6 gives 0, 6, 12 and so on, with the final value repeated. The
                // array needs at least two samples.
                float[] temp = new float[data.Length];

                temp[0] = 0;
                for (int i = 1; i < temp.Length - 1; ++i)
                {
                    temp[i] = temp[i - 1] + (data[i - 1] + 4 * data[i] + data[i + 1]) / 6;
                }

                temp[temp.Length-1] = temp[temp.Length-2];
                return temp;
            }
            /// <summary>
            /// 滤波
            /// </summary>
            /// <param name="data"></param>
            /// <param name="freq">待滤的频率Hz</param>
            /// <param name="sampleInterval">采样间隔</param>
            /// <returns></returns>
            private float[] Filter(float[] data, short freq, float sampleInterval)
            {
                const float PI = 3.1415927F;
                // alpha is 2π × freq × interval, with the interval changed from microseconds to
                // seconds; 1000 Hz at 25 µs gives about 0.157. Each output mixes alpha of the new
                // sample with 1 - alpha of the previous output, a one-pole low-pass filter that
                // starts from zero.
                float alpha = ((freq * 2 * PI) * sampleInterval) / (1000 * 1000);
                float[] temp = new float[data.Length];

                temp[0] = alpha * data[0];
                for (int i = 1; i < temp.Length; ++i)
                {
                    temp[i] = alpha * data[i] + (1 - alpha) * temp[i - 1];
                }

                return temp;
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="data"></param>
            /// <param name="SignalType"></param>
            /// <param name="Sensitivity"></param>
            /// <param name="SampleGain"></param>
            /// <param name="isWp"></param>
            /// <returns></returns>
            private float[] GetPhyData(short[] data, int SignalType, float Sensitivity, short SampleGain,int isWp)
            {
                // Converts counts to physical units with one factor for the whole channel.
                // Velocity signals use 49050.004 / (32768 × gain × sensitivity), doubled when isWp
                // is 1. Other signals use 50 / (32768 × gain × sensitivity), divided by 500 when
                // isWp is 1, then multiplied by 1000.
                float AdRef = 1.0f;
                if (SignalType == 0)
                {
                    // With gain 1 and sensitivity 1 this factor is about 1.497, so a count of 1000
                    // becomes about 1497.
                    AdRef = 49050.004f / (32768 * SampleGain*Sensitivity);
                    if (isWp==1)
                        AdRef *= 2;
                }
                else
                {
                    // With gain 1 and sensitivity 1 this gives about 1.526 per count after the
                    // multiply by 1000, or about 0.00305 when isWp is 1.
                    AdRef = 50.0f / (32768 * SampleGain*Sensitivity);
                    if (isWp == 1)
                        AdRef /= 500;
                    AdRef *= 1000;

                }
                float[] fData = new float[data.Length];

                for (int j = 0; j < fData.Length; ++j)
                {
                    fData[j] = data[j] * AdRef;
                }
                return fData;
            }
            /// <summary>
            /// 去直流
            /// </summary>
            /// <param name="data">原始数据</param>
            /// <param name="start">从第几个数据开始计算基线</param>
            /// <param name="length">计算基线的长度</param>
            /// <returns></returns>
            private float[] ResultRemoveDC(float[] data, int start, int length)
            {
                // Works like RemoveDC but sums in float, so the mean keeps the fractional part of
                // float inputs.
                float count = 0;
                for (int j = start; j < (start + length); ++j)
                {
                    count += data[j];
                }

                float fValue = count / length;
                float[] fData;
                fData = new float[data.Length];

                for (int j = 0; j < fData.Length; ++j)
                {
                    fData[j] = (data[j] - fValue);
                }
                return fData;
            }
            /// <summary>
            /// 积分
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            private float[] ResultIntegral(float[] data,float rate)
            {
                float[] temp = new float[data.Length];

                temp[0] = 0;
                for (int i = 1; i < temp.Length - 1; ++i)
                {
                    temp[i] = temp[i - 1] + (data[i - 1] + 4 * data[i] + data[i + 1]) / 6;
                }

                temp[temp.Length - 1] = temp[temp.Length - 2];
                // After the same weighted sum as Integral, every value from index 1 on is
                // multiplied by rate / 1000; index 0 is already 0. With rate 25, a sum of 40
                // becomes 1.
                for (int i = 1; i < temp.Length; ++i)
                {
                    temp[i] = temp[i] * rate / 1000;
                }
                return temp;
            }
            /// <summary>
            /// 滤波
            /// </summary>
            /// <param name="data"></param>
            /// <param name="freq">待滤的频率Hz</param>
            /// <param name="sampleInterval">采样间隔</param>
            /// <returns></returns>
            private float[] ResultFilter(float[] data, short freq, float sampleInterval)
            {
                const float PI = 3.1415927F;
                // Uses the same coefficient and recursion as Filter.
                float alpha = ((freq * 2 * PI) * sampleInterval) / (1000 * 1000);
                float[] temp = new float[data.Length];

                temp[0] = alpha * data[0];
                for (int i = 1; i < temp.Length; ++i)
                {
                    temp[i] = alpha * data[i] + (1 - alpha) * temp[i - 1];
                }

                return temp;
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="data"></param>
            /// <param name="length"></param>
            /// <param name="pile_head"></param>
            /// <param name="pile_bot"></param>
            /// <param name="cur"></param>
            /// <param name="pile_exp"></param>
            /// <returns></returns>
            protected float[] ResultExpAmp(float[] data, int length, int pile_head, int pile_bot, int cur, float pile_exp)
            {
                int i, j;

                double factor = 0;
                float eps;

                // ftemp starts as a copy, so a negative pile_exp returns the input values
                // unchanged.
                float[] ftemp = new float[data.Length];
                for (i = 0; i < ftemp.Length; i++)
                {
                    ftemp[i] = data[i];
                }
                

                if (pile_exp < 0)
                    return ftemp;

                // A ramp start of 200 or more is replaced by 64.
                if (cur >= 200)
                {
                    cur = 64;
                }

                // The ramp ends at pile_bot when pile_bot lies after cur; otherwise it runs to the
                // last sample. In both cases j becomes the number of ramp steps.
                if (pile_bot > cur)
                {
                    j = pile_bot - cur;
                    i = pile_bot;
                }
                else
                {
                    j = length - cur;
                    i = length - 1;
                }


                // eps makes the factor reach pile_exp at the end of the ramp. With pile_exp 4, cur
                // 64 and pile_bot 164, eps is ln 4 / 100, so sample 64 is multiplied by about
                // 1.014 and sample 163 by 4.
                eps = (float)(Math.Log(pile_exp) / j);

                j = cur;

                while (j < i)
                {
                    factor = Math.Exp(eps * (j - cur + 1));
                    float value = data[j] * (float)factor;
                    data[j] = value;

                    j++;
                }

                // Every sample from the ramp end to length - 1 gets the full factor, so in that
                // example samples from 164 on are multiplied by 4.
                for (j = i; j < length; j++)
                {
                    data[j] *= pile_exp;
                }
                // The scaled values are written into data itself and then copied into ftemp, so
                // the caller's array changes as well.
                for (i = 0; i < ftemp.Length; i++)
                {
                    ftemp[i] = data[i];
                }
                return ftemp;
            }

            /// <summary>
            /// 桩头定位
            /// </summary>
            /// <param name="data"></param>
            /// <returns>桩头在当前速度数据中的位置</returns>
            protected virtual short GetPileHead(float[] data)
            {
                // Searches indices 1 to Length / 4 - 1 for the largest absolute value and returns
                // its index. It returns 0 when no sample there is larger than data[0]. For 1024
                // samples only indices up to 255 are searched, and a tie keeps the earlier index.
                short headDataId = 0;
                short preDataId = 0;
                float max_data = Math.Abs(data[0]);
                for (headDataId = 1; headDataId < data.Length / 4; headDataId++)
                {
                    float cur_data = Math.Abs(data[headDataId]);

                    if (cur_data > max_data)
                    {
                        max_data = cur_data;
                        preDataId = headDataId;
                    }
                }
                return preDataId;
            }

            #endregion
        }
        #endregion

        #region 底层类

        #region Tag strcut 字体格式
        /// <summary>
        /// 字体格式
        /// </summary>
        internal struct tagDcFontStyle
        {
            /// <summary>
            /// 字体高度
            /// </summary>
            public float fHeight;
            /// <summary>
            /// 字体颜色
            /// </summary>
            public Color Color;
            /// <summary>
            /// 字体名
            /// </summary>
            public string strName;
        }
        #endregion

        #region Tag strcut 线条格式
        /// <summary>
        /// 线条格式
        /// </summary>
        internal struct tagDcLineStyle
        {
            /// <summary>
            /// 线条样式
            /// </summary>
            public DashStyle PenStyle;
            /// <summary>
            /// 线条宽度
            /// </summary>
            public float fWidth;
            /// <summary>
            /// 线条颜色
            /// </summary>
            public Color Color;
        }
        #endregion

        #region Tag strcut 标注点格式
        /// <summary>
        /// 标注点格式
        /// </summary>
        internal struct tagDcDotStyle
        {
            /// <summary>
            /// 标注点大小
            /// </summary>
            public float fDiameter;
            /// <summary>
            /// 标注点颜色
            /// </summary>
            public Color Color;
            /// <summary>
            /// 标注点颜色
            /// </summary>
            public bool bIsFilled;
        }
        #endregion

        #region Tag strcut 曲线格式
        /// <summary>
        /// 曲线格式
        /// </summary>
        internal struct tagDcCurveFormat
        {
            /// <summary>
            /// 坐标系样式
            /// </summary>
            public tagDcLineStyle CoordinateStyle;
            /// <summary>
            /// 加载载荷曲线样式
            /// </summary>
            public tagDcLineStyle LoadCurveStyle;
            /// <summary>
            /// 缺陷指示样式
            /// </summary>
            public tagDcLineStyle DefectStyle;
            /// <summary>
            /// 标注线样式
            /// </summary>
            public tagDcLineStyle LabelLineStyle;
            /// <summary>
            /// 桩底指示样式
            /// </summary>
            public tagDcLineStyle PileBotStyle;
            /// <summary>
            /// 题字体样式-英文
            /// </summary>
            public tagDcFontStyle TitleFontEn;
            /// <summary>
            /// 题字体样式-中文
            /// </summary>
            public tagDcFontStyle TitleFontCn;
            /// <summary>
            /// 标注字体
            /// </summary>
            public tagDcFontStyle ScaleFont;
            /// <summary>
            /// 标注值字体
            /// </summary>
            public tagDcFontStyle LabelFont;
            /// <summary>
            /// 标注点样式
            /// </summary>
            public tagDcDotStyle DotStyle;
            /// <summary>
            /// 标注点样式（曲线之上）
            /// </summary>
            public tagDcDotStyle UpDotStyle;
            /// <summary>
            /// 坐标系网格数（只在右下坐标系中有效）
            /// </summary>
            public int nGridNum;
            /// <summary>
            /// 坐标系刻度线长度
            /// </summary>
            public float fLongScale;
            /// <summary>
            /// 坐标系小刻度线长度
            /// </summary>
            public float fShortScale;
            /// <summary>
            /// 坐标系箭头宽度
            /// </summary>
            public float fArrowWidth;
            /// <summary>
            /// 坐标系箭头高度
            /// </summary>
            public float fArrowHeight;
            /// <summary>
            /// 背景颜色
            /// </summary>
            public Color crBkgnd;
        }
        #endregion


        /// <summary>
        /// 
        /// </summary>
        internal class Curve
        {
            #region protected fields
            /// <summary>
            /// The Curve reads the document's channels, result values and m_IsShowParam directly
            /// through m_Doc.
            /// </summary>
            protected DcDoc m_Doc;
            /// <summary>
            /// m_Style starts with sizes measured against a 1000-pixel square. OnPrepareDC scales
            /// them in place to the image's smaller side, so a second OnDraw on the same object
            /// would scale them again.
            /// </summary>
            protected tagDcCurveFormat m_Style;
            /// <summary>
            /// CreateGdiObject creates these pens, brushes and fonts, and DeleteGdiObject disposes
            /// them within the same OnDraw.
            /// </summary>
            protected Pen m_PenCoordinate;
            protected Pen m_PenLoad;
            protected Pen m_PenRedDefect;
            protected Pen m_PenLabel;
            protected Pen m_PenDot;
            protected Brush m_BrushDot;
            protected Pen m_PenBot;
            protected Pen m_PenUpDot;
            protected Brush m_BrushUpDot;
            protected Font m_FontTitleEn;
            protected Font m_FontTitleCn;
            protected Font m_FontScale;
            protected Font m_FontLable;
            /// <summary>
            /// The Graphics state saved when drawing starts; DeleteGdiObject restores it.
            /// </summary>
            private System.Drawing.Drawing2D.GraphicsState m_GdiState;

            /// <summary>
            /// m_rcWindow is the whole image and m_rcImage is the same area inset by 1% of the
            /// smaller side. m_rcCurve is the plot frame, and m_rcParam is the band for parameter
            /// text above it.
            /// </summary>
            protected RectangleF m_rcWindow;
            protected RectangleF m_rcImage;
            protected RectangleF m_rcCurve;
            protected RectangleF m_rcParam;
            /// <summary>
            /// m_fXMax is the record length in milliseconds, and m_fYMax is the peak value behind
            /// the Y labels and scale.
            /// </summary>
            protected float m_fXMax;
            protected float m_fXMin;
            protected float m_fYMax;
            protected float m_fYMin;
            /// <summary>
            /// m_fYScale is pixels per physical unit and m_fXScale is pixels per sample;
            /// OnPrepareDC sets both.
            /// </summary>
            protected float m_fYScale;
            protected float m_fXScale;
            protected string m_strScaleX;
            /// <summary>
            /// The pile-bottom offset from the head, in samples, set by GetPileBottom.
            /// </summary>
            protected float m_pileBot;
            protected string m_strScaleY;
            protected string m_strTitle;

            protected int m_nWidth;
            protected int m_nHeight;
            /// <summary>
            /// An index into m_Doc.Channel, so it must lie within that array.
            /// </summary>
            protected int m_SelectChannel;
            protected bool m_IsShowSource;
            protected bool m_IsShowParam;
            #endregion

            #region Property
            /// <summary>
            /// 
            /// </summary>
            public string strScaleX
            {
                get { return this.m_strScaleX; }
                set { this.m_strScaleX = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public string strScaleY
            {
                get { return this.m_strScaleY; }
                set { this.m_strScaleY = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public string Title
            {
                get { return this.m_strTitle; }
                set { this.m_strTitle = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public int Width
            {
                get { return this.m_nWidth; }
                // Values of 15 or less are ignored and the previous size is kept; Height below
                // does the same.
                set { if (value > 15) this.m_nWidth = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public int Height
            {
                get { return this.m_nHeight; }
                set { if (value > 15) this.m_nHeight = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public int SelectChannel
            {
                get { return m_SelectChannel; }
                set { m_SelectChannel = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public bool IsShowSource
            {
                get { return m_IsShowSource; }
                set { m_IsShowSource = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public bool IsShowParam
            {
                get { return m_IsShowParam; }
                set { m_IsShowParam = value; }
            }
            /// <summary>
            /// These fields are separate from m_fXScale and m_fYScale; setting them does not change
            /// the drawing scale.
            /// </summary>
            protected float m_fYSacle;
            protected float m_fXSacle;

            /// <summary>
            /// 
            /// </summary>
            public float fYSacle
            {
                get { return this.m_fYSacle; }
                set { this.m_fYSacle = value; }
            }
            /// <summary>
            /// 
            /// </summary>
            public float fXSacle
            {
                get { return this.m_fXSacle; }
                set { this.m_fXSacle = value; }
            }
            #endregion

            /// <summary>
            /// 
            /// </summary>
            /// <param name="Doc"></param>
            public Curve(DcDoc Doc)
            {
                // The image size is copied once here, so later changes to the document's
                // ImageWidth or ImageHeight do not reach this Curve.
                this.m_Doc = Doc;
                InitCurveFormat(ref this.m_Style);

                this.m_nWidth = Doc.ImageWidth;
                this.m_nHeight = Doc.ImageHeight;
                this.m_SelectChannel = 0;

                // Starting values only; CalcMaxMinValue and OnPrepareDC replace them at the start
                // of every OnDraw.
                this.m_fYScale = 1f;
                this.m_fXScale = 1f;
                this.m_rcWindow = new RectangleF();
                this.m_rcImage = this.m_rcWindow;
                this.m_rcCurve = this.m_rcImage;
                this.m_rcParam = this.m_rcImage;
                this.m_fXMin = this.m_fYMin = 0;
                this.m_fXMax = 1.0f;
                this.m_fYMax = 0.1f;
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            public virtual void OnDraw(Graphics Graphics)
            {

                // The order matters. CalcMaxMinValue finds the peak and pile bottom that
                // OnPrepareDC needs for the Y scale. The GDI objects must exist before any
                // drawing, and DeleteGdiObject comes last to restore the state and free them.
                CalcMaxMinValue();
                OnPrepareDC(Graphics);
                CreateGdiObject(Graphics);
                DrawPrintParam(Graphics);
                DrawXCoordinate(Graphics);
                DrawYCoordinate(Graphics);
                DrawCurve(Graphics);
                DrawResultCurve(Graphics);
                DrawLabel(Graphics);

                DeleteGdiObject(Graphics);
            }
            #region protected method
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Style"></param>
            protected virtual void InitCurveFormat(ref tagDcCurveFormat Style)
            {

                // Every line style starts as a solid teal line of width 0, which GDI+ draws one
                // pixel wide, and the copies are then changed field by field. Because
                // tagDcLineStyle is a struct, each assignment makes a separate copy.
                tagDcLineStyle LineStyle;
                LineStyle = new tagDcLineStyle();

                LineStyle.Color = System.Drawing.Color.FromArgb(0, 128, 128);
                LineStyle.PenStyle = DashStyle.Solid;
                LineStyle.fWidth = 0;
                Style.CoordinateStyle = LineStyle;
                Style.LoadCurveStyle = LineStyle;
                Style.DefectStyle = LineStyle;
                Style.LabelLineStyle = LineStyle;
                Style.PileBotStyle = LineStyle;

                Style.CoordinateStyle.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                Style.LabelLineStyle.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                Style.LabelLineStyle.PenStyle = DashStyle.DashDot;
                Style.PileBotStyle.PenStyle = DashStyle.Dash;
                Style.PileBotStyle.Color = System.Drawing.Color.FromArgb(25, 12, 20);

                Style.DefectStyle.Color = System.Drawing.Color.FromArgb(255, 20, 20);
                Style.DefectStyle.PenStyle = DashStyle.DashDot;

                // Font heights of 30 and 50 use the same 1000-unit scale. The Chinese title font
                // copies the English one and changes only the font name.
                tagDcFontStyle FontStyle;
                FontStyle.Color = System.Drawing.Color.FromArgb(0, 0, 255);
                FontStyle.fHeight = 30;
                FontStyle.strName = "Times New Roman";
                Style.ScaleFont = FontStyle;
                Style.LabelFont = FontStyle;
                Style.LabelFont.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                Style.TitleFontEn = FontStyle;
                Style.TitleFontEn.fHeight = 50;
                Style.TitleFontCn = Style.TitleFontEn;
                Style.TitleFontCn.strName = "宋体";
                Style.DotStyle.bIsFilled = true;
                Style.DotStyle.Color = System.Drawing.Color.FromArgb(0, 128, 128);
                Style.DotStyle.fDiameter = 12;
                Style.UpDotStyle.bIsFilled = false;
                Style.UpDotStyle.Color = System.Drawing.Color.FromArgb(255, 128, 0);
                Style.UpDotStyle.fDiameter = 10;
                Style.nGridNum = 0;
                Style.fLongScale = 14;
                Style.fShortScale = 8;
                Style.fArrowWidth = 45;
                Style.fArrowHeight = 11;

                Style.crBkgnd = System.Drawing.Color.FromArgb(255, 255, 255);
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void OnPrepareDC(Graphics Graphics)
            {


                this.m_rcWindow = new RectangleF(0, 0, this.m_nWidth, this.m_nHeight);
                this.m_rcImage = this.m_rcWindow;
                // a is the window's smaller side; for 640 by 320 it is 320. The image area is then
                // inset by 3.2 pixels on each side, to 633.6 by 313.6.
                float a = Math.Min(this.m_rcImage.Width, this.m_rcImage.Height);
                this.m_rcImage.Inflate(-0.01f * a, -0.01f * a);

                this.m_rcCurve = this.m_rcImage;
                // The plot frame takes the middle 90% of the width and 75% of the height. It
                // starts 8% down when parameters are shown, leaving room for the text band, or 5%
                // down otherwise. For 633.6 by 313.6 the frame is 570.24 wide and 235.2 tall.
                this.m_rcCurve.X += this.m_rcImage.Width * 0.05f;
                this.m_rcCurve.Width -= this.m_rcImage.Width * 0.1f;
                if (this.m_Doc.m_IsShowParam)
                {
                    this.m_rcCurve.Y += this.m_rcImage.Height * 0.08f;
                    this.m_rcCurve.Height -= this.m_rcImage.Height * 0.25f;
                }
                else
                {
                    this.m_rcCurve.Y += this.m_rcImage.Height * 0.05f;
                    this.m_rcCurve.Height -= this.m_rcImage.Height * 0.25f;
                }
                // The parameter band starts 3% down and is 20% of the height when shown, or 0
                // otherwise.
                this.m_rcParam = this.m_rcImage;
                this.m_rcParam.X += this.m_rcImage.Width * 0.05f;
                this.m_rcParam.Width -= this.m_rcImage.Width * 0.1f;
                if (this.m_Doc.m_IsShowParam)
                {
                    this.m_rcParam.Y += this.m_rcImage.Height * 0.03f;
                    this.m_rcParam.Height = this.m_rcImage.Height * 0.2f;
                }
                else
                {
                    this.m_rcParam.Y += this.m_rcImage.Height * 0.03f;
                    this.m_rcParam.Height = 0;
                }
                // fScale turns the 1000-unit sizes into pixels. For a smaller side of 320 it is
                // 0.32, so the 30 scale font becomes 9.6 pixels and the 50 title becomes 16.
                float fScale = a / 1000.0f;

                // Widths under 1 become 0 instead of being scaled. The default widths are all 0,
                // so every line stays one pixel wide.
                this.m_Style.CoordinateStyle.fWidth = (this.m_Style.CoordinateStyle.fWidth < 1.0f ? 0 : (this.m_Style.CoordinateStyle.fWidth * fScale));
                this.m_Style.LoadCurveStyle.fWidth = (this.m_Style.LoadCurveStyle.fWidth < 1.0f ? 0 : (this.m_Style.LoadCurveStyle.fWidth * fScale));
                this.m_Style.DefectStyle.fWidth = (this.m_Style.DefectStyle.fWidth < 1.0f ? 0 : (this.m_Style.DefectStyle.fWidth * fScale));
                this.m_Style.LabelLineStyle.fWidth = (this.m_Style.LabelLineStyle.fWidth < 1.0f ? 0 : (this.m_Style.LabelLineStyle.fWidth * fScale));
                this.m_Style.PileBotStyle.fWidth = (this.m_Style.PileBotStyle.fWidth < 1.0f ? 0 : (this.m_Style.PileBotStyle.fWidth * fScale));
                this.m_Style.TitleFontEn.fHeight *= fScale;
                this.m_Style.TitleFontCn.fHeight *= fScale;
                this.m_Style.ScaleFont.fHeight *= fScale;
                this.m_Style.LabelFont.fHeight *= fScale;
                this.m_Style.DotStyle.fDiameter *= fScale;
                this.m_Style.UpDotStyle.fDiameter *= fScale;
                this.m_Style.fLongScale *= fScale;
                this.m_Style.fShortScale *= fScale;
                this.m_Style.fArrowWidth *= fScale;
                this.m_Style.fArrowHeight *= fScale;

                Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                // Window and image are the same size here, so this translation moves by zero.
                Graphics.TranslateTransform((float)((this.m_nWidth - this.m_rcWindow.Width) / 2.0), (float)((this.m_nHeight - this.m_rcWindow.Height) / 2.0));
                Graphics.Clear(this.m_Style.crBkgnd);

                // m_fXScale spreads the channel's samples across the frame width; for example,
                // 570.24 / 1024 is about 0.557 pixels per sample. m_fYScale lets the peak reach
                // 95% of half the frame height, because the zero line is the middle of the frame.
                this.m_fXScale = this.m_rcCurve.Width / this.m_Doc.Channel[this.m_SelectChannel].SampleLength;
                this.m_fYScale = (this.m_rcCurve.Height * 0.95f) / 2 / this.m_fYMax;
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void CreateGdiObject(Graphics Graphics)
            {
                // The state is saved before any drawing changes so that DeleteGdiObject can
                // restore it.
                this.m_GdiState = Graphics.Save();
                this.m_PenCoordinate = new Pen(this.m_Style.CoordinateStyle.Color, this.m_Style.CoordinateStyle.fWidth);
                this.m_PenCoordinate.DashStyle = this.m_Style.CoordinateStyle.PenStyle;
                this.m_PenLabel = new Pen(this.m_Style.LabelLineStyle.Color, this.m_Style.LabelLineStyle.fWidth);
                this.m_PenLabel.DashStyle = this.m_Style.LabelLineStyle.PenStyle;
                this.m_PenLoad = new Pen(this.m_Style.LoadCurveStyle.Color, this.m_Style.LoadCurveStyle.fWidth);
                this.m_PenLoad.DashStyle = this.m_Style.LoadCurveStyle.PenStyle;

                this.m_PenRedDefect = new Pen(this.m_Style.DefectStyle.Color, this.m_Style.DefectStyle.fWidth);
                this.m_PenRedDefect.DashStyle = this.m_Style.DefectStyle.PenStyle;

                this.m_PenBot = new Pen(this.m_Style.PileBotStyle.Color, this.m_Style.PileBotStyle.fWidth);
                this.m_PenBot.DashStyle = this.m_Style.PileBotStyle.PenStyle;

                this.m_PenDot = new Pen(this.m_Style.DotStyle.Color, 0);
                this.m_PenDot.DashStyle = DashStyle.Dot;
                this.m_BrushDot = new SolidBrush(this.m_Style.DotStyle.Color);
                this.m_PenUpDot = new Pen(this.m_Style.UpDotStyle.Color, 0);
                this.m_PenUpDot.DashStyle = DashStyle.Solid;
                this.m_BrushUpDot = new SolidBrush(this.m_Style.UpDotStyle.Color);
                // Font sizes are given in pixels so they follow the scaled heights whatever the
                // image resolution.
                this.m_FontTitleEn = new System.Drawing.Font(this.m_Style.TitleFontEn.strName, this.m_Style.TitleFontEn.fHeight, GraphicsUnit.Pixel);
                this.m_FontTitleCn = new System.Drawing.Font(this.m_Style.TitleFontCn.strName, this.m_Style.TitleFontCn.fHeight, GraphicsUnit.Pixel);
                this.m_FontScale = new System.Drawing.Font(this.m_Style.ScaleFont.strName, this.m_Style.ScaleFont.fHeight, GraphicsUnit.Pixel);
                this.m_FontLable = new Font(this.m_Style.LabelFont.strName, this.m_Style.LabelFont.fHeight, GraphicsUnit.Pixel);
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void DeleteGdiObject(Graphics Graphics)
            {
                Graphics.Restore(this.m_GdiState);


                this.m_PenCoordinate.Dispose();
                this.m_PenLoad.Dispose();
                this.m_PenRedDefect.Dispose();
                this.m_PenLabel.Dispose();
                this.m_PenDot.Dispose();
                this.m_PenBot.Dispose();
                this.m_PenUpDot.Dispose();
                this.m_BrushDot.Dispose();
                this.m_BrushUpDot.Dispose();
                this.m_FontTitleEn.Dispose();
                this.m_FontTitleCn.Dispose();
                this.m_FontScale.Dispose();
                this.m_FontLable.Dispose();
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            /// <param name="TopPoint"></param>
            /// <param name="bVert"></param>
            protected virtual void DrawArrow(Graphics Graphics, PointF TopPoint, bool bVert)
            {
                // Builds a filled triangle from TopPoint, reaching back along the axis by
                // fArrowWidth and across it by fArrowHeight. Vertical arrows point up and
                // horizontal ones point right.
                System.Drawing.PointF[] Points;
                byte[] Types;
                Points = new System.Drawing.PointF[4];
                Types = new byte[4];
                Points[0] = TopPoint;
                Points[3] = TopPoint;
                if (bVert)
                {
                    Points[1].Y = Points[2].Y = TopPoint.Y + this.m_Style.fArrowWidth;
                    Points[1].X = TopPoint.X - this.m_Style.fArrowHeight / 2;
                    Points[2].X = TopPoint.X + this.m_Style.fArrowHeight / 2;
                }
                else
                {
                    Points[1].X = Points[2].X = TopPoint.X - this.m_Style.fArrowWidth;
                    Points[1].Y = TopPoint.Y - this.m_Style.fArrowHeight / 2;
                    Points[2].Y = TopPoint.Y + this.m_Style.fArrowHeight / 2;
                }
                // Path point type 0 starts the figure and type 1 draws a line to the next point.
                // The last point repeats the tip, which closes the triangle.
                Types[0] = 0;
                Types[1] = 1;
                Types[2] = 1;
                Types[3] = 1;
                System.Drawing.Drawing2D.GraphicsPath ArrowPath = new System.Drawing.Drawing2D.GraphicsPath(Points, Types);
                ArrowPath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                System.Drawing.SolidBrush ArrowBrush = new SolidBrush(this.m_Style.CoordinateStyle.Color);
                // Anti-aliasing is switched on only for the arrow fill and set back to Default
                // afterwards.
                Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                Graphics.FillPath(ArrowBrush, ArrowPath);
                Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                ArrowBrush.Dispose();
                ArrowPath.Dispose();
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void DrawTitle(Graphics Graphics)
            {
                DrawTitle(Graphics, this.m_strTitle);
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void DrawPrintParam(Graphics Graphics)
            {
                DrawPrintParam(Graphics, this.m_IsShowParam);
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            /// <param name="strTitle"></param>
            protected virtual void DrawTitle(Graphics Graphics, string strTitle)
            {
                if (strTitle == null) return;
                if (strTitle.Length <= 0) return;

                RectangleF rcTitle = this.m_rcImage;
                // The title sits a quarter of the way down the gap between the image top and the
                // frame top, centred across the width.
                rcTitle.Y += (this.m_rcCurve.Top - this.m_rcImage.Top) / 4.0f;
                StringFormat strFormat = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.NoClip);
                strFormat.Alignment = System.Drawing.StringAlignment.Center;
                strFormat.LineAlignment = System.Drawing.StringAlignment.Near;
                SolidBrush Brush = new SolidBrush(this.m_Style.TitleFontEn.Color);
                Graphics.DrawString(strTitle, m_FontTitleEn, Brush, rcTitle, strFormat);
                Brush.Dispose();
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            /// <param name="isShowParam"></param>
            protected virtual void DrawPrintParam(Graphics Graphics, bool isShowParam)
            {
                if (!isShowParam)
                    return;
                string strText = "";
                StringFormat strFormat = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.NoClip);
                SolidBrush Brush = new SolidBrush(this.m_Style.ScaleFont.Color);
                PointF ParamPos;
                int i = 0;
                float posX;
                ParamPos = new PointF();
                // The six labels share the band width equally. Each starts one font size into its
                // slot and sits half a font size above the band top.
                posX = this.m_rcParam.Width / 6;
                ParamPos.Y = this.m_rcParam.Y - this.m_FontScale.Size / 2;
                for (i = 0; i < 6; i++)
                {
                    ParamPos.X = this.m_rcParam.Left + posX * i + this.m_FontScale.Size;
                    if (i == 0) strText = "桩号:" + this.m_Doc.PileNo;
                    else if (i == 1) strText = "桩径:" + this.m_Doc.PileDiameter;
                    else if (i == 2) strText = "强度:" + this.m_Doc.ConcreteStrength;
                    else if (i == 3) strText = String.Format("波速:" + this.m_Doc.PileVelocity.ToString());
                    else if (i == 4)
                    {
                        // Any grade outside 1 to 4, including the default 0, shows no class.
                        switch (this.m_Doc.PileGrade)
                        {
                            case 1:
                                strText = "类别:I类";
                                break;
                            case 2:
                                strText = "类别:Ⅱ类";
                                break;
                            case 3:
                                strText = "类别:Ⅲ类";
                                break;
                            case 4:
                                strText = "类别:Ⅳ类";
                                break;
                            default:
                                strText = "类别:";
                                break;
                        }
                    }
                    else if (i == 5)
                    {
                        // The test time is formatted by DateTime.ToString with the current
                        // culture, unlike the fixed pattern in ToJson. It is shifted left by three
                        // font sizes to fit its longer text.
                        strText = "测试时间:" + this.m_Doc.TestTime.ToString();
                        ParamPos.X -= this.m_FontScale.Size * 3;
                    }
                    Graphics.DrawString(strText, m_FontScale, Brush, ParamPos, strFormat);
                }
                Brush.Dispose();
            }
            /// <summary>
            /// 坐标系水平坐标系
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void DrawXCoordinate(Graphics Graphics)
            {

                // Draws the plot frame, a dotted zero line across the middle, the X axis along the
                // bottom, and the axis arrow at its right end.
                Graphics.DrawRectangle(this.m_PenLoad, this.m_rcCurve.Left, this.m_rcCurve.Top, this.m_rcCurve.Width, this.m_rcCurve.Height);
                Graphics.DrawLine(this.m_PenDot, this.m_rcCurve.Left, this.m_rcCurve.Top + this.m_rcCurve.Height / 2, this.m_rcCurve.Right, this.m_rcCurve.Top + this.m_rcCurve.Height / 2);
                Graphics.DrawLine(this.m_PenCoordinate, this.m_rcCurve.Left - 0.5f, this.m_rcCurve.Bottom, this.m_rcCurve.Right, this.m_rcCurve.Bottom);
                DrawArrow(Graphics, new PointF(this.m_rcCurve.Right, this.m_rcCurve.Bottom), false);

                StringFormat strFormat = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.NoClip);
                SolidBrush Brush = new SolidBrush(this.m_Style.ScaleFont.Color);
                PointF ScalePos;
                ScalePos = new System.Drawing.PointF();

                if (this.m_strScaleX != null)
                {
                    if (this.m_strScaleX.Length > 0)
                    {
                        ScalePos.X = this.m_rcCurve.Right;
                        ScalePos.Y = this.m_rcCurve.Bottom - this.m_Style.fLongScale;
                        strFormat.LineAlignment = System.Drawing.StringAlignment.Far;
                        strFormat.Alignment = System.Drawing.StringAlignment.Far;
                        Graphics.DrawString(this.m_strScaleX, m_FontScale, Brush, ScalePos, strFormat);
                    }
                }

                strFormat.Alignment = System.Drawing.StringAlignment.Far;
                strFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                ScalePos.Y = this.m_rcCurve.Bottom + (this.m_Style.fLongScale * 8) / 5;
                string strTemp;
                int i = 0;
                int iSamp1 = 0;

                float fStart = this.m_rcCurve.Bottom;
                float fEnd = (this.m_rcCurve.Bottom - this.m_Style.fLongScale);
                float fCurLong = (this.m_rcCurve.Bottom - this.m_Style.fShortScale);

                // Minor ticks every 20 samples start at the pile head, up to 50 of them, and stop
                // once past the last sample. Every fifth tick, 100 samples apart, is long and
                // carries a distance label.
                for (i = 0; i < 50; i++)
                {
                    iSamp1 = i * 20;

                    int IndexNo = (iSamp1 + this.m_Doc.Channel[this.m_SelectChannel].HeadIndex);
                    if (IndexNo > this.m_Doc.Channel[this.m_SelectChannel].SampleLength)
                    {
                        break;
                    }


                    float iX = this.m_rcCurve.Left + IndexNo * this.m_fXScale;
                    Graphics.DrawLine(this.m_PenCoordinate, iX, fStart, iX, fCurLong);

                    if (i % 5 == 0)
                    {
                        Graphics.DrawLine(this.m_PenCoordinate, iX, fStart, iX, fEnd);
                        // The label is the one-way distance from the head: time in milliseconds ×
                        // PileVelocity / 2000. At i = 5 with a 25 µs interval the time is 2.5 ms,
                        // and 3600 × 2.5 / 2000 gives the label 4.50.
                        float tempTime = iSamp1 * this.m_Doc.Channel[this.m_SelectChannel].SampleInterval / 1000.0f;
                        float dispLength = this.m_Doc.PileVelocity * tempTime / 2000;
                        strTemp = String.Format("{0:F2}", dispLength);
                        ScalePos.X = iX + this.m_FontScale.Size;
                        Graphics.DrawString(strTemp, m_FontScale, Brush, ScalePos, strFormat);
                    }
                }

                Brush.Dispose();
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void DrawYCoordinate(Graphics Graphics)
            {

                // The middle of the frame, the same zero line that DrawCurve uses.
                float fZeroY = (this.m_rcCurve.Bottom - this.m_rcCurve.Height / 2);
                DrawArrow(Graphics, new PointF(this.m_rcCurve.Left, this.m_rcCurve.Top), true);
                StringFormat strFormat = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.NoClip);
                SolidBrush Brush = new SolidBrush(this.m_Style.ScaleFont.Color);
                PointF ScalePos;
                ScalePos = new System.Drawing.PointF();

                if (this.m_strScaleY != null)
                {
                    if (this.m_strScaleY.Length > 0)
                    {
                        ScalePos.X = this.m_rcCurve.Left + this.m_Style.fLongScale;
                        ScalePos.Y = this.m_rcCurve.Top;
                        strFormat.Alignment = System.Drawing.StringAlignment.Near;
                        strFormat.LineAlignment = System.Drawing.StringAlignment.Near;
                        Graphics.DrawString(this.m_strScaleY, m_FontScale, Brush, ScalePos, strFormat);
                    }
                }

                strFormat.Alignment = System.Drawing.StringAlignment.Far;
                strFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                ScalePos.X = this.m_rcCurve.Left - this.m_Style.fLongScale * 6 / 5;
                float fYScaleLen = this.m_rcCurve.Height * 9.0f / 10.0f;
                string strTemp;
                int i = 0;
                // Eleven labels from -5 to 5 are spaced over 90% of the frame height. With m_fYMin
                // at 0 they read m_fYMax × i / 5, so a peak of 2.0 gives -2.00 to 2.00 in steps of
                // 0.40.
                for (i = -5; i < 6; i++)
                {
                    ScalePos.Y = fZeroY - fYScaleLen * i / 10.0f;

                    float fValue = this.m_fYMin + (this.m_fYMax - this.m_fYMin) * i / 5;
                    strTemp = String.Format("{0:F2}", fValue);
                    Graphics.DrawString(strTemp, m_FontScale, Brush, ScalePos, strFormat);
                }

                Brush.Dispose();

                float fStart, fEnd, fCurLong;
                fStart = this.m_rcCurve.Left;
                fEnd = this.m_rcCurve.Left - this.m_Style.fLongScale;
                fCurLong = this.m_rcCurve.Left - this.m_Style.fShortScale;

                // Upward ticks: a long tick at each of the six label heights, and four short ticks
                // between each pair.
                for (i = 0; i < 6; i++)
                {
                    float ix = fZeroY - fYScaleLen * i / 10.0f;

                    Graphics.DrawLine(this.m_PenCoordinate, fStart, ix, fEnd, ix);

                    if (i < 5)
                    {
                        for (int j = 1; j < 5; j++)
                        {
                            ix = fZeroY - fYScaleLen * (i * 5 + j) / 50;
                            Graphics.DrawLine(this.m_PenCoordinate, fStart, ix, fCurLong, ix);
                        }
                    }
                }

                // The downward ticks mirror those above. The long tick at i = 0 is skipped because
                // the upward loop already drew it on the zero line.
                for (i = 0; i < 6; i++)
                {
                    float ix = fZeroY + fYScaleLen * i / 10.0f;

                    if (i > 0)
                    {
                        Graphics.DrawLine(this.m_PenCoordinate, fStart, ix, fEnd, ix);
                    }

                    if (i < 5)
                    {
                        for (int j = 1; j < 5; j++)
                        {
                            ix = fZeroY + fYScaleLen * (i * 5 + j) / 50;
                            Graphics.DrawLine(this.m_PenCoordinate, fStart, ix, fCurLong, ix);
                        }
                    }
                }
            }
            /// <summary>
            /// 畫結果曲線
            /// </summary>
            /// <param name="Graphics"></param>
            protected virtual void DrawResultCurve(Graphics Graphics)
            {

            }
            /// <summary>
            /// 
            /// </summary>
            protected virtual void GetPileBottom()
            {
                // The pile-bottom offset from the head in samples, from the result length and
                // velocity, the same inputs as the time passed to ChannelData. With 20, 3600 and a
                // 25 µs interval it is 20 × 2 × 1,000,000 / 3600 / 25 ≈ 444.4.
                this.m_pileBot = this.m_Doc.ResultPileLength * 2 * 1000000 / this.m_Doc.ResultVelocity / this.m_Doc.Channel[this.m_SelectChannel].SampleInterval;
            }
            /// <summary>
            /// 
            /// </summary>
            protected virtual void CalcMaxMinValue()
            {

                // Resets the ranges on every draw. A channel with no samples keeps X at 0 to 10
                // and Y at 0.
                this.m_fXMin = this.m_fYMin = 0;
                this.m_fXMax = 10;
                this.m_fYMax = 0;
                if (this.m_Doc.Channel[this.m_SelectChannel].SampleLength <= 0)
                    return;

                // The record length in milliseconds: 1024 samples at 25 µs give 25.6.
                this.m_fXMax = this.m_Doc.Channel[this.m_SelectChannel].SampleLength * this.m_Doc.Channel[this.m_SelectChannel].SampleInterval / 1000.0f;

                short idCurVel = 0;
                short idMaxAbsVel = 0;
                // For high-strain records ResultVelData is the channel's Data.
                this.m_fYMax = Math.Abs(this.m_Doc.Channel[this.m_SelectChannel].ResultVelData[0]);
                // Scans ResultVelData for the largest absolute value and keeps its index; a tie
                // keeps the earlier sample.
                idCurVel = 1;
                while (idCurVel < this.m_Doc.Channel[this.m_SelectChannel].SampleLength)
                {
                    float cur_input = Math.Abs(this.m_Doc.Channel[this.m_SelectChannel].ResultVelData[idCurVel]);
                    if (cur_input > this.m_fYMax)
                    {
                        this.m_fYMax = cur_input;
                        idMaxAbsVel = idCurVel;
                    }
                    idCurVel++;
                }
                this.m_fYMax = this.m_Doc.Channel[this.m_SelectChannel].ResultVelData[idMaxAbsVel];
                // GetPileBottom runs here so that m_pileBot is ready before any drawing.
                this.GetPileBottom();


            }
            protected virtual void DrawCurve(Graphics Graphics)
            {

            }
            protected virtual void DrawLabel(Graphics Graphics)
            {

            }
            #endregion method
        }

        /// <summary>
        /// 
        /// </summary>
        internal class ResultCurve : Curve
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Doc"></param>
            public ResultCurve(DcDoc Doc)
                : base(Doc)
            {
                // These defaults apply unless the creator replaces them, as MakeCurveImage does
                // through the properties.
                m_strScaleX = "L (m)";
                m_strScaleY = "v (mm/s)";
                m_strTitle = "低应变曲线";
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected override void DrawCurve(Graphics Graphics)
            {
                StringFormat strFormat = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.NoClip);
                SolidBrush Brush = new SolidBrush(this.m_Style.ScaleFont.Color);
                PointF CurPoint, PrePoint ;
                CurPoint = new PointF();
                // Draws ResultVelData as connected segments, one for each pair of samples,
                // starting at the frame's left edge. Positive values go up from the middle line by
                // m_fYScale pixels per unit.
                CurPoint.Y = this.m_rcCurve.Top + this.m_rcCurve.Height / 2;
                CurPoint.X = this.m_rcCurve.Left;
                PrePoint = CurPoint;
                float fZeroY = CurPoint.Y;
                CurPoint.Y = CurPoint.Y - this.m_Doc.Channel[this.m_SelectChannel].ResultVelData[0] * this.m_fYScale;
                for (int i = 1; i < this.m_Doc.Channel[this.m_SelectChannel].SampleLength; i++)
                {
                    PrePoint.X = this.m_rcCurve.Left + i * this.m_fXScale;
                    PrePoint.Y = fZeroY - this.m_Doc.Channel[this.m_SelectChannel].ResultVelData[i] * this.m_fYScale;
                    Graphics.DrawLine(this.m_PenLoad, CurPoint, PrePoint);
                    CurPoint = PrePoint;

                }

                // The filter labels are placed near the bottom-right corner, at offsets measured
                // in title font sizes.
                CurPoint.Y = this.m_rcCurve.Bottom - this.m_FontTitleCn.Size * 4;
                CurPoint.X = this.m_rcCurve.Right - this.m_FontTitleCn.Size * 8;
                // In the marker view the labels report LowFilter and Amp; otherwise they report
                // only FilterFrequency. Each label is drawn only when its value is positive.
                if (m_IsShowSource)
                {
                    if (this.m_Doc.Channel[this.m_SelectChannel].LowFilter > 0)
                    {
                        string temp = "LF:" + this.m_Doc.Channel[this.m_SelectChannel].LowFilter.ToString() + " Hz";
                        Graphics.DrawString(temp, m_FontScale, Brush, CurPoint, strFormat);
                    }

                    if (this.m_Doc.Channel[this.m_SelectChannel].Amp > 0)
                    {
                        CurPoint.Y = this.m_rcCurve.Bottom - this.m_FontTitleCn.Size * 3;
                        string temp = "AMP:" + this.m_Doc.Channel[this.m_SelectChannel].Amp.ToString();
                        Graphics.DrawString(temp, m_FontScale, Brush, CurPoint, strFormat);
                    }
                }
                else
                {
                    if (this.m_Doc.Channel[this.m_SelectChannel].FilterFrequency > 0)
                    {
                        string temp = "LF:" + this.m_Doc.Channel[this.m_SelectChannel].FilterFrequency.ToString() + " Hz";
                        Graphics.DrawString(temp, m_FontScale, Brush, CurPoint, strFormat);
                    }
                }
                Brush.Dispose();
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="Graphics"></param>
            protected override void DrawResultCurve(Graphics Graphics)
            {
                // Head, bottom and defect markers are drawn only in the marker view.
                if (!m_IsShowSource)
                    return;
                base.DrawResultCurve(Graphics);

                SolidBrush Brush = new SolidBrush(this.m_Style.ScaleFont.Color);
                RectangleF rBack = new System.Drawing.RectangleF(0, 0, 100, 10);
                PointF PilePoint;
                PilePoint = new System.Drawing.PointF();
                // The bar below the axis starts at the head sample and spans m_pileBot samples.
                // With head 50, 444.4 samples and 0.557 pixels per sample it is about 247.5 pixels
                // wide.
                PilePoint.X = this.m_rcCurve.Left + this.m_Doc.Channel[this.m_SelectChannel].HeadIndex * this.m_fXScale;
                PilePoint.Y = this.m_rcCurve.Bottom + this.m_Style.fLongScale * 3;

                rBack.X = PilePoint.X;
                rBack.Y = PilePoint.Y;
                rBack.Height = this.m_FontTitleCn.Size;
                rBack.Width = this.m_pileBot * this.m_fXScale;
                Graphics.FillRectangle(Brush, rBack);

                // Dashed vertical lines across the full frame height mark the head and the bar's
                // right end, which is the pile bottom.
                PilePoint.Y = this.m_rcCurve.Top;
                PointF PilePoint1;
                PilePoint1 = new System.Drawing.PointF();
                PilePoint1.X = PilePoint.X;
                PilePoint1.Y = this.m_rcCurve.Bottom;
                Graphics.DrawLine(this.m_PenBot, PilePoint, PilePoint1);
                PilePoint.X = rBack.Right;
                PilePoint1.X = rBack.Right;
                Graphics.DrawLine(this.m_PenBot, PilePoint, PilePoint1);

                for (int i = 0; i < 3; i++)
                {
                    // Only depths above 0 and below ResultPileLength are drawn, so the zero
                    // defaults draw nothing.
                    if ((this.m_Doc.PileDefects[i] > 0) && (this.m_Doc.PileDefects[i] < this.m_Doc.ResultPileLength))
                    {
                        // A defect depth is turned into samples after the head using the two-way
                        // time at PileVelocity. A depth of 5 at 3600 and 25 µs gives 2 × 5 ×
                        // 1,000,000 / 3600 / 25 ≈ 111.1 samples.
                        float xpos = this.m_Doc.Channel[this.m_SelectChannel].HeadIndex
                            + 2.0f * this.m_Doc.PileDefects[i] * 1000000 / this.m_Doc.PileVelocity / this.m_Doc.Channel[this.m_SelectChannel].SampleInterval;
                        PilePoint1.X = PilePoint.X = this.m_rcCurve.Left + xpos * this.m_fXScale;
                        Graphics.DrawLine(this.m_PenRedDefect, PilePoint, PilePoint1);
                    }
                }
            }
        }

        #endregion
    }
}
