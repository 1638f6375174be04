/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part changes the geometry and the colour depth of page
 * images: rotation, deskew, cropping, area edits, depth conversions, transforms and book splits.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    internal partial class StubPage
    {
        /// <summary>Affine map {a,b,c,d,e,f} (x' = ax + by + c, y' = dx + ey + f) from Original to TfMapOf.</summary>
        internal double[] TfMap;
        /// <summary>The current image TfMap was recorded for.</summary>
        internal Bitmap TfMapOf;
    }

    public static partial class RecAPI
    {
        static readonly int[] TfBayer = { 0, 8, 2, 10, 12, 4, 14, 6, 3, 11, 1, 9, 15, 7, 13, 5 };

        static RECERR TfPage(IntPtr hpage, out StubPage page)
        {
            page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            return page.Current == null ? Fail(RECERR.ERR_PARAMETER, "the page has no image") : Ok();
        }

        static bool TfRect(RECT r, Bitmap b, out Rectangle rect)
        {
            rect = Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
            return rect.Width > 0 && rect.Height > 0 && new Rectangle(0, 0, b.Width, b.Height).Contains(rect);
        }

        static RECERR TfOutside()
        {
            return Fail(RECERR.ERR_PARAMETER, "the area is outside the image");
        }

        /// <summary>The map from the original image to the current one; a plain scaling when none was recorded.</summary>
        static double[] TfCurrentMap(StubPage page)
        {
            if (page.TfMap != null && page.TfMapOf == page.Current)
                return page.TfMap;
            Bitmap o = page.Original == null ? page.Current : page.Original;
            return new double[] { (double)page.Current.Width / o.Width, 0, 0, 0, (double)page.Current.Height / o.Height, 0 };
        }

        /// <summary>Makes b the current image; step (null: identity) maps points of the old current image onto b.</summary>
        static void TfSet(StubPage page, Bitmap b, double[] step)
        {
            double[] m = TfCurrentMap(page);
            if (step != null)
                m = new double[]
                {
                    step[0] * m[0] + step[1] * m[3], step[0] * m[1] + step[1] * m[4], step[0] * m[2] + step[1] * m[5] + step[2],
                    step[3] * m[0] + step[4] * m[3], step[3] * m[1] + step[4] * m[4], step[3] * m[2] + step[4] * m[5] + step[5]
                };
            page.Current = b;
            page.TfMapOf = b;
            page.TfMap = m;
        }

        /// <summary>Grey levels (0 black .. 255 white) of the pixels, line by line.</summary>
        static byte[] TfGray(Bitmap b)
        {
            byte[] rgb;
            using (Bitmap e = Editable(b))
                rgb = ToRaw(e);
            byte[] g = new byte[b.Width * b.Height];
            for (int i = 0; i < g.Length; i++)
                g[i] = (byte)((rgb[3 * i] * 77 + rgb[3 * i + 1] * 150 + rgb[3 * i + 2] * 29) >> 8);
            return g;
        }

        /// <summary>b at 1, 8 (grey) or 24 bits per pixel; 1 bit by threshold, or by a 4x4 ordered dither.</summary>
        static Bitmap TfToBpp(Bitmap b, int bpp, int threshold, bool dither)
        {
            if (bpp == 24)
                return Editable(b);
            byte[] g = TfGray(b);
            IMG_INFO info = InfoOf(b);
            info.BitsPerPixel = (ushort)bpp;
            if (bpp == 8)
                return FromRaw(info, g, null);
            int w = b.Width, stride = (w + 7) / 8;
            byte[] raw = new byte[stride * b.Height];
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < w; x++)
                    if (g[y * w + x] >= (dither ? TfBayer[(y & 3) * 4 + (x & 3)] * 16 + 8 : threshold))
                        raw[y * stride + x / 8] |= (byte)(0x80 >> (x & 7));
            return FromRaw(info, raw, null);
        }

        /// <summary>An edited 24-bit copy brought back to the depth of the image it came from.</summary>
        static Bitmap TfKeep(Bitmap edited, Bitmap old)
        {
            return Bpp(old) == 24 ? edited : TfToBpp(edited, Bpp(old), 128, false);
        }

        static Color TfColor(uint c)
        {
            return Color.FromArgb((int)(c & 0xFF), (int)(c >> 8 & 0xFF), (int)(c >> 16 & 0xFF));
        }

        /// <summary>Bounds of the content: pixels darker than mid-grey, or lighter when the background is black.</summary>
        static Rectangle TfBounds(Bitmap b, bool blackBackground)
        {
            byte[] g = TfGray(b);
            int w = b.Width, l = w, t = b.Height, r = -1, btm = -1;
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < w; x++)
                    if ((g[y * w + x] < 128) != blackBackground)
                    {
                        l = Math.Min(l, x);
                        r = Math.Max(r, x);
                        t = Math.Min(t, y);
                        btm = Math.Max(btm, y);
                    }
            return r < 0 ? Rectangle.Empty : Rectangle.FromLTRB(l, t, r + 1, btm + 1);
        }

        /// <summary>Draws b through the affine map a onto a white w x h image.</summary>
        static Bitmap TfDraw(Bitmap b, int w, int h, double[] a)
        {
            Bitmap ed = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            ed.SetResolution(b.HorizontalResolution, b.VerticalResolution);
            using (Graphics g = Graphics.FromImage(ed))
            using (Matrix m = new Matrix((float)a[0], (float)a[3], (float)a[1], (float)a[4], (float)a[2], (float)a[5]))
            {
                g.Clear(Color.White);
                g.Transform = m;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.DrawImage(b, 0, 0, b.Width, b.Height);
            }
            return TfKeep(ed, b);
        }

        static RECERR TfWarp(IntPtr hpage, SIZE? size, double[] a)
        {
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            int w = size.HasValue ? size.Value.cx : page.Current.Width;
            int h = size.HasValue ? size.Value.cy : page.Current.Height;
            if (a == null || w <= 0 || h <= 0)
                return Fail(RECERR.ERR_PARAMETER, "bad transform or size");
            TfSet(page, TfDraw(page.Current, w, h, a), a);
            return Ok();
        }

        /// <summary>Turns the current image about its centre by degrees (clockwise on screen).</summary>
        static RECERR TfTurn(IntPtr hpage, double degrees)
        {
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            double[] a;
            using (Matrix m = new Matrix())
            {
                m.RotateAt((float)degrees, new PointF(page.Current.Width / 2f, page.Current.Height / 2f));
                float[] e = m.Elements;
                a = new double[] { e[0], e[2], e[4], e[1], e[3], e[5] };
            }
            return TfWarp(hpage, null, a);
        }

        static RotateFlipType TfFlip(IMG_ROTATE rotation, int w, int h, out double[] step)
        {
            switch (rotation)
            {
                case IMG_ROTATE.ROTATE_RIGHT:
                    step = new double[] { 0, -1, h - 1, 1, 0, 0 };
                    return RotateFlipType.Rotate90FlipNone;
                case IMG_ROTATE.ROTATE_DOWN:
                    step = new double[] { -1, 0, w - 1, 0, -1, h - 1 };
                    return RotateFlipType.Rotate180FlipNone;
                case IMG_ROTATE.ROTATE_LEFT:
                    step = new double[] { 0, 1, 0, -1, 0, w - 1 };
                    return RotateFlipType.Rotate270FlipNone;
                case IMG_ROTATE.MIRROR_HORIZ:
                    step = new double[] { -1, 0, w - 1, 0, 1, 0 };
                    return RotateFlipType.RotateNoneFlipX;
                case IMG_ROTATE.MIRROR_VERT:
                    step = new double[] { 1, 0, 0, 0, -1, h - 1 };
                    return RotateFlipType.RotateNoneFlipY;
                default:
                    step = new double[] { 1, 0, 0, 0, 1, 0 };
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// Projection test: the slope (pixels per 1000, -100..100) whose sheared line (or column)
        /// profile of dark pixels is the most peaked, and that peak score.
        /// </summary>
        static long TfSkew(Bitmap b, bool columns, out int slope)
        {
            float f = Math.Min(1f, 600f / Math.Max(b.Width, b.Height));
            int w = Math.Max(1, (int)(b.Width * f)), h = Math.Max(1, (int)(b.Height * f));
            byte[] g;
            using (Bitmap small = new Bitmap(b, w, h))
                g = TfGray(small);
            int p = columns ? w : h, q = columns ? h : w, off = q / 10 + 1;
            long best = -1;
            slope = 0;
            for (int s = -100; s <= 100; s += 2)
            {
                long[] bins = new long[p + 2 * off];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        if (g[y * w + x] < 192)
                            bins[(columns ? x : y) - (columns ? y : x) * s / 1000 + off]++;
                long score = 0;
                foreach (long c in bins)
                    score += c * c;
                if (score > best || (score == best && Math.Abs(s) < Math.Abs(slope)))
                {
                    best = score;
                    slope = s;
                }
            }
            return best;
        }

        /// <summary>Slope in pixels per 1000 pixels (lines going down to the right are positive); rotate is
        /// ROTATE_RIGHT when the text runs in columns rather than lines.</summary>
        public static RECERR kRecDetectImgSkew(int sid, IntPtr hpage, out int slope, out IMG_ROTATE rotate)
        {
            slope = 0;
            rotate = IMG_ROTATE.ROTATE_NONE;
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            int colslope;
            long rows = TfSkew(page.Current, false, out slope);
            if (TfSkew(page.Current, true, out colslope) > rows)
                rotate = IMG_ROTATE.ROTATE_RIGHT;
            return Ok();
        }

        public static RECERR kRecDeskewImg(int sid, IntPtr hpage, int slope)
        {
            return TfTurn(hpage, -Math.Atan(slope / 1000.0) * 180 / Math.PI);
        }

        /// <summary>Flat stand-in of perspective correction: corrects the skew detected in the plane.</summary>
        public static RECERR kRec3DDeskewImg(int sid, IntPtr hpage)
        {
            int slope;
            IMG_ROTATE rotate;
            RECERR rc = kRecDetectImgSkew(sid, hpage, out slope, out rotate);
            return rc < 0 ? rc : kRecDeskewImg(sid, hpage, slope);
        }

        public static RECERR kRecRotateImg(int sid, IntPtr hpage, IMG_ROTATE rotation)
        {
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            double[] step;
            Bitmap b = (Bitmap)page.Current.Clone();
            b.RotateFlip(TfFlip(rotation, b.Width, b.Height, out step));
            TfSet(page, b, step);
            return Ok();
        }

        static RECERR TfRotateArea(IntPtr hpage, IMAGEINDEX imageindex, RECT? rect, IMG_ROTATE rotation, out IMG_INFO info, out Bitmap bitmap)
        {
            RECERR rc = Area(hpage, imageindex, rect, null, IMG_STRETCHMODE.STRETCH_DEFAULT, IMG_LINEORDER.TOP_DOWN, out info, out bitmap);
            if (rc < 0)
                return rc;
            double[] step;
            bitmap.RotateFlip(TfFlip(rotation, bitmap.Width, bitmap.Height, out step));
            bitmap = TfToBpp(bitmap, info.BitsPerPixel, 128, false);
            info = InfoOf(bitmap);
            return rc;
        }

        public static RECERR kRecRotateImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT sourcerect, IMG_ROTATE rotation, out IMG_INFO info, out Bitmap bitmap)
        {
            return TfRotateArea(hpage, imageindex, sourcerect, rotation, out info, out bitmap);
        }

        public static RECERR kRecRotateImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, IMG_ROTATE rotation, out IMG_INFO info, out Bitmap bitmap)
        {
            return TfRotateArea(hpage, imageindex, null, rotation, out info, out bitmap);
        }

        public static RECERR kRecRotateImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT sourcerect, IMG_ROTATE rotation, out IMG_INFO info, out byte[] bitmap)
        {
            Bitmap b;
            RECERR rc = TfRotateArea(hpage, imageindex, sourcerect, rotation, out info, out b);
            bitmap = rc < 0 ? null : ToRaw(b);
            return rc;
        }

        public static RECERR kRecRotateImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, IMG_ROTATE rotation, out IMG_INFO info, out byte[] bitmap)
        {
            Bitmap b;
            RECERR rc = TfRotateArea(hpage, imageindex, null, rotation, out info, out b);
            bitmap = rc < 0 ? null : ToRaw(b);
            return rc;
        }

        /// <summary>Crops to the content (non-white, or non-black with CROP_BLACK) plus the margins in pixels.</summary>
        public static RECERR kRecAutoCropImg(int sid, IntPtr hpage, int lrmargin, int tbmargin, CROP_FLAGS flags)
        {
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            Rectangle r = TfBounds(page.Current, flags == CROP_FLAGS.CROP_BLACK);
            if (r.IsEmpty)
                return Ok();
            r.Inflate(lrmargin, tbmargin);
            r.Intersect(new Rectangle(0, 0, page.Current.Width, page.Current.Height));
            Bitmap b;
            using (Bitmap ed = Editable(page.Current))
                b = ed.Clone(r, PixelFormat.Format24bppRgb);
            TfSet(page, TfKeep(b, page.Current), new double[] { 1, 0, -r.X, 0, 1, -r.Y });
            return Ok();
        }

        /// <summary>Draws on a 24-bit copy of the current image clipped to rect (whole image when null) or outside it.</summary>
        static RECERR TfEdit(IntPtr hpage, RECT? rect, bool outside, Action<Graphics, Bitmap> draw)
        {
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            Rectangle r = new Rectangle(0, 0, page.Current.Width, page.Current.Height);
            if (rect.HasValue && !TfRect(rect.Value, page.Current, out r))
                return TfOutside();
            Bitmap ed = Editable(page.Current);
            using (Graphics g = Graphics.FromImage(ed))
            {
                if (outside)
                    g.SetClip(r, CombineMode.Exclude);
                else
                    g.SetClip(r);
                draw(g, ed);
            }
            TfSet(page, TfKeep(ed, page.Current), null);
            return Ok();
        }

        static void TfFill(Graphics g, Bitmap b, Color c)
        {
            using (Brush brush = new SolidBrush(c))
                g.FillRectangle(brush, 0, 0, b.Width, b.Height);
        }

        static void TfInvert(Graphics g, Bitmap b)
        {
            using (Bitmap src = (Bitmap)b.Clone())
            using (ImageAttributes ia = new ImageAttributes())
            {
                ia.SetColorMatrix(new ColorMatrix(new float[][]
                {
                    new float[] { -1, 0, 0, 0, 0 }, new float[] { 0, -1, 0, 0, 0 }, new float[] { 0, 0, -1, 0, 0 },
                    new float[] { 0, 0, 0, 1, 0 }, new float[] { 1, 1, 1, 0, 1 }
                }));
                g.DrawImage(src, new Rectangle(0, 0, b.Width, b.Height), 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, ia);
            }
        }

        public static RECERR kRecFillImgArea(int sid, IntPtr hpage, RECT rect, uint color, FILLAREA_FLAGS flags)
        {
            return TfEdit(hpage, rect, flags == FILLAREA_FLAGS.FILL_OUTSIDE, (g, b) => TfFill(g, b, TfColor(color)));
        }

        public static RECERR kRecFillImgArea(int sid, IntPtr hpage, uint color, FILLAREA_FLAGS flags)
        {
            return TfEdit(hpage, null, flags == FILLAREA_FLAGS.FILL_OUTSIDE, (g, b) => TfFill(g, b, TfColor(color)));
        }

        public static RECERR kRecClearImgArea(int sid, IntPtr hpage, RECT rect)
        {
            return TfEdit(hpage, rect, false, (g, b) => TfFill(g, b, Color.White));
        }

        public static RECERR kRecClearImgArea(int sid, IntPtr hpage)
        {
            return TfEdit(hpage, null, false, (g, b) => TfFill(g, b, Color.White));
        }

        public static RECERR kRecInvertImgArea(int sid, IntPtr hpage, RECT rect)
        {
            return TfEdit(hpage, rect, false, TfInvert);
        }

        public static RECERR kRecInvertImgArea(int sid, IntPtr hpage)
        {
            return TfEdit(hpage, null, false, TfInvert);
        }

        /// <summary>Draws rect of the source's current image (whole when null) scaled into destrect of the
        /// destination (same rectangle when null), leaving out the pixels of the drop-out colour.</summary>
        static RECERR TfCopy(IntPtr hdest, RECT? destrect, IntPtr hsrc, RECT? rect, uint? dropout)
        {
            StubPage dest, src;
            RECERR rc = TfPage(hsrc, out src);
            if (rc < 0)
                return rc;
            rc = TfPage(hdest, out dest);
            if (rc < 0)
                return rc;
            Rectangle r = new Rectangle(0, 0, src.Current.Width, src.Current.Height), d;
            if (rect.HasValue && !TfRect(rect.Value, src.Current, out r))
                return TfOutside();
            d = r;
            if (destrect.HasValue && !TfRect(destrect.Value, dest.Current, out d))
                return TfOutside();
            Bitmap ed = Editable(dest.Current);
            using (Bitmap s = Editable(src.Current))
            using (Graphics g = Graphics.FromImage(ed))
            using (ImageAttributes ia = new ImageAttributes())
            {
                if (dropout.HasValue)
                    ia.SetColorKey(TfColor(dropout.Value), TfColor(dropout.Value));
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.DrawImage(s, d, r.X, r.Y, r.Width, r.Height, GraphicsUnit.Pixel, ia);
            }
            TfSet(dest, TfKeep(ed, dest.Current), null);
            return Ok();
        }

        public static RECERR kRecCopyImgArea(int sid, IntPtr hdest, RECT destrect, IntPtr hsrc, RECT rect)
        {
            return TfCopy(hdest, destrect, hsrc, rect, null);
        }

        public static RECERR kRecCopyImgArea(int sid, IntPtr hdest, IntPtr hsrc, RECT rect)
        {
            return TfCopy(hdest, null, hsrc, rect, null);
        }

        public static RECERR kRecCopyImgArea(int sid, IntPtr hdest, RECT destrect, IntPtr hsrc)
        {
            return TfCopy(hdest, destrect, hsrc, null, null);
        }

        public static RECERR kRecCopyImgArea(int sid, IntPtr hdest, IntPtr hsrc)
        {
            return TfCopy(hdest, null, hsrc, null, null);
        }

        public static RECERR kRecMergeImgArea(int sid, IntPtr hdest, RECT destrect, IntPtr hsrc, RECT rect, uint color)
        {
            return TfCopy(hdest, destrect, hsrc, rect, color);
        }

        public static RECERR kRecMergeImgArea(int sid, IntPtr hdest, IntPtr hsrc, RECT rect, uint color)
        {
            return TfCopy(hdest, null, hsrc, rect, color);
        }

        public static RECERR kRecMergeImgArea(int sid, IntPtr hdest, RECT destrect, IntPtr hsrc, uint color)
        {
            return TfCopy(hdest, destrect, hsrc, null, color);
        }

        public static RECERR kRecMergeImgArea(int sid, IntPtr hdest, IntPtr hsrc, uint color)
        {
            return TfCopy(hdest, null, hsrc, null, color);
        }

        public static RECERR kRecConvertImg(int sid, IntPtr hpage, ushort bitsperpixel, CONVIMG_FLAGS flags)
        {
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            if (bitsperpixel != 1 && bitsperpixel != 8 && bitsperpixel != 24)
                return Fail(RECERR.ERR_PARAMETER, "unsupported depth " + bitsperpixel);
            TfSet(page, TfToBpp(page.Current, bitsperpixel, 128, flags == CONVIMG_FLAGS.CNV_DITHER), null);
            return Ok();
        }

        /// <summary>
        /// New 1-bit page. The threshold is the given one (BINARIZATION_THRESHOLD) or the middle of the
        /// image's grey range, lowered by brightness above 50; resolution enhancement doubles images below 300 dpi.
        /// </summary>
        public static RECERR kRecConvertImg2BW(int sid, IntPtr hpage, IMG_CONVERSION conversion, int brightness, int threshold, IMG_RESENH resolenh, out IntPtr bwpage)
        {
            bwpage = IntPtr.Zero;
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            Bitmap b = page.Current;
            int t = threshold;
            if (conversion != IMG_CONVERSION.BINARIZATION_THRESHOLD)
            {
                byte[] g = TfGray(b);
                int lo = 255, hi = 0;
                foreach (byte v in g)
                {
                    lo = Math.Min(lo, v);
                    hi = Math.Max(hi, v);
                }
                t = (lo + hi + 1) / 2 - (brightness - 50);
            }
            if (resolenh == IMG_RESENH.RESOLUTION_ENHANCEMENT_NORMAL && b.HorizontalResolution < 300)
            {
                Bitmap big = new Bitmap(b, b.Width * 2, b.Height * 2);
                big.SetResolution(b.HorizontalResolution * 2, b.VerticalResolution * 2);
                b = big;
            }
            bwpage = NewPage(sid, TfToBpp(b, 1, t, false));
            return Ok();
        }

        /// <summary>8-bit copy: grey for images of up to 8 bits, a 3-3-2 colour palette for colour images.</summary>
        static Bitmap TfPalette(Bitmap b, int srcbpp)
        {
            if (srcbpp <= 8)
                return TfToBpp(b, 8, 128, false);
            byte[] pal = new byte[1024];
            for (int i = 0; i < 256; i++)
            {
                pal[4 * i + 2] = (byte)((i >> 5) * 255 / 7);
                pal[4 * i + 1] = (byte)((i >> 2 & 7) * 255 / 7);
                pal[4 * i] = (byte)((i & 3) * 255 / 3);
            }
            byte[] rgb;
            using (Bitmap e = Editable(b))
                rgb = ToRaw(e);
            byte[] idx = new byte[b.Width * b.Height];
            for (int i = 0; i < idx.Length; i++)
                idx[i] = (byte)((rgb[3 * i] >> 5) << 5 | (rgb[3 * i + 1] >> 5) << 2 | rgb[3 * i + 2] >> 6);
            IMG_INFO info = InfoOf(b);
            info.BitsPerPixel = 8;
            return FromRaw(info, idx, pal);
        }

        /// <summary>New page from rect of an image scaled to size, at bpp bits (0: palette image).</summary>
        static RECERR TfNewPage(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT? rect, SIZE? size, int bpp, out IntPtr newpage)
        {
            newpage = IntPtr.Zero;
            if (bpp != 0 && bpp != 1 && bpp != 8 && bpp != 24)
                return Fail(RECERR.ERR_PARAMETER, "unsupported depth " + bpp);
            IMG_INFO info;
            Bitmap b;
            RECERR rc = Area(hpage, imageindex, rect, size, IMG_STRETCHMODE.STRETCH_DEFAULT, IMG_LINEORDER.TOP_DOWN, out info, out b);
            if (rc < 0)
                return rc;
            newpage = NewPage(sid, bpp == 0 ? TfPalette(b, info.BitsPerPixel) : TfToBpp(b, bpp, 128, false));
            return Ok();
        }

        public static RECERR kRecTransformImg(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT sourcerect, SIZE destsize, ushort bitsperpixel, out IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, sourcerect, destsize, bitsperpixel, out transformedpage);
        }

        public static RECERR kRecTransformImg(int sid, IntPtr hpage, IMAGEINDEX imageindex, SIZE destsize, ushort bitsperpixel, out IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, null, destsize, bitsperpixel, out transformedpage);
        }

        public static RECERR kRecTransformImg(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT sourcerect, ushort bitsperpixel, ref IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, sourcerect, null, bitsperpixel, out transformedpage);
        }

        public static RECERR kRecTransformImg(int sid, IntPtr hpage, IMAGEINDEX imageindex, ushort bitsperpixel, out IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, null, null, bitsperpixel, out transformedpage);
        }

        public static RECERR kRecTransformImgPalette(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT sourcerect, SIZE destsize, out IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, sourcerect, destsize, 0, out transformedpage);
        }

        public static RECERR kRecTransformImgPalette(int sid, IntPtr hpage, IMAGEINDEX imageindex, SIZE destsize, out IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, null, destsize, 0, out transformedpage);
        }

        public static RECERR kRecTransformImgPalette(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT sourcerect, ref IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, sourcerect, null, 0, out transformedpage);
        }

        public static RECERR kRecTransformImgPalette(int sid, IntPtr hpage, IMAGEINDEX imageindex, out IntPtr transformedpage)
        {
            return TfNewPage(sid, hpage, imageindex, null, null, 0, out transformedpage);
        }

        /// <summary>matrix: 3x3, row by row, points as row vectors: x' = m0 x + m3 y + m6, y' = m1 x + m4 y + m7.</summary>
        static double[] TfAffine(double[] matrix)
        {
            return matrix == null || matrix.Length < 9 ? null : new double[] { matrix[0], matrix[3], matrix[6], matrix[1], matrix[4], matrix[7] };
        }

        public static RECERR kRecTransformImgByMatrix(int sid, IntPtr hpage, SIZE newsize, double[] matrix)
        {
            return TfWarp(hpage, newsize, TfAffine(matrix));
        }

        public static RECERR kRecTransformImgByMatrix(int sid, IntPtr hpage, double[] matrix)
        {
            return TfWarp(hpage, null, TfAffine(matrix));
        }

        static double TfDet(double[] n, double[] col, int c)
        {
            double[] m = (double[])n.Clone();
            if (col != null)
                for (int r = 0; r < 3; r++)
                    m[3 * r + c] = col[r];
            return m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]);
        }

        /// <summary>Least-squares affine map taking each original[i] to transformed[i] (null when underdetermined).</summary>
        static double[] TfFit(POINT[] original, POINT[] transformed)
        {
            if (original == null || transformed == null || original.Length != transformed.Length)
                return null;
            double[] n = new double[9], u = new double[3], v = new double[3];
            for (int i = 0; i < original.Length; i++)
            {
                double[] r = { original[i].x, original[i].y, 1 };
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                        n[3 * j + k] += r[j] * r[k];
                    u[j] += r[j] * transformed[i].x;
                    v[j] += r[j] * transformed[i].y;
                }
            }
            double det = TfDet(n, null, 0);
            if (Math.Abs(det) < 1e-9)
                return null;
            double[] a = new double[6];
            for (int j = 0; j < 3; j++)
            {
                a[j] = TfDet(n, u, j) / det;
                a[3 + j] = TfDet(n, v, j) / det;
            }
            return a;
        }

        public static RECERR kRecTransformImgByPoints(int sid, IntPtr hpage, SIZE newsize, POINT[] original, POINT[] transformed)
        {
            return TfWarp(hpage, newsize, TfFit(original, transformed));
        }

        public static RECERR kRecTransformImgByPoints(int sid, IntPtr hpage, POINT[] original, POINT[] transformed)
        {
            return TfWarp(hpage, null, TfFit(original, transformed));
        }

        /// <summary>Maps points in place between the original and the current image of the page.</summary>
        public static RECERR kRecTransformCoordinates(IntPtr hpage, IMAGEINDEX imageindexdest, IMAGEINDEX imageindexsrc, POINT[] points)
        {
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            if (points == null)
                return Fail(RECERR.ERR_PARAMETER, "no points");
            if (imageindexdest == imageindexsrc)
                return Ok();
            double[] m = TfCurrentMap(page);
            if (imageindexsrc == IMAGEINDEX.IMAGE)
            {
                double det = m[0] * m[4] - m[1] * m[3];
                if (det == 0)
                    return Fail(RECERR.ERR_PARAMETER, "the image transform cannot be inverted");
                double a = m[4] / det, b = -m[1] / det, d = -m[3] / det, e = m[0] / det;
                m = new double[] { a, b, -(a * m[2] + b * m[5]), d, e, -(d * m[2] + e * m[5]) };
            }
            for (int i = 0; i < points.Length; i++)
            {
                double x = points[i].x, y = points[i].y;
                points[i].x = (int)Math.Round(m[0] * x + m[1] * y + m[2]);
                points[i].y = (int)Math.Round(m[3] * x + m[4] * y + m[5]);
            }
            return Ok();
        }

        /// <summary>rcPage: bounds of the content; Rotation: ROTATE_RIGHT when the content is taller than wide.</summary>
        public static RECERR kRecDetectBook(int sid, IntPtr hpage, out CUT_INFO info)
        {
            info = new CUT_INFO();
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            Rectangle r = TfBounds(page.Current, false);
            if (r.IsEmpty)
                r = new Rectangle(0, 0, page.Current.Width, page.Current.Height);
            info.rcPage = new RECT { left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom };
            info.Rotation = r.Height > r.Width ? IMG_ROTATE.ROTATE_RIGHT : IMG_ROTATE.ROTATE_NONE;
            return Ok();
        }

        /// <summary>Cuts rcPage out, turns it by Rotation and splits it at the column of the middle third with
        /// the fewest dark pixels (the gutter) into two new pages.</summary>
        public static RECERR kRecCreateBookPages(int sid, IntPtr hpage, out IntPtr page1, out IntPtr page2, CUT_INFO info)
        {
            page1 = page2 = IntPtr.Zero;
            StubPage page;
            RECERR rc = TfPage(hpage, out page);
            if (rc < 0)
                return rc;
            Rectangle r;
            if (!TfRect(info.rcPage, page.Current, out r))
                return TfOutside();
            Bitmap spread;
            using (Bitmap ed = Editable(page.Current))
                spread = ed.Clone(r, PixelFormat.Format24bppRgb);
            double[] step;
            spread.RotateFlip(TfFlip(info.Rotation, spread.Width, spread.Height, out step));
            int w = spread.Width, h = spread.Height, cut = w / 2;
            if (w < 2)
                return TfOutside();
            byte[] g = TfGray(spread);
            long best = long.MaxValue;
            for (int x = w / 3; x < w - w / 3; x++)
            {
                long dark = 0;
                for (int y = 0; y < h; y++)
                    if (g[y * w + x] < 128)
                        dark++;
                if (dark < best || dark == best && Math.Abs(x - w / 2) < Math.Abs(cut - w / 2))
                {
                    best = dark;
                    cut = x;
                }
            }
            cut = Math.Max(1, cut);
            page1 = NewPage(sid, TfKeep(spread.Clone(new Rectangle(0, 0, cut, h), PixelFormat.Format24bppRgb), page.Current));
            page2 = NewPage(sid, TfKeep(spread.Clone(new Rectangle(cut, 0, w - cut, h), PixelFormat.Format24bppRgb), page.Current));
            return Ok();
        }
    }
}
