/*
 * Renders a fixed vector logo into a transparent PNG byte array, and also finds the largest value
 * in a float array. The size-based DrawLogo creates a 300 dpi bitmap and picks a scale that fits
 * the logo's 15 by 13 unit design into it. It then hands its Graphics to the other DrawLogo
 * overload, which draws two black filled shapes and a gradient-filled circle in those units. That
 * overload then undoes its own scaling on the Graphics it was given.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace BelreRo
{
    internal class Common
    {
        /// <summary>
        /// 绘制公司标志
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static byte[] DrawLogo(int width, int height)
        {
            // Zero or negative sizes are rejected here with a plain Exception before any bitmap is
            // created.
            if (width <= 0 || height <= 0)
                throw new Exception("图片尺寸参数错误");
            using (Bitmap bmp = new Bitmap(width, height))
            {
                // The 300 dpi setting only changes the resolution metadata stored with the image;
                // the pixel size stays width by height.
                int dpi = 300;
                bmp.SetResolution(dpi, dpi);
                using (MemoryStream ms = new MemoryStream(width * height + 1024))
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                    // This shifts the logo 2 pixels right and 1 down; the logo's own coordinates
                    // start near 0.8, so the drawing sits slightly inside the top-left corner.
                    float x = 2, y = 1;
                    // The scale fits the 15 by 13 grid into both sides. For example, 300x200 gives
                    // scale 15.38 and 150x100 gives 7.69.
                    float scale = Math.Min(width / 15f, height / 13f);
                    // Clearing to transparent keeps everything outside the shapes see-through in
                    // the saved PNG.
                    graphics.Clear(Color.Transparent);
                    DrawLogo(graphics, x, y, scale);
                    bmp.Save(ms, ImageFormat.Png);
                    byte[] arr = ms.ToArray();
                    graphics.Dispose();
                    ms.Close();
                    ms.Dispose();
                    bmp.Dispose();
                    return arr;
                }
            }
        }

        /// <summary>
        /// 绘制公司标志
        /// </summary>
        /// <param name="Graphics"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static Graphics DrawLogo(Graphics Graphics, float x, float y, float scale)
        {
            // With the default prepend order, logo coordinates are scaled first and then shifted,
            // so x and y are in the caller's units and are not multiplied by scale.
            Graphics.TranslateTransform(x, y);
            Graphics.ScaleTransform(scale, scale);
            Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            SolidBrush brush = new SolidBrush(Color.Black);
            GraphicsPath path = new GraphicsPath();
            // First shape: a five-point outline whose last point is joined back to the first by a
            // Bezier curve, then filled in black.
            PointF[] pts ={ new PointF(5.8F, 4.8F), 
                            new PointF(8.2F, 4.8F), 
                            new PointF(3.9F, 12.1F), 
                            new PointF(1.0F, 12.1F), 
                            new PointF(3.6F, 7.7F) };
            path.AddLines(pts);
            path.AddBezier(pts[4],
                new PointF(4.9F, 7.4F), new PointF(5.9F, 6.3F), pts[0]);
            Graphics.FillPath(brush, path);
            path.Dispose();
            // Second shape: an eight-point outline filled with the same black brush; FillPath
            // closes it from the last point back to the first.
            pts = new PointF[] { new PointF(11.7F, 4.8F), 
                            new PointF(14.5F, 4.8F), 
                            new PointF(10.3F, 12.1F), 
                            new PointF(7.4F, 12.1F), 
                            new PointF(8.8F, 9.8F), 
                            new PointF(6.0F, 9.8F), 
                            new PointF(7.6F, 7.1F), 
                            new PointF(10.3F, 7.1F) };
            path = new GraphicsPath();
            path.AddLines(pts);
            Graphics.FillPath(brush, path);
            Pen pen = new Pen(Color.FromArgb(255, 0, 0), 1);
            // The circle spans 0.8 to 4.8 logo units on x and 2.7 to 6.7 on y. It is outlined in
            // red, then filled with a radial gradient whose single surround color is that red, so
            // the fill fades from the centre color to red at the edge.
            RectangleF rect = new RectangleF(0.8F, 2.7F, 4.0F, 4.0F);
            Graphics.DrawEllipse(pen, rect);
            GraphicsPath circlePath = new GraphicsPath();
            circlePath.AddEllipse(rect);
            PathGradientBrush pgb = new PathGradientBrush(circlePath);
            pgb.CenterColor = Color.FromArgb(255, 204, 85);
            pgb.SurroundColors = new Color[] { Color.FromArgb(255, 0, 0) };
            Graphics.FillEllipse(pgb, rect);
            brush.Dispose();
            path.Dispose();
            pen.Dispose();
            circlePath.Dispose();
            pgb.Dispose();
            // Multiplying by the reciprocal undoes only the scaling. The translation stays on the
            // Graphics, so any further drawing by the caller is still offset by x and y.
            scale = 1.0f / scale;
            Graphics.ScaleTransform(scale, scale);
            return Graphics;
        }

        /// <summary>
        /// 获取最大值
        /// </summary>
        /// <param name="arr"></param>
        public static float GetMaxValue(float[] arr)
        {
            // Starting at float.MinValue means an empty array returns float.MinValue. NaN entries
            // never become the maximum, because every comparison with NaN is false.
            float max = float.MinValue;
            foreach (float d in arr)
            {
                if (d > max)
                    max = d;
            }
            return max;
        }
    }
}
