/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds image cleanup and detection: despeckling,
 * blank page, punch hole, border and line detection and removal, erosion, dilation, colour
 * enhancement and preprocessing. A pixel is dark when its grey value is below 128.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    public static partial class RecAPI
    {
        /// <summary>A page image as R,G,B bytes, written back in its own bit depth.</summary>
        sealed class ClImg
        {
            internal int W, H;
            internal IMG_INFO Info;
            internal byte[] Rgb;

            internal ClImg(Bitmap b)
            {
                Info = InfoOf(b);
                W = b.Width;
                H = b.Height;
                using (Bitmap e = Editable(b))
                    Rgb = ToRaw(e);
            }

            internal int Grey(int x, int y)
            {
                int i = 3 * (y * W + x);
                return (Rgb[i] + Rgb[i + 1] + Rgb[i + 2]) / 3;
            }

            internal bool Dark(int x, int y)
            {
                return x >= 0 && y >= 0 && x < W && y < H && Grey(x, y) < 128;
            }

            internal void Set(int x, int y, int v)
            {
                int i = 3 * (y * W + x);
                Rgb[i] = Rgb[i + 1] = Rgb[i + 2] = (byte)v;
            }

            internal Bitmap ToBitmap()
            {
                if (Info.BitsPerPixel == 24)
                    return FromRaw(Info, Rgb, null);
                int stride = (W * Info.BitsPerPixel + 7) / 8;
                byte[] data = new byte[stride * H];
                for (int y = 0; y < H; y++)
                    for (int x = 0; x < W; x++)
                    {
                        int g = Grey(x, y);
                        if (Info.BitsPerPixel == 8)
                            data[y * stride + x] = (byte)g;
                        else if (g >= 128)
                            data[y * stride + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                return FromRaw(Info, data, null);
            }
        }

        static RECERR ClPage(IntPtr h, IMAGEINDEX index, out StubPage page, out ClImg im)
        {
            im = null;
            page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            Bitmap b = page.Image(index);
            if (b == null)
                return Fail(RECERR.ERR_PARAMETER, "the page has no image");
            im = new ClImg(b);
            return Ok();
        }

        /// <summary>Runs work on the page's image and stores the result in its place.</summary>
        static RECERR ClEdit(IntPtr h, IMAGEINDEX index, Action<ClImg> work)
        {
            StubPage page;
            ClImg im;
            RECERR rc = ClPage(h, index, out page, out im);
            if (rc != RECERR.REC_OK)
                return rc;
            work(im);
            Bitmap b = im.ToBitmap();
            if (index == IMAGEINDEX.ORIGINALIMAGE)
                page.Original = b;
            else
                page.Current = b;
            return Ok();
        }

        /// <summary>rect clipped to the image; an empty rect stands for the whole image.</summary>
        static RECT ClArea(ClImg im, RECT r)
        {
            if (r.right <= r.left || r.bottom <= r.top)
                return new RECT { left = 0, top = 0, right = im.W, bottom = im.H };
            return new RECT { left = Math.Max(0, r.left), top = Math.Max(0, r.top), right = Math.Min(im.W, r.right), bottom = Math.Min(im.H, r.bottom) };
        }

        static bool[] ClMask(ClImg im)
        {
            bool[] m = new bool[im.W * im.H];
            for (int y = 0; y < im.H; y++)
                for (int x = 0; x < im.W; x++)
                    m[y * im.W + x] = im.Dark(x, y);
            return m;
        }

        static int ClNeighbours(bool[] m, ClImg im, int x, int y)
        {
            int n = 0;
            for (int j = -1; j <= 1; j++)
                for (int i = -1; i <= 1; i++)
                    if ((i != 0 || j != 0) && x + i >= 0 && y + j >= 0 && x + i < im.W && y + j < im.H && m[(y + j) * im.W + x + i])
                        n++;
            return n;
        }

        /// <summary>Whitens dark pixels with fewer than thr dark neighbours; pepper also blackens light ones likewise.</summary>
        static void ClDespeckle(ClImg im, RECT a, int thr, bool pepper)
        {
            bool[] m = ClMask(im);
            for (int y = a.top; y < a.bottom; y++)
                for (int x = a.left; x < a.right; x++)
                {
                    int n = ClNeighbours(m, im, x, y);
                    if (m[y * im.W + x] && n < thr)
                        im.Set(x, y, 255);
                    else if (pepper && !m[y * im.W + x] && 8 - n < thr)
                        im.Set(x, y, 0);
                }
        }

        /// <summary>Dark 8-connected objects inside area: their bounds and pixels (y * W + x).</summary>
        static List<KeyValuePair<RECT, List<int>>> ClObjects(ClImg im, RECT a)
        {
            List<KeyValuePair<RECT, List<int>>> list = new List<KeyValuePair<RECT, List<int>>>();
            bool[] seen = new bool[im.W * im.H];
            for (int y = a.top; y < a.bottom; y++)
                for (int x = a.left; x < a.right; x++)
                {
                    if (seen[y * im.W + x] || !im.Dark(x, y))
                        continue;
                    List<int> pixels = new List<int>();
                    Stack<int> todo = new Stack<int>();
                    todo.Push(y * im.W + x);
                    seen[y * im.W + x] = true;
                    RECT box = new RECT { left = x, top = y, right = x + 1, bottom = y + 1 };
                    while (todo.Count > 0)
                    {
                        int p = todo.Pop(), px = p % im.W, py = p / im.W;
                        pixels.Add(p);
                        box = new RECT { left = Math.Min(box.left, px), top = Math.Min(box.top, py), right = Math.Max(box.right, px + 1), bottom = Math.Max(box.bottom, py + 1) };
                        for (int j = -1; j <= 1; j++)
                            for (int i = -1; i <= 1; i++)
                            {
                                int nx = px + i, ny = py + j;
                                if (nx >= a.left && ny >= a.top && nx < a.right && ny < a.bottom && !seen[ny * im.W + nx] && im.Dark(nx, ny))
                                {
                                    seen[ny * im.W + nx] = true;
                                    todo.Push(ny * im.W + nx);
                                }
                            }
                    }
                    list.Add(new KeyValuePair<RECT, List<int>>(box, pixels));
                }
            return list;
        }

        /// <summary>Whitens horizontal and vertical dark runs of at least half an inch inside a.</summary>
        static void ClLines(ClImg im, RECT a)
        {
            int min = Math.Max(16, Math.Max(im.Info.DPI.cx, im.Info.DPI.cy) / 2);
            bool[] clear = new bool[im.W * im.H];
            for (int pass = 0; pass < 2; pass++)
            {
                int outer = pass == 0 ? a.bottom - a.top : a.right - a.left, inner = pass == 0 ? a.right - a.left : a.bottom - a.top;
                for (int o = 0; o < outer; o++)
                {
                    int run = 0;
                    for (int i = 0; i <= inner; i++)
                    {
                        if (i < inner && (pass == 0 ? im.Dark(a.left + i, a.top + o) : im.Dark(a.left + o, a.top + i)))
                        {
                            run++;
                            continue;
                        }
                        if (run >= min)
                            for (int k = i - run; k < i; k++)
                                clear[pass == 0 ? (a.top + o) * im.W + a.left + k : (a.top + k) * im.W + a.left + o] = true;
                        run = 0;
                    }
                }
            }
            for (int p = 0; p < clear.Length; p++)
                if (clear[p])
                    im.Set(p % im.W, p / im.W, 255);
        }

        static void ClMorph(ClImg im, ERO_DIL_TYPE type, bool dilate)
        {
            bool[] m = ClMask(im);
            int dx = type == ERO_DIL_TYPE.ERO_DIL_VERTICAL ? 0 : 1, dy = type == ERO_DIL_TYPE.ERO_DIL_HORIZONTAL ? 0 : 1;
            for (int y = 0; y < im.H; y++)
                for (int x = 0; x < im.W; x++)
                {
                    bool any = false, all = true;
                    for (int j = -dy; j <= dy; j++)
                        for (int i = -dx; i <= dx; i++)
                        {
                            bool d = x + i >= 0 && y + j >= 0 && x + i < im.W && y + j < im.H && m[(y + j) * im.W + x + i];
                            any |= d;
                            all &= d;
                        }
                    bool dark = dilate ? any : all;
                    if (dark != m[y * im.W + x])
                        im.Set(x, y, dark ? 0 : 255);
                }
        }

        static RotateFlipType ClFlip(IMG_ROTATE r)
        {
            switch (r)
            {
                case IMG_ROTATE.ROTATE_RIGHT: return RotateFlipType.Rotate90FlipNone;
                case IMG_ROTATE.ROTATE_DOWN: return RotateFlipType.Rotate180FlipNone;
                case IMG_ROTATE.ROTATE_LEFT: return RotateFlipType.Rotate270FlipNone;
                case IMG_ROTATE.MIRROR_HORIZ: return RotateFlipType.RotateNoneFlipX;
                case IMG_ROTATE.MIRROR_VERT: return RotateFlipType.RotateNoneFlipY;
                default: return RotateFlipType.RotateNoneFlipNone;
            }
        }

        public static RECERR kRecDespeckleImg(int sid, IntPtr h) => ClEdit(h, IMAGEINDEX.IMAGE, im => ClDespeckle(im, ClArea(im, new RECT()), 1, false));

        public static RECERR kRecForceDespeckleImg(int sid, IntPtr h, DESPECKLE_METHOD method, int level) => kRecForceDespeckleImg(sid, h, new RECT(), method, level);

        /// <summary>Level (1 to 8, others mean 1) is how many dark neighbours a pixel needs to stay; halftone needs one more.</summary>
        public static RECERR kRecForceDespeckleImg(int sid, IntPtr h, RECT rect, DESPECKLE_METHOD method, int level)
        {
            int thr = level >= 1 && level <= 8 ? level : 1;
            if (method == DESPECKLE_METHOD.DESPECKLE_HALFTONE)
                thr = Math.Min(8, thr + 1);
            return ClEdit(h, IMAGEINDEX.IMAGE, im => ClDespeckle(im, ClArea(im, rect), thr, method == DESPECKLE_METHOD.DESPECKLE_PEPPER));
        }

        /// <summary>Blank when under 0.1 percent of the pixels, isolated specks not counted, are dark.</summary>
        public static RECERR kRecDetectBlankPage(int sid, IntPtr h, out bool isblank)
        {
            isblank = false;
            StubPage page;
            ClImg im;
            RECERR rc = ClPage(h, IMAGEINDEX.IMAGE, out page, out im);
            if (rc != RECERR.REC_OK)
                return rc;
            bool[] m = ClMask(im);
            long dark = 0;
            for (int p = 0; p < m.Length; p++)
                if (m[p] && ClNeighbours(m, im, p % im.W, p / im.W) > 0)
                    dark++;
            isblank = dark * 1000 < m.Length;
            return Ok();
        }

        /// <summary>Average red, green and blue of the pixels in rect that are not near white.</summary>
        public static RECERR kRecDetectDropoutColorWeights(int sid, IntPtr h, IMAGEINDEX index, ref RECT rect, out int red, out int green, out int blue)
        {
            red = green = blue = 0;
            StubPage page;
            ClImg im;
            RECERR rc = ClPage(h, index, out page, out im);
            if (rc != RECERR.REC_OK)
                return rc;
            rect = ClArea(im, rect);
            long r = 0, g = 0, b = 0, n = 0;
            for (int y = rect.top; y < rect.bottom; y++)
                for (int x = rect.left; x < rect.right; x++)
                {
                    int i = 3 * (y * im.W + x);
                    if (im.Rgb[i] + im.Rgb[i + 1] + im.Rgb[i + 2] >= 720)
                        continue;
                    r += im.Rgb[i];
                    g += im.Rgb[i + 1];
                    b += im.Rgb[i + 2];
                    n++;
                }
            if (n > 0)
            {
                red = (int)(r / n);
                green = (int)(g / n);
                blue = (int)(b / n);
            }
            return Ok();
        }

        /// <summary>Dot matrix when most dark objects are tiny dots; the collection's default on an empty page.</summary>
        public static RECERR kRecDetectFillingMethod(int sid, IntPtr h, out FILLINGMETHOD method)
        {
            method = GetSetting(sid, "DefaultFillingMethod", FILLINGMETHOD.FILLING_OMNIFONT);
            StubPage page;
            ClImg im;
            RECERR rc = ClPage(h, IMAGEINDEX.IMAGE, out page, out im);
            if (rc != RECERR.REC_OK)
                return rc;
            List<KeyValuePair<RECT, List<int>>> objects = ClObjects(im, ClArea(im, new RECT()));
            int dots = 0;
            foreach (KeyValuePair<RECT, List<int>> o in objects)
                if (o.Key.right - o.Key.left <= 3 && o.Key.bottom - o.Key.top <= 3)
                    dots++;
            if (objects.Count > 0)
                method = dots * 2 > objects.Count ? FILLINGMETHOD.FILLING_DRAFTDOT9 : FILLINGMETHOD.FILLING_OMNIFONT;
            return Ok();
        }

        public static RECERR kRecDetectPunchHoles(int sid, IntPtr h, out RECT[] holes, uint mindiameter, uint maxdiameter) => kRecDetectPunchHoles(sid, h, null, out holes, mindiameter, maxdiameter);

        /// <summary>Holes are round-ish filled dark objects whose width and height lie in the diameter range.</summary>
        public static RECERR kRecDetectPunchHoles(int sid, IntPtr h, RECT[] rois, out RECT[] holes, uint mindiameter, uint maxdiameter)
        {
            holes = null;
            StubPage page;
            ClImg im;
            RECERR rc = ClPage(h, IMAGEINDEX.IMAGE, out page, out im);
            if (rc != RECERR.REC_OK)
                return rc;
            List<RECT> found = new List<RECT>();
            foreach (RECT roi in rois == null ? new[] { new RECT() } : rois)
                foreach (KeyValuePair<RECT, List<int>> o in ClObjects(im, ClArea(im, roi)))
                {
                    int w = o.Key.right - o.Key.left, hh = o.Key.bottom - o.Key.top;
                    if (w >= mindiameter && w <= maxdiameter && hh >= mindiameter && hh <= maxdiameter && Math.Abs(w - hh) * 4 <= Math.Max(w, hh) && o.Value.Count * 2 >= w * hh)
                        found.Add(o.Key);
                }
            holes = found.ToArray();
            return Ok();
        }

        public static RECERR kRecRemovePunchHoles(int sid, IntPtr h, RECT[] holes)
        {
            if (holes == null)
                return Fail(RECERR.ERR_PARAMETER, "no holes given");
            return ClEdit(h, IMAGEINDEX.IMAGE, im =>
            {
                foreach (RECT r in holes)
                    for (int y = Math.Max(0, r.top); y < Math.Min(im.H, r.bottom); y++)
                        for (int x = Math.Max(0, r.left); x < Math.Min(im.W, r.right); x++)
                            im.Set(x, y, 255);
            });
        }

        /// <summary>Pixels lighter than the page's mean grey minus 32 become white; the ink is darkened.</summary>
        public static RECERR kRecEnhanceWhiteboardImg(IntPtr h) => ClEdit(h, IMAGEINDEX.IMAGE, im =>
        {
            long sum = 0;
            for (int p = 0; p < im.W * im.H; p++)
                sum += im.Grey(p % im.W, p / im.W);
            long mean = im.W * im.H == 0 ? 0 : sum / (im.W * im.H);
            for (int p = 0; p < im.W * im.H; p++)
                if (im.Grey(p % im.W, p / im.W) > mean - 32)
                    im.Set(p % im.W, p / im.W, 255);
                else
                    for (int c = 0; c < 3; c++)
                        im.Rgb[3 * p + c] = (byte)(im.Rgb[3 * p + c] * 3 / 5);
        });

        /// <summary>Erases the dark objects that lie fully inside one of rects.</summary>
        public static RECERR kRecEraseOuterObjects(int sid, IntPtr h, RECT[] rects) => ClEdit(h, IMAGEINDEX.IMAGE, im =>
        {
            foreach (KeyValuePair<RECT, List<int>> o in ClObjects(im, ClArea(im, new RECT())))
                foreach (RECT r in rects == null ? new RECT[0] : rects)
                    if (o.Key.left >= r.left && o.Key.top >= r.top && o.Key.right <= r.right && o.Key.bottom <= r.bottom)
                    {
                        foreach (int p in o.Value)
                            im.Set(p % im.W, p / im.W, 255);
                        break;
                    }
        });

        /// <summary>Stretches each channel so its black point becomes 0 and its white point 255.</summary>
        public static RECERR kRecImgAutoEnhance(IntPtr h, byte blackpointred, byte whitepointred, byte blackpointgreen, byte whitepointgreen, byte blackpointblue, byte whitepointblue)
        {
            int[] black = { blackpointred, blackpointgreen, blackpointblue }, white = { whitepointred, whitepointgreen, whitepointblue };
            for (int c = 0; c < 3; c++)
                if (white[c] <= black[c])
                    return Fail(RECERR.ERR_PARAMETER, "white point must be above black point");
            return ClEdit(h, IMAGEINDEX.IMAGE, im =>
            {
                for (int i = 0; i < im.Rgb.Length; i++)
                    im.Rgb[i] = (byte)Math.Max(0, Math.Min(255, (im.Rgb[i] - black[i % 3]) * 255 / (white[i % 3] - black[i % 3])));
            });
        }

        public static RECERR kRecImgDilatation(int sid, IntPtr h, ERO_DIL_TYPE type) => ClEdit(h, IMAGEINDEX.IMAGE, im => ClMorph(im, type, true));

        public static RECERR kRecImgErosion(int sid, IntPtr h, ERO_DIL_TYPE type) => ClEdit(h, IMAGEINDEX.IMAGE, im => ClMorph(im, type, false));

        public static RECERR kRecLineRemoval(int sid, IntPtr h) => kRecLineRemoval(sid, h, new RECT());

        public static RECERR kRecLineRemoval(int sid, IntPtr h, RECT rect) => ClEdit(h, IMAGEINDEX.IMAGE, im => ClLines(im, ClArea(im, rect)));

        public static RECERR kRecRemoveLines(int sid, IntPtr h, IMAGEINDEX index, RECT rect) => ClEdit(h, index, im => ClLines(im, ClArea(im, rect)));

        /// <summary>Whitens, from each edge inward and up to maxwidth lines, the lines that are mostly dark.</summary>
        public static RECERR kRecRemoveBorders(int sid, IntPtr h, uint maxwidth) => ClEdit(h, IMAGEINDEX.IMAGE, im =>
        {
            for (int side = 0; side < 4; side++)
            {
                bool rows = side < 2;
                int lines = rows ? im.H : im.W, len = rows ? im.W : im.H;
                for (int k = 0; k < Math.Min(maxwidth, (uint)lines); k++)
                {
                    int line = side % 2 == 0 ? k : lines - 1 - k, dark = 0;
                    for (int i = 0; i < len; i++)
                        if (rows ? im.Dark(i, line) : im.Dark(line, i))
                            dark++;
                    if (dark * 2 <= len)
                        break;
                    for (int i = 0; i < len; i++)
                        im.Set(rows ? i : line, rows ? line : i, 255);
                }
            }
        });

        /// <summary>Strongly red pixels inside rect get the mean of their green and blue as red.</summary>
        public static RECERR kRecRemoveRedEye(IntPtr h, RECT rect) => ClEdit(h, IMAGEINDEX.IMAGE, im =>
        {
            RECT a = ClArea(im, rect);
            for (int y = a.top; y < a.bottom; y++)
                for (int x = a.left; x < a.right; x++)
                {
                    int i = 3 * (y * im.W + x);
                    if (im.Rgb[i] > 128 && im.Rgb[i] > 2 * im.Rgb[i + 1] && im.Rgb[i] > 2 * im.Rgb[i + 2])
                        im.Rgb[i] = (byte)((im.Rgb[i + 1] + im.Rgb[i + 2]) / 2);
                }
        });

        /// <summary>
        /// Turns the page's image by the collection's ImgRotation, records that and ImgSlope for
        /// kRecGetPreprocessInfo, and drops isolated specks when ImgDespeckleMode is on.
        /// </summary>
        public static RECERR kRecPreprocessImg(int sid, IntPtr h)
        {
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            if (page.Current == null)
                return Fail(RECERR.ERR_PARAMETER, "the page has no image");
            IMG_ROTATE rotation = GetSetting(sid, "ImgRotation", IMG_ROTATE.ROTATE_NONE);
            Bitmap b = (Bitmap)page.Current.Clone();
            b.RotateFlip(ClFlip(rotation));
            page.Current = b;
            // ImgSlope is only stored here and the image is never deskewed, unlike the engine's
            // preprocessing, which straightens a skewed page.
            page.ClPreproc = new PREPROC_INFO { Rotation = rotation, Slope = GetSetting(sid, "ImgSlope", 0) };
            return GetSetting(sid, "ImgDespeckleMode", false) ? kRecDespeckleImg(sid, h) : Ok();
        }

        public static RECERR kRecGetPreprocessInfo(IntPtr h, out PREPROC_INFO info)
        {
            info = new PREPROC_INFO();
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            info = page.ClPreproc;
            return Ok();
        }
    }

    internal partial class StubPage
    {
        /// <summary>What the last kRecPreprocessImg did to the page.</summary>
        internal PREPROC_INFO ClPreproc;
    }
}
