/*
 * Stand-in of the native OCR engine's C API: image files and the images of pages. No OCR and no
 * scanner hardware: the scanner gives a blank page. Images are read and written with
 * System.Drawing (TIFF, BMP, PNG, JPEG, GIF; TIFF holds several pages). PDF files are only
 * looked into for their encryption; the stand-in neither reads nor writes their pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    public static partial class RecAPI
    {
        /// <summary>Given as the image file to kRecLoadImg to load a page from the selected scanner.</summary>
        public static readonly IntPtr IMGF_SCANNER = new IntPtr(-1);

        class StubImageFile
        {
            internal string Name;
            internal FILEOPENMODE Mode;
            internal IMF_FORMAT Format;
            internal List<Bitmap> Pages = new List<Bitmap>();
            internal int Index;
            internal bool Changed;
        }

        class StubImageWriter
        {
            internal IMG_INFO Info;
            internal START_CONV Flags;
            internal byte[] Palette;
            internal List<byte[]> Lines = new List<byte[]>();
        }

        static IMF_FORMAT FormatOf(string filename, byte[] head)
        {
            if (head != null && head.Length >= 4)
            {
                if (head[0] == '%' && head[1] == 'P' && head[2] == 'D' && head[3] == 'F')
                    return IMF_FORMAT.RF_PDF;
                if ((head[0] == 'I' && head[1] == 'I') || (head[0] == 'M' && head[1] == 'M'))
                    return IMF_FORMAT.RF_TIF;
                if (head[0] == 'B' && head[1] == 'M')
                    return IMF_FORMAT.RF_BMP;
                if (head[0] == 0x89 && head[1] == 'P')
                    return IMF_FORMAT.RF_PNG;
                if (head[0] == 0xFF && head[1] == 0xD8)
                    return IMF_FORMAT.RF_JPEG;
                if (head[0] == 'G' && head[1] == 'I')
                    return IMF_FORMAT.RF_GIF;
            }
            switch (Path.GetExtension(filename == null ? "" : filename).ToLowerInvariant())
            {
                case ".bmp": return IMF_FORMAT.RF_BMP;
                case ".png": return IMF_FORMAT.RF_PNG;
                case ".jpg": case ".jpeg": return IMF_FORMAT.RF_JPEG;
                case ".gif": return IMF_FORMAT.RF_GIF;
                case ".pdf": return IMF_FORMAT.RF_PDF;
                default: return IMF_FORMAT.RF_TIF;
            }
        }

        static ImageFormat GdiFormat(IMF_FORMAT format)
        {
            switch (format)
            {
                case IMF_FORMAT.RF_BMP: return ImageFormat.Bmp;
                case IMF_FORMAT.RF_PNG: return ImageFormat.Png;
                case IMF_FORMAT.RF_JPEG: return ImageFormat.Jpeg;
                case IMF_FORMAT.RF_GIF: return ImageFormat.Gif;
                case IMF_FORMAT.RF_TIF: return ImageFormat.Tiff;
                default: return null;
            }
        }

        /// <summary>Decodes every page of an encoded image; null when it cannot be decoded.</summary>
        static List<Bitmap> Decode(byte[] data)
        {
            try
            {
                using (Image img = Image.FromStream(new MemoryStream(data)))
                {
                    List<Bitmap> pages = new List<Bitmap>();
                    int count = img.FrameDimensionsList.Length > 0 ? img.GetFrameCount(FrameDimension.Page) : 1;
                    for (int i = 0; i < count; i++)
                    {
                        if (count > 1)
                            img.SelectActiveFrame(FrameDimension.Page, i);
                        Bitmap b = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
                        if (img.HorizontalResolution > 0 && img.VerticalResolution > 0)
                            b.SetResolution(img.HorizontalResolution, img.VerticalResolution);
                        using (Graphics g = Graphics.FromImage(b))
                            g.DrawImage(img, 0, 0, img.Width, img.Height);
                        pages.Add(b);
                    }
                    return pages;
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        static byte[] Encode(List<Bitmap> pages, IMF_FORMAT format)
        {
            MemoryStream ms = new MemoryStream();
            if (pages.Count == 1 || format != IMF_FORMAT.RF_TIF)
            {
                pages[0].Save(ms, GdiFormat(format));
                return ms.ToArray();
            }
            // Written by hand: not every GDI+ can add frames to a TIFF file.
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
            w.Write(8u);
            foreach (Bitmap page in pages)
            {
                IMG_INFO info = InfoOf(page);
                bool rgb = info.BitsPerPixel == 24;
                byte[] data = ToRaw(page);
                long ifd = ms.Position;
                uint extra = (uint)(ifd + 2 + 12 * 12 + 4);
                uint pixels = extra + 16 + (rgb ? 8u : 0u);
                uint[][] tags =
                {
                    new uint[] { 256, 4, 1, (uint)info.Size.cx }, new uint[] { 257, 4, 1, (uint)info.Size.cy },
                    new uint[] { 258, 3, rgb ? 3u : 1u, rgb ? extra + 16 : info.BitsPerPixel },
                    new uint[] { 259, 3, 1, 1 }, new uint[] { 262, 3, 1, rgb ? 2u : 1u },
                    new uint[] { 273, 4, 1, pixels }, new uint[] { 277, 3, 1, rgb ? 3u : 1u },
                    new uint[] { 278, 4, 1, (uint)info.Size.cy }, new uint[] { 279, 4, 1, (uint)data.Length },
                    new uint[] { 282, 5, 1, extra }, new uint[] { 283, 5, 1, extra + 8 }, new uint[] { 296, 3, 1, 2 }
                };
                w.Write((ushort)tags.Length);
                foreach (uint[] t in tags)
                {
                    w.Write((ushort)t[0]);
                    w.Write((ushort)t[1]);
                    w.Write(t[2]);
                    if (t[1] == 3 && t[2] == 1)
                        w.Write((uint)(ushort)t[3]);
                    else
                        w.Write(t[3]);
                }
                bool last = page == pages[pages.Count - 1];
                w.Write(last ? 0u : (uint)((pixels + data.Length + 1) & ~1));
                w.Write((uint)info.DPI.cx);
                w.Write(1u);
                w.Write((uint)info.DPI.cy);
                w.Write(1u);
                if (rgb)
                    w.Write(new ushort[] { 8, 8, 8, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
                w.Write(data);
                if (ms.Position % 2 != 0)
                    w.Write((byte)0);
            }
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>Bits per pixel that a bitmap of the stand-in stands for.</summary>
        internal static ushort Bpp(Bitmap b)
        {
            if (b.PixelFormat == PixelFormat.Format1bppIndexed)
                return 1;
            return (ushort)(b.PixelFormat == PixelFormat.Format8bppIndexed ? 8 : 24);
        }

        internal static IMG_INFO InfoOf(Bitmap b)
        {
            IMG_INFO info = new IMG_INFO();
            info.Size.cx = b.Width;
            info.Size.cy = b.Height;
            info.DPI.cx = (int)Math.Round(b.HorizontalResolution);
            info.DPI.cy = (int)Math.Round(b.VerticalResolution);
            info.BitsPerPixel = Bpp(b);
            return info;
        }

        /// <summary>A 24-bit copy of a bitmap, which Graphics and SetPixel can change.</summary>
        internal static Bitmap Editable(Bitmap b)
        {
            Bitmap copy = new Bitmap(b.Width, b.Height, PixelFormat.Format24bppRgb);
            copy.SetResolution(b.HorizontalResolution, b.VerticalResolution);
            using (Graphics g = Graphics.FromImage(copy))
                g.DrawImage(b, 0, 0, b.Width, b.Height);
            return copy;
        }

        static int Stride(IMG_INFO info)
        {
            return (info.Size.cx * info.BitsPerPixel + 7) / 8;
        }

        /// <summary>
        /// A bitmap from raw lines, top line first and each line padded to a byte: 1 bit per pixel
        /// (bit set is white), 8 bits (grey, or palette indices when a palette of B,G,R,0 quads is
        /// given) or 24 bits (R,G,B).
        /// </summary>
        internal static Bitmap FromRaw(IMG_INFO info, byte[] data, byte[] palette)
        {
            int stride = Stride(info);
            if (info.Size.cx <= 0 || info.Size.cy <= 0 || (info.BitsPerPixel != 1 && info.BitsPerPixel != 8 && info.BitsPerPixel != 24) || data == null || data.Length < stride * info.Size.cy)
                return null;
            PixelFormat pf = info.BitsPerPixel == 1 ? PixelFormat.Format1bppIndexed : info.BitsPerPixel == 8 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb;
            Bitmap b = new Bitmap(info.Size.cx, info.Size.cy, pf);
            if (info.DPI.cx > 0 && info.DPI.cy > 0)
                b.SetResolution(info.DPI.cx, info.DPI.cy);
            if (info.BitsPerPixel == 8)
            {
                ColorPalette pal = b.Palette;
                for (int i = 0; i < 256; i++)
                    pal.Entries[i] = palette != null && palette.Length >= 4 * (i + 1) ? Color.FromArgb(palette[4 * i + 2], palette[4 * i + 1], palette[4 * i]) : Color.FromArgb(i, i, i);
                b.Palette = pal;
            }
            BitmapData bd = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.WriteOnly, pf);
            byte[] line = new byte[stride];
            for (int y = 0; y < info.Size.cy; y++)
            {
                Array.Copy(data, y * stride, line, 0, stride);
                if (info.BitsPerPixel == 24)
                    SwapRB(line);
                Marshal.Copy(line, 0, bd.Scan0 + y * bd.Stride, stride);
            }
            b.UnlockBits(bd);
            return b;
        }

        /// <summary>The raw lines of a bitmap in the layout that FromRaw reads.</summary>
        internal static byte[] ToRaw(Bitmap b)
        {
            IMG_INFO info = InfoOf(b);
            PixelFormat pf = info.BitsPerPixel == 24 ? PixelFormat.Format24bppRgb : b.PixelFormat;
            int stride = Stride(info);
            byte[] data = new byte[stride * info.Size.cy];
            BitmapData bd = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, pf);
            byte[] line = new byte[stride];
            for (int y = 0; y < info.Size.cy; y++)
            {
                Marshal.Copy(bd.Scan0 + y * bd.Stride, line, 0, stride);
                if (info.BitsPerPixel == 24)
                    SwapRB(line);
                Array.Copy(line, 0, data, y * stride, stride);
            }
            b.UnlockBits(bd);
            return data;
        }

        static void SwapRB(byte[] line)
        {
            for (int i = 0; i + 2 < line.Length; i += 3)
            {
                byte t = line[i];
                line[i] = line[i + 2];
                line[i + 2] = t;
            }
        }

        static IntPtr NewPage(int sid, Bitmap b)
        {
            // Some GDI+ builds give bitmaps and files without a resolution 0 DPI.
            if (b.HorizontalResolution <= 0 || b.VerticalResolution <= 0)
                b.SetResolution(96, 96);
            StubPage page = new StubPage { SettingID = sid, Original = b, Current = (Bitmap)b.Clone() };
            return NewHandle(page);
        }

        static RECERR ReadImageFile(string filename, out StubImageFile file)
        {
            file = null;
            byte[] data = ReadFileBytes(filename);
            if (data == null)
                return NoFile(filename);
            IMF_FORMAT format = FormatOf(filename, data);
            List<Bitmap> pages = format == IMF_FORMAT.RF_PDF ? null : Decode(data);
            if (pages == null)
                return Fail(RECERR.ERR_FILE, "cannot read the image of " + filename);
            file = new StubImageFile { Name = filename, Format = format, Pages = pages };
            return Ok();
        }

        static RECERR LoadPage(int sid, StubImageFile file, int index, out IntPtr hpage)
        {
            hpage = IntPtr.Zero;
            if (index < 0)
                index = 0;
            if (index >= file.Pages.Count)
                return Fail(RECERR.ERR_PARAMETER, "no page " + index + " in " + file.Name);
            file.Index = index;
            hpage = NewPage(sid, (Bitmap)file.Pages[index].Clone());
            return Ok();
        }

        public static RECERR kRecLoadImgF(int sid, string filename, out IntPtr hpage, int index)
        {
            hpage = IntPtr.Zero;
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            StubPage saved = filename == null ? null : SavedPage(filename);
            if (saved != null)
            {
                StubPage copy = saved.Clone();
                copy.SettingID = sid;
                hpage = NewHandle(copy);
                return Ok();
            }
            StubImageFile file;
            RECERR rc = ReadImageFile(filename, out file);
            return rc < 0 ? rc : LoadPage(sid, file, index, out hpage);
        }

        public static RECERR kRecLoadImg(int sid, IntPtr hfile, out IntPtr hpage, int index)
        {
            hpage = IntPtr.Zero;
            if (hfile == IMGF_SCANNER)
            {
                if (!ScannerReady(sid))
                    return Fail(RECERR.ERR_NOT_INITIALIZED, "no scanner selected");
                Bitmap blank = new Bitmap(850, 1100, PixelFormat.Format24bppRgb);
                blank.SetResolution(100, 100);
                using (Graphics g = Graphics.FromImage(blank))
                    g.Clear(Color.White);
                hpage = NewPage(sid, blank);
                return Ok();
            }
            StubImageFile file = Get<StubImageFile>(hfile);
            return file == null ? BadHandle(hfile) : LoadPage(sid, file, index, out hpage);
        }

        public static RECERR kRecLoadImgDataStreamF(int sid, string filename, ref IntPtr hpage, int index)
        {
            RECERR rc = kRecLoadImgF(sid, filename, out hpage, index);
            if (rc >= 0)
                StubPage.Of(hpage).DataStream = ReadFileBytes(filename);
            return rc;
        }

        public static RECERR kRecLoadImgDataStream(int sid, IntPtr hfile, ref IntPtr hpage, int index)
        {
            RECERR rc = kRecLoadImg(sid, hfile, out hpage, index);
            StubImageFile file = Get<StubImageFile>(hfile);
            if (rc >= 0 && file != null)
                StubPage.Of(hpage).DataStream = ReadFileBytes(file.Name);
            return rc;
        }

        public static RECERR kRecLoadImgM(int sid, byte[] bitmap, IMG_INFO info, ref IntPtr hpage)
        {
            Bitmap b = FromRaw(info, bitmap, null);
            if (b == null)
                return Fail(RECERR.ERR_PARAMETER, "the image data does not match its description");
            hpage = NewPage(sid, b);
            return Ok();
        }

        public static RECERR kRecLoadImgMC(int sid, byte[] bitmap, int size, COMPRESSED_IMG_INFO info, ref IntPtr hpage)
        {
            if (bitmap == null || size <= 0 || size > bitmap.Length)
                return Fail(RECERR.ERR_PARAMETER, "bad image data size");
            byte[] data = new byte[size];
            Array.Copy(bitmap, data, size);
            IMF_FORMAT found = FormatOf(null, data);
            List<Bitmap> pages = info.Format != IMF_FORMAT.FF_AUTO && info.Format != found ? null : Decode(data);
            if (pages == null)
                return Fail(RECERR.ERR_PARAMETER, "the data is no " + info.Format + " image");
            hpage = NewPage(sid, pages[0]);
            return Ok();
        }

        public static RECERR kRecLoadImgDataStreamMC(int sid, byte[] bitmap, int size, COMPRESSED_IMG_INFO info, ref IntPtr hpage)
        {
            RECERR rc = kRecLoadImgMC(sid, bitmap, size, info, ref hpage);
            if (rc >= 0)
            {
                byte[] data = new byte[size];
                Array.Copy(bitmap, data, size);
                StubPage.Of(hpage).DataStream = data;
            }
            return rc;
        }

        /// <summary>Decodes the page's kept data stream again into its images.</summary>
        public static RECERR kRecDecompressImgDataStream(int sid, IntPtr hpage)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            List<Bitmap> pages = page.DataStream == null ? null : Decode(page.DataStream);
            if (pages == null)
                return Fail(RECERR.ERR_PARAMETER, "the page keeps no image data stream");
            page.Original = pages[0];
            page.Current = (Bitmap)pages[0].Clone();
            return Ok();
        }

        public static RECERR kRecFreeImgDataStream(int sid, IntPtr hpage)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (page.DataStream == null)
                return Fail(RECERR.ERR_PARAMETER, "the page keeps no image data stream");
            page.DataStream = null;
            return Ok();
        }

        public static RECERR kRecCreateImg(int sid, int cx, int cy, int dpix, int dpiy, int bitsperpixel, out IntPtr hpage)
        {
            hpage = IntPtr.Zero;
            IMG_INFO info = new IMG_INFO();
            info.Size.cx = cx;
            info.Size.cy = cy;
            info.DPI.cx = dpix;
            info.DPI.cy = dpiy;
            info.BitsPerPixel = (ushort)bitsperpixel;
            byte[] white = new byte[Math.Max(0, Stride(info) * cy)];
            for (int i = 0; i < white.Length; i++)
                white[i] = 0xFF;
            Bitmap b = FromRaw(info, white, null);
            if (b == null)
                return Fail(RECERR.ERR_PARAMETER, "bad image size or depth");
            hpage = NewPage(sid, b);
            StubPage.Of(hpage).Created = true;
            return Ok();
        }

        /// <summary>Draws into the page's image; a page just made by kRecCreateImg gets it as its original too.</summary>
        static RECERR PutArea(IntPtr hpage, Bitmap area, int xdest, int ydest, SIZE? destsize)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (area == null)
                return Fail(RECERR.ERR_PARAMETER, "no image data");
            int w = destsize.HasValue ? destsize.Value.cx : area.Width;
            int h = destsize.HasValue ? destsize.Value.cy : area.Height;
            if (xdest < 0 || ydest < 0 || xdest + w > page.Current.Width || ydest + h > page.Current.Height)
                return Fail(RECERR.ERR_PARAMETER, "the area does not fit in the image");
            Bitmap current = Editable(page.Current);
            using (Graphics g = Graphics.FromImage(current))
                g.DrawImage(area, xdest, ydest, w, h);
            page.Current = current;
            if (page.Created)
                page.Original = (Bitmap)current.Clone();
            return Ok();
        }

        public static RECERR kRecPutImgArea(int sid, Bitmap bitmap, IntPtr hpage, int xdest, int ydest)
        {
            return PutArea(hpage, bitmap, xdest, ydest, null);
        }

        public static RECERR kRecPutImgArea(int sid, Bitmap bitmap, IntPtr hpage, int xdest, int ydest, SIZE destsize)
        {
            return PutArea(hpage, bitmap, xdest, ydest, destsize);
        }

        public static RECERR kRecPutImgArea(int sid, IMG_INFO info, byte[] bitmap, IntPtr hpage, int xdest, int ydest)
        {
            return PutArea(hpage, FromRaw(info, bitmap, null), xdest, ydest, null);
        }

        public static RECERR kRecPutImgArea(int sid, IMG_INFO info, byte[] bitmap, IntPtr hpage, int xdest, int ydest, SIZE destsize)
        {
            return PutArea(hpage, FromRaw(info, bitmap, null), xdest, ydest, destsize);
        }

        public static RECERR kRecStartWriteImgEx(int sid, IMG_INFO info, START_CONV flags, byte[] palette, ref IntPtr stream)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (info.Size.cx <= 0 || info.Size.cy <= 0)
                return Fail(RECERR.ERR_PARAMETER, "bad image size");
            stream = NewHandle(new StubImageWriter { Info = info, Flags = flags, Palette = palette });
            return Ok();
        }

        public static RECERR kRecStartWriteImgEx(int sid, IMG_INFO info, START_CONV flags, out IntPtr stream)
        {
            stream = IntPtr.Zero;
            return kRecStartWriteImgEx(sid, info, flags, null, ref stream);
        }

        public static RECERR kRecWriteImgEx(IntPtr stream, byte[] line)
        {
            StubImageWriter w = Get<StubImageWriter>(stream);
            if (w == null)
                return BadHandle(stream);
            if (line == null || line.Length < Stride(w.Info) || w.Lines.Count == w.Info.Size.cy)
                return Fail(RECERR.ERR_PARAMETER, "line too short or image already full");
            w.Lines.Add(line);
            return Ok();
        }

        public static RECERR kRecStopWriteImgEx(IntPtr stream, out IntPtr hpage)
        {
            hpage = IntPtr.Zero;
            StubImageWriter w = Get<StubImageWriter>(stream);
            if (w == null)
                return BadHandle(stream);
            Drop(stream);
            if (w.Lines.Count != w.Info.Size.cy)
                return Fail(RECERR.ERR_PARAMETER, "got " + w.Lines.Count + " of " + w.Info.Size.cy + " lines");
            if (w.Flags == START_CONV.CONV_BOTTOM_UP)
                w.Lines.Reverse();
            int stride = Stride(w.Info);
            byte[] data = new byte[stride * w.Lines.Count];
            for (int i = 0; i < w.Lines.Count; i++)
                Array.Copy(w.Lines[i], 0, data, i * stride, stride);
            Bitmap b = FromRaw(w.Info, data, w.Palette);
            if (b == null)
                return Fail(RECERR.ERR_PARAMETER, "bad image depth");
            hpage = NewPage(0, b);
            return Ok();
        }

        public static RECERR kRecFreeImg(IntPtr hpage)
        {
            return StubPage.Of(hpage) != null && Drop(hpage) ? Ok() : BadHandle(hpage);
        }

        /// <summary>Drops one image of the page: the other one takes its place.</summary>
        public static RECERR kRecDropImg(IntPtr hpage, IMAGEINDEX imageindex)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (imageindex == IMAGEINDEX.ORIGINALIMAGE)
                page.Original = (Bitmap)page.Current.Clone();
            else
                page.Current = (Bitmap)page.Original.Clone();
            return Ok();
        }

        static RECERR PageImage(IntPtr hpage, IMAGEINDEX index, out Bitmap image)
        {
            StubPage page = StubPage.Of(hpage);
            image = page == null ? null : page.Image(index);
            if (page == null)
                return BadHandle(hpage);
            return image == null ? Fail(RECERR.ERR_PARAMETER, "the page has no such image") : Ok();
        }

        public static RECERR kRecGetImgInfo(int sid, IntPtr hpage, IMAGEINDEX imageindex, out IMG_INFO info)
        {
            Bitmap b;
            RECERR rc = PageImage(hpage, imageindex, out b);
            info = rc < 0 ? new IMG_INFO() : InfoOf(b);
            return rc;
        }

        /// <summary>Cuts rect out of the image (whole image when null) and scales it to size (unscaled when null).</summary>
        static RECERR Area(IntPtr hpage, IMAGEINDEX index, RECT? rect, SIZE? size, IMG_STRETCHMODE mode, IMG_LINEORDER order, out IMG_INFO info, out Bitmap bitmap)
        {
            info = new IMG_INFO();
            bitmap = null;
            Bitmap b;
            RECERR rc = PageImage(hpage, index, out b);
            if (rc < 0)
                return rc;
            Rectangle r = rect.HasValue ? Rectangle.FromLTRB(rect.Value.left, rect.Value.top, rect.Value.right, rect.Value.bottom) : new Rectangle(0, 0, b.Width, b.Height);
            if (r.Width <= 0 || r.Height <= 0 || !new Rectangle(0, 0, b.Width, b.Height).Contains(r))
                return Fail(RECERR.ERR_PARAMETER, "the area is outside the image");
            int w = size.HasValue ? size.Value.cx : r.Width;
            int h = size.HasValue ? size.Value.cy : r.Height;
            if (w <= 0 || h <= 0)
                return Fail(RECERR.ERR_PARAMETER, "bad size");
            bitmap = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(b.HorizontalResolution * w / r.Width, b.VerticalResolution * h / r.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = mode == IMG_STRETCHMODE.STRETCH_DELETE ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBilinear;
                g.DrawImage(b, new Rectangle(0, 0, w, h), r, GraphicsUnit.Pixel);
            }
            if (order == IMG_LINEORDER.BOTTOM_UP)
                bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
            info = InfoOf(bitmap);
            info.BitsPerPixel = Bpp(b);
            return Ok();
        }

        public static RECERR kRecGetImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, out IMG_INFO info, out Bitmap bitmap)
        {
            return Area(hpage, imageindex, null, null, IMG_STRETCHMODE.STRETCH_DEFAULT, IMG_LINEORDER.TOP_DOWN, out info, out bitmap);
        }

        public static RECERR kRecGetImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, SIZE size, out IMG_INFO info, out Bitmap bitmap)
        {
            return Area(hpage, imageindex, null, size, IMG_STRETCHMODE.STRETCH_DEFAULT, IMG_LINEORDER.TOP_DOWN, out info, out bitmap);
        }

        public static RECERR kRecGetImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT rect, SIZE size, out IMG_INFO info, out Bitmap bitmap)
        {
            return Area(hpage, imageindex, rect, size, IMG_STRETCHMODE.STRETCH_DEFAULT, IMG_LINEORDER.TOP_DOWN, out info, out bitmap);
        }

        public static RECERR kRecGetImgArea(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT rect, ref IMG_INFO info, ref Bitmap bitmap)
        {
            return Area(hpage, imageindex, rect, null, IMG_STRETCHMODE.STRETCH_DEFAULT, IMG_LINEORDER.TOP_DOWN, out info, out bitmap);
        }

        public static RECERR kRecGetImgAreaEx(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT rect, SIZE size, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info, out Bitmap bitmap)
        {
            // This stub ignores rgborder, strict and padding. Whatever is asked, it returns a GDI+
            // Bitmap drawn in 24-bit colour. The engine's extended call uses these arguments to
            // set the colour order and line padding of the data it returns.
            return Area(hpage, imageindex, rect, size, stretchmode, lineorder, out info, out bitmap);
        }

        public static RECERR kRecGetImgAreaEx(int sid, IntPtr hpage, IMAGEINDEX imageindex, SIZE size, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info, out Bitmap bitmap)
        {
            return Area(hpage, imageindex, null, size, stretchmode, lineorder, out info, out bitmap);
        }

        public static RECERR kRecGetImgAreaEx(int sid, IntPtr hpage, IMAGEINDEX imageindex, RECT rect, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, ref IMG_INFO info, ref Bitmap bitmap)
        {
            return Area(hpage, imageindex, rect, null, stretchmode, lineorder, out info, out bitmap);
        }

        public static RECERR kRecGetImgAreaEx(int sid, IntPtr hpage, IMAGEINDEX imageindex, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info, out Bitmap bitmap)
        {
            return Area(hpage, imageindex, null, null, stretchmode, lineorder, out info, out bitmap);
        }

        /// <summary>The palette of an 8-bit image as B,G,R,0 quads; empty for other images.</summary>
        public static RECERR kRecGetImgPalette(int sid, IntPtr hpage, IMAGEINDEX imageindex, out byte[] palette)
        {
            palette = null;
            Bitmap b;
            RECERR rc = PageImage(hpage, imageindex, out b);
            if (rc < 0)
                return rc;
            Color[] entries = Bpp(b) == 8 ? b.Palette.Entries : new Color[0];
            palette = new byte[entries.Length * 4];
            for (int i = 0; i < entries.Length; i++)
            {
                palette[4 * i] = entries[i].B;
                palette[4 * i + 1] = entries[i].G;
                palette[4 * i + 2] = entries[i].R;
            }
            return Ok();
        }

        /// <summary>True for an 8-bit image whose palette holds other colours than greys.</summary>
        public static RECERR kRecIsImgPalette(int sid, IntPtr hpage, IMAGEINDEX imageindex, out bool ispalette)
        {
            ispalette = false;
            Bitmap b;
            RECERR rc = PageImage(hpage, imageindex, out b);
            if (rc < 0)
                return rc;
            if (Bpp(b) == 8)
                ispalette = Array.Exists(b.Palette.Entries, c => c.R != c.G || c.G != c.B);
            return Ok();
        }

        public static RECERR kRecSetImgPalette(IntPtr hpage, byte[] palette)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (Bpp(page.Current) != 8 || palette == null || palette.Length % 4 != 0 || palette.Length > 1024)
                return Fail(RECERR.ERR_PARAMETER, "a palette of up to 256 quads needs an 8-bit image");
            ColorPalette pal = page.Current.Palette;
            for (int i = 0; i < palette.Length / 4; i++)
                pal.Entries[i] = Color.FromArgb(palette[4 * i + 2], palette[4 * i + 1], palette[4 * i]);
            page.Current.Palette = pal;
            return Ok();
        }

        public static RECERR kRecGetImgFlags(IntPtr hpage, IMG_FLAGS flag, out bool value)
        {
            StubPage page = StubPage.Of(hpage);
            value = page != null && (page.Flags & (1 << (int)flag)) != 0;
            return page == null ? BadHandle(hpage) : Ok();
        }

        public static RECERR kRecSetImgFlags(IntPtr hpage, IMG_FLAGS flag, bool value)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            page.Flags = value ? page.Flags | (1 << (int)flag) : page.Flags & ~(1 << (int)flag);
            return Ok();
        }

        /// <summary>The property items of the loaded image file as "id:type:length" lines, in native memory the page keeps.</summary>
        public static RECERR kRecGetImgMetaData(IntPtr hpage, out IntPtr src)
        {
            src = IntPtr.Zero;
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (page.MetaData == IntPtr.Zero && page.Original.PropertyItems.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (PropertyItem p in page.Original.PropertyItems)
                    sb.Append(p.Id).Append(':').Append(p.Type).Append(':').Append(p.Len).Append('\n');
                page.MetaData = Marshal.StringToHGlobalUni(sb.ToString());
            }
            src = page.MetaData;
            return Ok();
        }

        public static RECERR kRecSetImgResolution(IntPtr hpage, SIZE dpi)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (dpi.cx <= 0 || dpi.cy <= 0)
                return Fail(RECERR.ERR_PARAMETER, "bad resolution");
            page.Original.SetResolution(dpi.cx, dpi.cy);
            page.Current.SetResolution(dpi.cx, dpi.cy);
            return Ok();
        }

        /// <summary>Copies the image's raw lines to native memory; kRecUnlockBitmap writes them back when locked for writing.</summary>
        public static RECERR kRecLockBitmap(IntPtr hpage, IMAGEINDEX imageindex, bool forwrite, out IMG_INFO info, out IntPtr bitmap)
        {
            info = new IMG_INFO();
            bitmap = IntPtr.Zero;
            Bitmap b;
            RECERR rc = PageImage(hpage, imageindex, out b);
            if (rc < 0)
                return rc;
            StubPage page = StubPage.Of(hpage);
            if (page.Locks.ContainsKey(imageindex))
                return Fail(RECERR.ERR_PARAMETER, "the image is locked already");
            byte[] data = ToRaw(b);
            bitmap = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
            Marshal.Copy(data, 0, bitmap, data.Length);
            info = InfoOf(b);
            page.Locks[imageindex] = new KeyValuePair<IntPtr, bool>(bitmap, forwrite);
            return Ok();
        }

        public static RECERR kRecUnlockBitmap(IntPtr hpage, IMAGEINDEX imageindex)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            KeyValuePair<IntPtr, bool> locked;
            if (!page.Locks.TryGetValue(imageindex, out locked))
                return Fail(RECERR.ERR_PARAMETER, "the image is not locked");
            page.Locks.Remove(imageindex);
            Bitmap b = page.Image(imageindex);
            if (locked.Value)
            {
                IMG_INFO info = InfoOf(b);
                byte[] data = new byte[Stride(info) * info.Size.cy];
                Marshal.Copy(locked.Key, data, 0, data.Length);
                byte[] palette;
                kRecGetImgPalette(page.SettingID, hpage, imageindex, out palette);
                Bitmap changed = FromRaw(info, data, palette);
                if (imageindex == IMAGEINDEX.ORIGINALIMAGE)
                    page.Original = changed;
                else
                    page.Current = changed;
            }
            Marshal.FreeHGlobal(locked.Key);
            return Ok();
        }

        /// <summary>Whether the format can hold the image: JPEG holds no 1-bit images and PDF is not written.</summary>
        public static RECERR kRecMatchImgFileFormat(int sid, IntPtr hpage, IMAGEINDEX imageindex, IMF_FORMAT format, out bool result)
        {
            result = false;
            Bitmap b;
            RECERR rc = PageImage(hpage, imageindex, out b);
            if (rc < 0)
                return rc;
            result = GdiFormat(format) != null && !(format == IMF_FORMAT.RF_JPEG && Bpp(b) == 1);
            return Ok();
        }

        static RECERR WriteImageFile(StubImageFile file)
        {
            if (file.Pages.Count == 0)
            {
                if (file.Name.StartsWith("*"))
                    return WriteFileBytes(file.Name, new byte[0]);
                File.Delete(file.Name);
                return Ok();
            }
            if (GdiFormat(file.Format) == null)
                return Fail(RECERR.ERR_PARAMETER, "the stand-in writes no " + file.Format + " files");
            if (file.Pages.Count > 1 && file.Format != IMF_FORMAT.RF_TIF)
                return Fail(RECERR.ERR_PARAMETER, file.Format + " holds one page");
            return WriteFileBytes(file.Name, Encode(file.Pages, file.Format));
        }

        /// <summary>Adds or puts the image into the file's page list; force makes a 1-bit image fit JPEG.</summary>
        static RECERR SaveInto(StubImageFile file, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, RECT? rect, bool append, bool force, int at)
        {
            IMG_INFO info;
            Bitmap b;
            RECERR rc = Area(hpage, index, rect, null, IMG_STRETCHMODE.STRETCH_DEFAULT, IMG_LINEORDER.TOP_DOWN, out info, out b);
            if (rc < 0)
                return rc;
            if (file.Mode == FILEOPENMODE.IMGF_READ)
                return Fail(RECERR.ERR_PARAMETER, "the file is open for reading only");
            bool fits;
            kRecMatchImgFileFormat(0, hpage, index, format, out fits);
            if (!fits && !(force && GdiFormat(format) != null))
                return Fail(RECERR.ERR_PARAMETER, "the image does not fit " + format);
            if (file.Pages.Count > 0 && file.Format != format)
                return Fail(RECERR.ERR_PARAMETER, "the file holds " + file.Format + " pages");
            file.Format = format;
            if (at >= 0)
                file.Pages.Insert(Math.Min(at, file.Pages.Count), b);
            else if (append)
                file.Pages.Add(b);
            else
                file.Pages = new List<Bitmap> { b };
            file.Changed = true;
            return Ok();
        }

        static RECERR SaveToName(string filename, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, RECT? rect, bool append, bool force)
        {
            StubImageFile file = new StubImageFile { Name = filename, Mode = FILEOPENMODE.IMGF_RDWR, Format = format };
            if (append && ReadFileBytes(filename) != null)
            {
                RECERR read = ReadImageFile(filename, out file);
                if (read < 0)
                    return read;
            }
            RECERR rc = SaveInto(file, format, hpage, index, rect, append, force, -1);
            return rc < 0 ? rc : WriteImageFile(file);
        }

        static RECERR SaveToFile(IntPtr hfile, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, RECT? rect, bool append, bool force)
        {
            StubImageFile file = Get<StubImageFile>(hfile);
            return file == null ? BadHandle(hfile) : SaveInto(file, format, hpage, index, rect, append, force, -1);
        }

        public static RECERR kRecSaveImgF(int sid, string filename, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, bool append)
        {
            return SaveToName(filename, format, hpage, index, null, append, false);
        }

        public static RECERR kRecSaveImgForceF(int sid, string filename, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, bool append)
        {
            return SaveToName(filename, format, hpage, index, null, append, true);
        }

        public static RECERR kRecSaveImgAreaF(int sid, string filename, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, RECT rect, bool append)
        {
            return SaveToName(filename, format, hpage, index, rect, append, false);
        }

        public static RECERR kRecSaveImg(int sid, IntPtr hfile, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, bool append)
        {
            return SaveToFile(hfile, format, hpage, index, null, append, false);
        }

        public static RECERR kRecSaveImgForce(int sid, IntPtr hfile, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, bool append)
        {
            return SaveToFile(hfile, format, hpage, index, null, append, true);
        }

        public static RECERR kRecSaveImgArea(int sid, IntPtr hfile, IMF_FORMAT format, IntPtr hpage, IMAGEINDEX index, RECT rect, bool append)
        {
            return SaveToFile(hfile, format, hpage, index, rect, append, false);
        }

        public static RECERR kRecOpenImgFile(string filename, out IntPtr himagefile, FILEOPENMODE mode, IMF_FORMAT filetype)
        {
            himagefile = IntPtr.Zero;
            StubImageFile file;
            if (mode == FILEOPENMODE.IMGF_REWRITE || (mode == FILEOPENMODE.IMGF_RDWR && ReadFileBytes(filename) == null))
            {
                if (string.IsNullOrEmpty(filename))
                    return Fail(RECERR.ERR_PARAMETER, "no file name");
                file = new StubImageFile { Name = filename, Format = filetype == IMF_FORMAT.FF_AUTO ? FormatOf(filename, null) : filetype, Changed = true };
            }
            else
            {
                byte[] data = ReadFileBytes(filename);
                if (data != null && FormatOf(filename, data) == IMF_FORMAT.RF_PDF)
                    file = new StubImageFile { Name = filename, Format = IMF_FORMAT.RF_PDF };
                else
                {
                    RECERR rc = ReadImageFile(filename, out file);
                    if (rc < 0)
                        return rc;
                }
                if (filetype != IMF_FORMAT.FF_AUTO && filetype != file.Format)
                    return Fail(RECERR.ERR_PARAMETER, filename + " is no " + filetype + " file");
            }
            file.Mode = mode;
            himagefile = NewHandle(file);
            return Ok();
        }

        public static RECERR kRecCloseImgFile(IntPtr himagefile)
        {
            StubImageFile file = Get<StubImageFile>(himagefile);
            if (file == null)
                return BadHandle(himagefile);
            Drop(himagefile);
            return file.Changed && file.Mode != FILEOPENMODE.IMGF_READ ? WriteImageFile(file) : Ok();
        }

        public static RECERR kRecGetImgFilePageCount(IntPtr himagefile, out int pagecount)
        {
            StubImageFile file = Get<StubImageFile>(himagefile);
            pagecount = file == null ? 0 : file.Pages.Count;
            return file == null ? BadHandle(himagefile) : Ok();
        }

        /// <summary>The index of the page last loaded from the file.</summary>
        public static RECERR kRecGetImgFilePageIndex(IntPtr himagefile, ref int pageindex)
        {
            StubImageFile file = Get<StubImageFile>(himagefile);
            if (file == null)
                return BadHandle(himagefile);
            pageindex = file.Index;
            return Ok();
        }

        static RECERR FilePage(IntPtr himagefile, int index, bool write, out StubImageFile file)
        {
            file = Get<StubImageFile>(himagefile);
            if (file == null)
                return BadHandle(himagefile);
            if (write && file.Mode == FILEOPENMODE.IMGF_READ)
                return Fail(RECERR.ERR_PARAMETER, "the file is open for reading only");
            return index < 0 || index >= file.Pages.Count ? Fail(RECERR.ERR_PARAMETER, "no page " + index + " in " + file.Name) : Ok();
        }

        public static RECERR kRecGetImgFilePageInfo(int sid, IntPtr himagefile, int index, out IMG_INFO info, out IMF_FORMAT format)
        {
            info = new IMG_INFO();
            format = IMF_FORMAT.FF_AUTO;
            StubImageFile file;
            RECERR rc = FilePage(himagefile, index, false, out file);
            if (rc < 0)
                return rc;
            info = InfoOf(file.Pages[index]);
            format = file.Format;
            return Ok();
        }

        public static RECERR kRecDeleteImgFilePage(int sid, IntPtr himagefile, int index)
        {
            StubImageFile file;
            RECERR rc = FilePage(himagefile, index, true, out file);
            if (rc < 0)
                return rc;
            file.Pages.RemoveAt(index);
            file.Changed = true;
            return Ok();
        }

        static RECERR CopyFilePage(IntPtr himagefile, int index, IntPtr hsource, int sourceindex, bool replace)
        {
            StubImageFile source;
            RECERR rc = FilePage(hsource, sourceindex, false, out source);
            if (rc < 0)
                return rc;
            StubImageFile file = Get<StubImageFile>(himagefile);
            if (file == null)
                return BadHandle(himagefile);
            if (!replace && index == file.Pages.Count)
                rc = file.Mode == FILEOPENMODE.IMGF_READ ? Fail(RECERR.ERR_PARAMETER, "the file is open for reading only") : Ok();
            else
                rc = FilePage(himagefile, index, true, out file);
            if (rc < 0)
                return rc;
            Bitmap copy = (Bitmap)source.Pages[sourceindex].Clone();
            if (replace)
                file.Pages[index] = copy;
            else
                file.Pages.Insert(index, copy);
            file.Changed = true;
            return Ok();
        }

        public static RECERR kRecCopyImgFilePage(int sid, IntPtr himagefile, int index, IntPtr hsource, int sourceindex)
        {
            return CopyFilePage(himagefile, index, hsource, sourceindex, false);
        }

        public static RECERR kRecReplaceImgFilePage(int sid, IntPtr himagefile, int index, IntPtr hsource, int sourceindex)
        {
            return CopyFilePage(himagefile, index, hsource, sourceindex, true);
        }

        public static RECERR kRecInsertImgFilePage(int sid, IntPtr hpage, IMAGEINDEX imageindex, IntPtr file, int index, IMF_FORMAT format)
        {
            StubImageFile f = Get<StubImageFile>(file);
            if (f == null)
                return BadHandle(file);
            if (index < 0 || index > f.Pages.Count)
                return Fail(RECERR.ERR_PARAMETER, "no place " + index + " in " + f.Name);
            return SaveInto(f, format, hpage, imageindex, null, true, false, index);
        }

        public static RECERR kRecUpdateImgFilePage(int sid, IntPtr hpage, IMAGEINDEX imageindex, IntPtr file, int index, IMF_FORMAT format)
        {
            StubImageFile f;
            RECERR rc = FilePage(file, index, true, out f);
            if (rc < 0)
                return rc;
            rc = SaveInto(f, format, hpage, imageindex, null, true, false, index);
            if (rc >= 0)
                f.Pages.RemoveAt(index + 1);
            return rc;
        }

        public static RECERR kRecIsMultipageImgFileFormat(IMF_FORMAT format, ref bool ismultipage)
        {
            if (format == IMF_FORMAT.FF_AUTO)
                return Fail(RECERR.ERR_PARAMETER, "no format given");
            ismultipage = format == IMF_FORMAT.RF_TIF || format == IMF_FORMAT.RF_PDF;
            return Ok();
        }

        /// <summary>Writes the image file again with only its pages.</summary>
        public static RECERR kRecPackImgFile(int sid, string filename)
        {
            StubImageFile file;
            RECERR rc = ReadImageFile(filename, out file);
            return rc < 0 ? rc : WriteImageFile(file);
        }

        /// <summary>The encryption dictionary of a PDF file as text, or null when it is not encrypted.</summary>
        static string PdfEncryption(StubImageFile file)
        {
            if (file.Format != IMF_FORMAT.RF_PDF)
                return null;
            byte[] data = ReadFileBytes(file.Name);
            string text = Encoding.GetEncoding(28591).GetString(data == null ? new byte[0] : data);
            Match m = Regex.Match(text, @"/Encrypt\b.*?>>", RegexOptions.Singleline);
            if (!m.Success)
                return null;
            Match obj = Regex.Match(text, @"/Filter\s*/Standard.*?>>", RegexOptions.Singleline);
            return obj.Success ? obj.Value : m.Value;
        }

        public static RECERR kRecGetPDFEncLevel(IntPtr himagefile, ref ENCRYPT_LEVEL level)
        {
            StubImageFile file = Get<StubImageFile>(himagefile);
            if (file == null)
                return BadHandle(himagefile);
            string enc = PdfEncryption(file);
            level = enc == null ? ENCRYPT_LEVEL.kNoEncrypt : Regex.IsMatch(enc, @"/Length\s+(128|256)|/V\s+[2-5]") ? ENCRYPT_LEVEL.k128bitEncrypt : ENCRYPT_LEVEL.k40bitEncrypt;
            return Ok();
        }

        /// <summary>The restrictions of the permission flags (/P) of a PDF file; the owner is not restricted.</summary>
        public static RECERR kRecGetPDFRestrictions(int sid, IntPtr himagefile, PDF_PASSWORD_MODE mode, out PDF_RESTRICTIONS res)
        {
            res = PDF_RESTRICTIONS.PDF_NO_RESTRICTION;
            StubImageFile file = Get<StubImageFile>(himagefile);
            if (file == null)
                return BadHandle(himagefile);
            string enc = PdfEncryption(file);
            Match p = enc == null ? Match.Empty : Regex.Match(enc, @"/P\s+(-?\d+)");
            if (p.Success && mode == PDF_PASSWORD_MODE.PDF_USER_PASSWORD)
            {
                long bits = long.Parse(p.Groups[1].Value);
                if ((bits & 4) == 0)
                    res |= PDF_RESTRICTIONS.PDF_NO_PRINT;
                if ((bits & 8) == 0)
                    res |= PDF_RESTRICTIONS.PDF_NO_MODIFY;
                if ((bits & 16) == 0)
                    res |= PDF_RESTRICTIONS.PDF_NO_COPY;
            }
            return Ok();
        }

        public static RECERR kRecSetPdfPassword(IntPtr himagefile, string password)
        {
            StubImageFile file = Get<StubImageFile>(himagefile);
            if (file == null)
                return BadHandle(himagefile);
            // The password is neither kept nor checked in this stub, so setting it has no effect
            // on later calls. The engine uses the password to open an encrypted PDF file.
            return Ok();
        }

        public static RECERR kRecSetPdfPasswordEx(int sid, IntPtr himagefile, string password, PDF_PASSWORD_MODE mode)
        {
            // The password mode is ignored here: user and owner passwords are treated alike, and
            // neither is kept.
            return kRecSetPdfPassword(himagefile, password);
        }
    }

    internal partial class StubPage
    {
        /// <summary>The encoded image kept by the data stream loads, or null.</summary>
        internal byte[] DataStream;
        /// <summary>Set by kRecCreateImg: drawing into the image also makes the original.</summary>
        internal bool Created;
        /// <summary>IMG_FLAGS set on the image, one bit each.</summary>
        internal int Flags;
        internal IntPtr MetaData;
        /// <summary>Images locked by kRecLockBitmap: their native copy and whether it is written back.</summary>
        internal Dictionary<IMAGEINDEX, KeyValuePair<IntPtr, bool>> Locks = new Dictionary<IMAGEINDEX, KeyValuePair<IntPtr, bool>>();
    }
}
