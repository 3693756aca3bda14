/*
 * Turns measurement rows from a DataTable into one set of end values per grade, fits a polynomial
 * of settlement against real pressure with LeastSquareMethod, and renders the points and curve as
 * a PNG chart. The constructors check the table and call InitData, which fills the per-grade
 * arrays, derives the axis steps and division counts, and computes a, b, n, sigma and realKdj.
 * MakeKsImage then scales the margins, tick lengths and font to the image size and sets the pixel
 * ratios. It then calls DrawXYCoordinate, DrawXYText and DrawCurve in that order, and all three
 * read the same layout fields on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace BelreRo
{
    /// <summary>
    /// 卡钉设备测量处理
    /// </summary>
    public class KsDoc
    {
        /// <summary>
        /// 卡钉实际测量面积结构
        /// </summary>
        internal struct KsRecordStruct
        {
            /// <summary>
            /// One table row for dtType 1, read by column name in InitData; nGrade groups rows into
            /// grades, and the highest nId within a grade marks that grade's final reading.
            /// </summary>
            public Int16 nGrade;
            public Int16 nIndex;
            public DateTime SampleTime;
            public float fP;
            public float fR;
            public float fQ;
            public float fS1;
            public float fS2;
            public float fSAverage;
            public int nId;
        }
        /// <summary>
        /// 卡钉实际测量面积结构
        /// </summary>
        internal struct KsGradeStruct
        {
            /// <summary>
            /// End values of one grade: taken from the last record of the grade for dtType 1, or
            /// straight from one row for dtType 2.
            /// </summary>
            public Int16 nGrade;
            public float fPGrade;
            public float fRGrade;
            public float fQGrade;
            public float fS1End;
            public float fS2End;
            public float fSEnd;
        }

        /// <summary>
        /// Value reported as RealKdj: sigma divided by 0.00125, 0 when no root was found, or the
        /// stored value read by the basicInfo constructor.
        /// </summary>
        private float realKdj;
        /// <summary>
        /// Real pressure at which the fitted curve reaches a settlement of 1.25; it stays negative
        /// when both Newton searches in InitData fail.
        /// </summary>
        private double sigma;
        /// <summary>
        /// Number of grades, which is also the length of press, realPress and sensor.
        /// </summary>
        private int grade;
        /// <summary>
        /// Parallel arrays indexed in gradeList order: press sets the x step, while realPress and
        /// sensor (each grade's SAverage) are the fit inputs and the plotted points.
        /// </summary>
        private float[] press;
        private float[] realPress;	
        private float[] sensor;		
        private List<KsRecordStruct> recordList;
        private List<KsGradeStruct> gradeList;
        /// <summary>
        /// For n == 3, a is the quadratic coefficient and b the linear one, and the constant term
        /// is dropped; for n == 2, a is the slope and b the intercept.
        /// </summary>
        private double a;
        private double b;

        /// <summary>
        /// 2 for a straight-line fit, 3 for a quadratic; passed to LeastSquareMethod as the number
        /// of coefficients.
        /// </summary>
        private int n;

        /// <summary>
        /// After InitData, maxPress holds the x axis end, xStep * xCount, rather than the data
        /// maximum, and maxSensor holds the y axis end.
        /// </summary>
        private float maxSensor, maxPress, maxRealPress;


        //注意坐标
        private float fontSize = 12;
        /// <summary>
        /// Plot margins in pixels, multiplied by ratio in MakeKsImage; the drawing origin is moved
        /// to (left, top) before the axes are drawn.
        /// </summary>
        private int left;
        private int top;
        /// <summary>
        /// Plot area size in pixels: the image size minus the margin and a further 20 pixels.
        /// </summary>
        private int w;
        private int h;


        /// <summary>
        /// Data units per minor tick; ten minor ticks make one labelled major division.
        /// </summary>
        private float xStep;
        private float yStep;
        /// <summary>
        /// Major division counts: x is at least 5 after InitData and is capped at 8 only when real
        /// pressure exceeds grade pressure; y starts at 4.
        /// </summary>
        private int xKCount;
        private int yKCount;
        private int xCount;//正好是 xKCount*10
        private int yCount;//正好是 yKCount*10
        /// <summary>
        /// Short and long tick lengths, scaled with ratio; every fifth tick is long.
        /// </summary>
        private float sk;//单位在米
        private float bk;//单位在米
        /// <summary>
        /// ratioX and ratioY are pixels per data unit on each axis; ratio is the image scale
        /// relative to the 480 by 320 base layout.
        /// </summary>
        private float ratioX;
        private float ratioY;
        private float ratio;

        private int nImageWidth;
        private int nImageHeight;

        /// <summary>
        /// 变形阻力
        /// </summary>
        public float RealKdj
        {
            get
            {
                return realKdj;
            }
        }

        /// <summary>
        /// 变形阻力值
        /// </summary>
        public double Sigma
        {
            get
            {
                return sigma;
            }
        }

        /// <summary>
        /// 计算曲线 Kp=aX+b中的a值
        /// </summary>
        public double A
        {
            get
            {
                return a;
            }
        }

        /// <summary>
        /// 计算曲线 Kp=aX+b中的b值
        /// </summary>
        public double B
        {
            get
            {
                return b;
            }
        }

        /// <summary>
        /// 计算曲线曲度N
        /// </summary>
        public int N
        {
            get
            {
                return n;
            }
        }

        /// <summary>
        /// 生成图片大小－宽度
        /// </summary>
        public int ImageWidth
        {
            get
            {
                return nImageWidth;
            }
            // InitData sets the size to 480 by 320, so a new size only takes effect if it is
            // assigned after construction and before MakeKsImage.
            set
            {
                nImageWidth = value;
            }
        }

        /// <summary>
        /// 生成图片大小－高度
        /// </summary>
        public int ImageHeight
        {
            get
            {
                return nImageHeight;
            }
            set
            {
                nImageHeight = value;
            }
        }

        /// <summary>
        /// Draws the ticks outward from the frame: up from the top edge for pressure and left from
        /// the left edge for settlement. Example: xCount 50 gives 51 top ticks, long ones at i = 0,
        /// 5, 10 and so on.
        /// </summary>
        private void DrawXYCoordinate(ref Graphics Graphics)
        {
            float x0, y0;
            for (int i = 0; i <= xCount; i++)
            {
                x0 = (float)Math.Round(i * xStep * ratioX);
                y0 = (i % 5 == 0) ? -bk : -sk;
                Graphics.DrawLine(Pens.Black, new PointF(x0, y0), new PointF(x0, 0));//上刻度线
            }

            for (int i = 0; i <= yCount; i++)
            {
                x0 = (i % 5 == 0) ? -bk : -sk;
                y0 = (float)Math.Round(i * yStep * ratioY);
                Graphics.DrawLine(Pens.Black, new PointF(x0, y0), new PointF(0.5F, y0));//左刻度线
            }
        }

        /// <summary>
        /// Labels each major division with its data value to two decimals, centring x labels above
        /// the long ticks and right-aligning y labels to their left. The pressure axis name goes at
        /// the top right and the settlement name at the bottom left, because the y axis grows
        /// downward.
        /// </summary>
        private void DrawXYText(ref Graphics Graphics)
        {
            float x0, y0;
            string text = string.Empty;
            Font font = new Font("Times New Roman", fontSize, GraphicsUnit.Pixel);
            SolidBrush brush = new SolidBrush(Color.Black);
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Far;


            // Stepping by 10 lands on each major division, and the label is i * xStep; e.g. i = 20
            // with xStep 12.5 prints 250.00.
            for (int i = 0; i <= xCount; i += 10)
            {//回归中间的时候，时间要变化
                x0 = (float)Math.Round(i * xStep * ratioX);
                y0 = -bk;
                text = string.Format("{0:F2}", i * xStep);
                Graphics.DrawString(text, font, brush, new PointF(x0, y0), format);
            }

            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Near;
            Graphics.DrawString("σ(MPa)", font, brush, new PointF(w - 4, 2), format);

            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Center;
            for (int i = 0; i <= yCount; i += 10)
            {
                x0 = -bk - 1;
                y0 = (float)Math.Round(i * yStep * ratioY);
                text = string.Format("{0:F2}", i * yStep);
                Graphics.DrawString(text, font, brush, new PointF(x0, y0), format);
            }

            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Far;
            Graphics.DrawString("S(mm)", font, brush, new PointF(4, h - 2), format);
            font.Dispose();
            brush.Dispose();
            format.Dispose();
        }

        /// <summary>
        /// Plots each grade as an 8-pixel dot at (realPress, sensor), then the fitted curve sampled
        /// 100 times per minor tick, then dashed marker lines at settlement 1.25 and at pressure
        /// sigma.
        /// </summary>
        private void DrawCurve(ref Graphics Graphics)
        {
            float x0, y0;
            RectangleF ellipseRect = new RectangleF();
            for (int i = 0; i < realPress.Length; i++)
            {
                //画点
                x0 = (float)Math.Round(realPress[i] * ratioX);
                // Negative coordinates are pinned to the frame edge, but points past the right or
                // bottom edge are skipped rather than drawn outside the plot.
                if (x0 < 0) x0 = 0;
                if (x0 > w) continue;
                y0 = (float)Math.Round(sensor[i] * ratioY);
                if (y0 < 0) y0 = 0;
                if (y0 > h) continue;

                ellipseRect.X = x0 - 4;
                ellipseRect.Y = y0 - 4;
                ellipseRect.Width = 8;
                ellipseRect.Height = 8;

                Graphics.FillEllipse(Brushes.Green, ellipseRect);
            }
            //画曲线
            int pointCount = xCount * 100;
            // The samples run from 0 to one hundredth of a minor tick short of the axis end; the y
            // clamp below flattens the curve at maxSensor instead of letting it leave the frame.
            PointF[] pt = new PointF[pointCount];
            Pen MypenA = new Pen(Color.Green, 2f);
            for (int i = 0; i < pointCount; i++)
            {
                x0 = xStep / 100 * i;
                if (x0 > maxPress)
                    x0 = maxPress;

                // For n == 3 the curve omits the fit's constant term, so it starts at the origin;
                // n == 2 draws the full line a * x + b.
                if (n == 3)
                    y0 = (float)(a * x0 * x0 + b * x0);
                else
                    y0 = (float)(a * x0 + b);

                if (y0 > maxSensor)
                    y0 = maxSensor;

                x0 = (float)Math.Round(x0 * ratioX);
                y0 = (float)Math.Round(y0 * ratioY);
                if (y0 < 0) y0 = 0;

                pt[i] = new PointF(x0, y0);
            }
            Graphics.DrawLines(MypenA, pt);
            MypenA.Dispose();

            //画识别线

            MypenA = new Pen(Color.Green, 1f);
            MypenA.DashPattern = new float[] { 5, 3 };

            // Marks the settlement of 1.25 that InitData uses to find sigma.
            y0 = (float)Math.Round(1.25 * ratioY);
            // The vertical line is drawn only for a positive sigma that falls inside the plot
            // width.
            if (sigma > 0)
            {
                x0 = (float)Math.Round(sigma * ratioX);
                if (x0 <= w)
                {
                    Graphics.DrawLine(MypenA, new PointF(x0, 1), new PointF(x0, h));
                }
            }
            Graphics.DrawLine(MypenA, new PointF(1, y0), new PointF(w, y0));
            MypenA.Dispose();
        }

        /// <summary>
        /// Resets the image and layout defaults, builds gradeList from the table, and derives the
        /// axis scales and the fit. dtType 1 reduces raw samples to one record per grade; dtType 2
        /// treats each row as a grade already.
        /// </summary>
        private void InitData(DataTable dbfData, byte dtType)
        {
            nImageWidth = 480;
            nImageHeight = 320;


            top = 60;
            left = 50;
            sk = 4;
            bk = 6;

            if (dtType == 1)
            {
                recordList = new List<KsRecordStruct>();
                DataTableReader dataReader = dbfData.CreateDataReader();
                while (dataReader.Read())
                {
                    KsRecordStruct record = new KsRecordStruct();
                    record.fQ = (float)dataReader["OilPress"];
                    record.fR = (float)dataReader["RealPres"];
                    record.fP = (float)dataReader["Press"];
                    record.fS1 = (float)dataReader["S1"];
                    record.fS2 = (float)dataReader["S2"];
                    record.fSAverage = (float)dataReader["SAverage"];
                    // The column types must match these unboxing casts exactly (float, byte, int,
                    // Int16, DateTime); any mismatch throws InvalidCastException.
                    record.nGrade = (byte)dataReader["Grade"];
                    record.nId = (int)dataReader["RecordId"];
                    record.nIndex = (Int16)dataReader["SampleCount"];
                    record.SampleTime = (DateTime)dataReader["SampleTime"];
                    recordList.Add(record);
                }

                //用group方法比distinct方式快
                Int16[] grpArray = (from t in recordList.AsQueryable()
                                    group t by t.nGrade into g
                                    select g.Key).ToArray();

                // Grades keep the order of their first appearance in the table, and that order
                // fixes the index used in every per-grade array.
                grade = grpArray.Length;

                gradeList = new List<KsGradeStruct>();
                foreach (Int16 nGrade in grpArray)
                {
                    // Within a grade, the record with the largest nId supplies the end values.
                    var varRecord = (from t in recordList.AsQueryable()
                                     where t.nGrade.Equals(nGrade)
                                     orderby t.nId descending
                                     select new KsGradeStruct
                                     {
                                         fPGrade = t.fP,
                                         fQGrade = t.fQ,
                                         fRGrade = t.fR,
                                         fS1End = t.fS1,
                                         fS2End = t.fS2,
                                         fSEnd = t.fSAverage,
                                         nGrade = t.nGrade
                                     }).FirstOrDefault();

                    gradeList.Add(varRecord);
                }

            }
            else if (dtType == 2)
            {
                gradeList = new List<KsGradeStruct>();
                DataTableReader dataReader = dbfData.CreateDataReader();
                while (dataReader.Read())
                {
                    KsGradeStruct gradeRecord = new KsGradeStruct();
                    gradeRecord.fPGrade = (float)dataReader["Press"];//kp
                    gradeRecord.fQGrade = (float)dataReader["OilPress"];
                    gradeRecord.fRGrade = (float)dataReader["RealPress"];
                    gradeRecord.fS1End = (float)dataReader["S1"];
                    gradeRecord.fS2End = (float)dataReader["S2"];
                    gradeRecord.fSEnd = (float)dataReader["SAverage"];
                    gradeRecord.nGrade = (byte)dataReader["Grade"];
                    gradeList.Add(gradeRecord);
                }
                grade = gradeList.Count();
            }

            press = new float[grade];
            realPress = new float[grade];
            sensor = new float[grade];

            maxSensor = 0;
            maxPress = 0;
            for (int i = 0; i < grade; i++)
            {
                press[i] = gradeList[i].fPGrade;
                realPress[i] = gradeList[i].fRGrade;
                sensor[i] = gradeList[i].fSEnd;
            }

            maxPress = Common.GetMaxValue(press);
            maxRealPress = Common.GetMaxValue(realPress);
            // One major x division equals the press gap between the first two grades; e.g. press
            // 100 and 200 give xStep 10, a major step of 100.
            xStep = (press[1] - press[0]) / 10;
            xKCount = grade;

            // When real pressure runs past the grade pressure, divisions are added until
            // maxRealPress is reached, and above 8 the step grows instead. Example: xStep 10 and
            // maxRealPress 950 give 9 + 1 = 10 divisions, so xStep becomes 12.5 and xKCount 8, an
            // axis up to 1000.
            if (maxPress < maxRealPress)
            {
                xKCount = (int)(maxRealPress / (xStep * 10)) + 1;
                if (xKCount > 8)
                {
                    xStep = xStep * xKCount / 8;
                    xKCount = 8;
                }
            }
            // At least 5 major divisions; maxPress is then redefined as the axis end.
            xKCount = (xKCount < 5) ? 5 : xKCount;
            xCount = xKCount * 10;
            maxPress = xStep * xCount;

            maxSensor = Common.GetMaxValue(sensor);
            // The settlement axis ends at the next whole number but never below 2; e.g. a maximum
            // of 2.3 gives 3 and a yStep of 3 / 40 = 0.075.
            maxSensor = (maxSensor < 2) ? 2 : (float)Math.Ceiling(maxSensor);
            yKCount = 4;
            yCount = yKCount * 10;

            yStep = maxSensor / yCount;

            //曲度：以实测最大沉降判断
            n = (Common.GetMaxValue(sensor) <= 1.25) ? 2 : 3;

            // Fits sensor against realPress with n coefficients and weights the first grade
            // heavily, so the curve passes almost through it.
            LeastSquareMethod method = new LeastSquareMethod(realPress, sensor, n, true);

            // Without a fit (too few grades or one realpress) a and b stay 0 and no root is found.
            double[] coes = method.getCoefficient() ?? new double[n];
            a = coes[n - 1];//3阶：a=n-1=2,b=n-2=1 2阶：a=1，b=0
            b = coes[n - 2];
            // Newton search for the pressure at which the fit reaches 1.25, starting near zero; if
            // it returns a negative value, it is retried from maxSensor.
            sigma = method.solve(1.25, 0.0001);

            if (sigma < 0)
            {
                sigma = method.solve(1.25, maxSensor);
            }

            // Example: sigma 2.5 gives realKdj 2.5 / 0.00125 = 2000; a negative sigma gives 0.
            realKdj = (sigma < 0) ? 0 : (float)(sigma / 0.00125f);//卡钉参数
        }

        /// <summary>
        /// Takes a dtType 1 table of raw samples; a null table or one with fewer than two rows
        /// throws.
        /// </summary>
        public KsDoc(DataTable dbfData)
        {
            if ((dbfData == null) || (dbfData.Rows.Count < 2))
                throw new ArgumentNullException("输入数据不完整");

            InitData(dbfData, 1);
        }

        public KsDoc(DataTable dbfData, byte dtType)
        {
            if ((dbfData == null) || (dbfData.Rows.Count < 2))
                throw new ArgumentNullException("输入数据不完整");

            if (dtType != 1 && dtType != 2)
                throw new ArgumentNullException("数据表类型错误");

            InitData(dbfData, dtType);
        }

        /// <summary>
        /// Runs the dtType 1 set-up first, then replaces realKdj with the stored KdjReal divided by
        /// 1000.
        /// </summary>
        public KsDoc(DataTable dbfData, DataRow basicInfo)
            : this(dbfData)
        {
            if ((dbfData == null) || (dbfData.Rows.Count < 2) || (basicInfo == null))
                throw new ArgumentNullException("输入数据不完整");

            //数据库里保存是放大1000
            realKdj = (int)basicInfo["KdjReal"] / 1000f;
            // sigma is recomputed only when the integer part of that value is non-zero, and a
            // negative value gives sigma 0; e.g. KdjReal 2000000 gives realKdj 2000 and sigma 2.5.
            if ((int)realKdj != 0)
            {
                sigma = (realKdj < 0) ? 0 : realKdj * 0.00125f;
            }
        }

        /// <summary>
        /// Renders the chart at ImageWidth by ImageHeight and returns PNG bytes. Each call
        /// multiplies left, top, the tick lengths and the font size by ratio again, and it may
        /// change the division counts, so these values compound over repeated calls on one
        /// instance.
        /// </summary>
        public byte[] MakeKsImage()
        {
            // The scale follows the 480 by 320 base layout; e.g. 960 by 640 gives ratio 2, left
            // 100, top 120, ticks 8 and 12, and font size 24.
            if (nImageHeight < nImageWidth)
            {
                ratio = nImageHeight / 320.0f;
            }
            else
            {
                ratio = nImageWidth / 480.0f;
            }
            left = (int)(left * ratio);
            top = (int)(top * ratio);
            sk = sk * ratio;
            bk = bk * ratio;
            fontSize = fontSize * ratio;

            // The logo is drawn in bitmap coordinates before the origin is moved, so it sits near
            // the top-left corner.
            byte[] imgLogo = Common.DrawLogo((int)(top - 5 * ratio), (int)(left - 5 * ratio));
            MemoryStream streamLogo = new MemoryStream(imgLogo);
            Image imageLogo = Image.FromStream(streamLogo);
            PointF ptImageLogo = new PointF(5 * ratio, -5 * ratio);

            using (Bitmap rtBitmap = new Bitmap(nImageWidth, nImageHeight))
            {
                int dpi = 300;
                rtBitmap.SetResolution(dpi, dpi);

                using (MemoryStream stream = new MemoryStream(nImageWidth * nImageHeight + 1024))
                {
                    Graphics graphics = Graphics.FromImage(rtBitmap);

                    graphics.FillRectangle(Brushes.White, new RectangleF(0, 0, nImageWidth, nImageHeight));
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(imageLogo, ptImageLogo);
                    imageLogo.Dispose();
                    streamLogo.Dispose();

                    rtBitmap.SetResolution(dpi, dpi);

                    Font f = new Font("宋体", fontSize * 1.5f, GraphicsUnit.Pixel);
                    SolidBrush brush = new SolidBrush(Color.Blue);
                    StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;

                    graphics.DrawString("σ-S 关系曲线", f, brush, new PointF(nImageWidth / 2, top / 4), format);
                    f.Dispose();
                    brush.Dispose();
                    format.Dispose();

                    // The defaults, 480 by 320 with left 50 and top 60, give a 410 by 240 plot
                    // area.
                    w = nImageWidth - left - 20;
                    h = nImageHeight - top - 20;

                    // Narrow plots drop to 4 major x divisions; xStep is recomputed from maxPress
                    // so the axis end stays the same.
                    if (w < 300 && xKCount > 4)
                    {
                        xKCount = 4;
                        xCount = xKCount * 10;
                        xStep = maxPress / xCount;
                    }

                    // Tall, wide plots get 8 major y divisions over the same maxSensor.
                    if (h > 300 && w / h > 1.5f)
                    {
                        yKCount = 8;
                        yCount = yKCount * 10;
                        yStep = maxSensor / yCount;
                    }

                    // Set after any change to the divisions and before drawing, because every Draw
                    // method converts data to pixels with these ratios.
                    ratioX = w / maxPress;
                    ratioY = h / maxSensor;

                    //把图像往下（右）移动bottom（left）各单位，是因为XY坐标轴的值较大，
                    //为防止轴上的标识丢失
                    graphics.TranslateTransform(left, top);
                    //画矩形框
                    graphics.DrawRectangle(Pens.Black, 0, 0, w, h);

                    //画XY轴
                    DrawXYCoordinate(ref graphics);
                    DrawXYText(ref graphics);
                    DrawCurve(ref graphics);

                    // The PNG is encoded after all drawing, and ToArray copies the bytes before
                    // the stream and the bitmap are disposed.
                    rtBitmap.Save(stream, ImageFormat.Png);
                    byte[] bmpBuff = stream.ToArray();

                    graphics.Dispose();
                    stream.Close();
                    stream.Dispose();
                    rtBitmap.Dispose();

                    return bmpBuff;
                }
            }
        }
    }
}
