/*
 * Stand-in of the native OCR engine's C API: located (OCR) zones of a page. No OCR and no scanner
 * hardware; zones are located from the dark pixels of the page image (row and column projection),
 * their extra data (name, field name, attributes, barcode types) is kept in memory next to the
 * page's OCR zone list, and zone files are written in the same XML form as the user zones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    internal partial class StubPage
    {
        /// <summary>Extra data of the OCR zones by zone index.</summary>
        internal Dictionary<int, UserZoneData> OzZoneData;
        /// <summary>The page OzZoneData was made for; a clone makes its own copy on first use.</summary>
        internal StubPage OzOwner;
    }

    public static partial class RecAPI
    {
        /// <summary>The data of a valid OCR zone index; data made for another rectangle is dropped.</summary>
        static UserZoneData OzData(StubPage page, int index)
        {
            if (page.OzZoneData == null || page.OzOwner != page)
            {
                Dictionary<int, UserZoneData> copy = new Dictionary<int, UserZoneData>();
                foreach (KeyValuePair<int, UserZoneData> e in page.OzZoneData == null ? copy : page.OzZoneData)
                {
                    UserZoneData n = (UserZoneData)e.Value.MemberwiseCopy();
                    n.Layout = new List<RECT>(e.Value.Layout);
                    n.Attributes = new List<KeyValuePair<string, string>>(e.Value.Attributes);
                    copy[e.Key] = n;
                }
                page.OzZoneData = copy;
                page.OzOwner = page;
            }
            RECT b = page.OcrZoneList[index].rectBound;
            UserZoneData d;
            if (!page.OzZoneData.TryGetValue(index, out d) || d.Layout.Count == 0 || !UzUnion(d.Layout).Equals(b))
                page.OzZoneData[index] = d = new UserZoneData { Layout = new List<RECT> { b } };
            return d;
        }

        static RECERR OzAt(IntPtr h, int index, out StubPage page, out UserZoneData data)
        {
            page = StubPage.Of(h);
            data = null;
            if (page == null)
                return BadHandle(h);
            if (index < 0 || index >= page.OcrZoneList.Count)
                return Fail(RECERR.ERR_PARAMETER, "no OCR zone " + index);
            data = OzData(page, index);
            return Ok();
        }

        /// <summary>Dark pixels (luminance below half) of a bitmap, row by row.</summary>
        static bool[,] OzDark(Bitmap bmp)
        {
            int w = bmp.Width, h = bmp.Height;
            int[] px = new int[w * h];
            using (Bitmap b = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.DrawImage(bmp, 0, 0, w, h);
                BitmapData data = b.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < h; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, px, y * w, w);
                b.UnlockBits(data);
            }
            bool[,] dark = new bool[h, w];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int c = px[y * w + x];
                    dark[y, x] = ((c >> 16 & 255) * 30 + (c >> 8 & 255) * 59 + (c & 255) * 11) < 12800;
                }
            return dark;
        }

        /// <summary>Runs [start, end) of true values separated by gaps of at least gap false values.</summary>
        static List<int[]> OzRuns(bool[] on, int gap)
        {
            List<int[]> runs = new List<int[]>();
            int start = -1, last = -1;
            for (int i = 0; i < on.Length; i++)
            {
                if (!on[i])
                    continue;
                if (start >= 0 && i - last > gap)
                {
                    runs.Add(new[] { start, last + 1 });
                    start = -1;
                }
                if (start < 0)
                    start = i;
                last = i;
            }
            if (start >= 0)
                runs.Add(new[] { start, last + 1 });
            return runs;
        }

        /// <summary>Blocks of dark pixels inside area: row bands, then column runs in each band, tightened.</summary>
        static List<RECT> OzBlocks(bool[,] dark, RECT area)
        {
            int gapY = Math.Max(4, dark.GetLength(0) / 100), gapX = Math.Max(4, dark.GetLength(1) / 100);
            List<RECT> found = new List<RECT>();
            bool[] rows = Enumerable.Range(area.top, area.bottom - area.top)
                .Select(y => Enumerable.Range(area.left, area.right - area.left).Any(x => dark[y, x])).ToArray();
            foreach (int[] band in OzRuns(rows, gapY))
            {
                int top = area.top + band[0], bottom = area.top + band[1];
                bool[] cols = Enumerable.Range(area.left, area.right - area.left)
                    .Select(x => Enumerable.Range(top, bottom - top).Any(y => dark[y, x])).ToArray();
                foreach (int[] run in OzRuns(cols, gapX))
                {
                    int left = area.left + run[0], right = area.left + run[1];
                    int[] ys = Enumerable.Range(top, bottom - top).Where(y => Enumerable.Range(left, right - left).Any(x => dark[y, x])).ToArray();
                    found.Add(new RECT(left, ys.First(), right, ys.Last() + 1));
                }
            }
            return found;
        }

        /// <summary>Locates the OCR zones: inside each user zone when there are any, else over the whole image.</summary>
        public static RECERR kRecLocateZones(int sid, IntPtr hPage)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (page.Current == null)
                return Fail(RECERR.ERR_PARAMETER, "the page has no image");
            // Here the settings collection sid only has to exist, and none of its values change
            // how zones are found. The engine's page analysis is steered by its settings.
            bool[,] dark = OzDark(page.Current);
            int h = dark.GetLength(0), w = dark.GetLength(1);
            List<ZONE> zones = new List<ZONE>();
            Dictionary<int, UserZoneData> datas = new Dictionary<int, UserZoneData>();
            List<UserZoneData> user = UzStore(page).Zones;
            for (int i = 0; i < Math.Max(1, page.UserZoneList.Count); i++)
            {
                RECT area = page.UserZoneList.Count == 0 ? new RECT(0, 0, w, h) : page.UserZoneList[i].rectBound;
                area = new RECT(Math.Max(0, area.left), Math.Max(0, area.top), Math.Min(w, area.right), Math.Min(h, area.bottom));
                if (area.right <= area.left || area.bottom <= area.top)
                    continue;
                List<RECT> blocks = OzBlocks(dark, area);
                if (blocks.Count == 0)
                    continue;
                if (page.UserZoneList.Count == 0)
                {
                    zones.AddRange(blocks.Select(r => new ZONE { rectBound = r }));
                    continue;
                }
                UserZoneData d = (UserZoneData)user[i].MemberwiseCopy();
                d.Layout = new List<RECT> { UzUnion(blocks) };
                d.Attributes = new List<KeyValuePair<string, string>>(user[i].Attributes);
                datas[zones.Count] = d;
                zones.Add(new ZONE { rectBound = d.Layout[0] });
            }
            page.OcrZoneList = zones;
            page.OzZoneData = datas;
            page.OzOwner = page;
            return Ok();
        }

        public static RECERR kRecGetOCRZoneCount(IntPtr hPage, out int count)
        {
            StubPage page = StubPage.Of(hPage);
            count = page == null ? 0 : page.OcrZoneList.Count;
            return page == null ? BadHandle(hPage) : Ok();
        }

        public static RECERR kRecGetOCRZoneInfo(IntPtr hPage, IMAGEINDEX imageindex, out ZONE info, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            // The imageindex argument is ignored in this stub, as it is in the other OCR zone
            // getters here and in kRecUpdateOCRZone, so coordinates always stay in the one image's
            // system. The engine instead uses imageindex to choose the image whose coordinate
            // system the zone is given in.
            info = d == null ? new ZONE() : page.OcrZoneList[index];
            return rc;
        }

        public static RECERR kRecGetOCRZoneData(IntPtr hPage, IMAGEINDEX imageindex, out ZONEDATA data, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            data = new ZONEDATA();
            if (d == null)
                return rc;
            data.rect = page.OcrZoneList[index].rectBound;
            data.nRects = d.Layout.Count;
            data.nCells = TbOcrCellCount(page, index);
            data.nLetters = page.Letters == null ? 0 : page.ZoneLetters(index).Length;
            return rc;
        }

        public static RECERR kRecGetOCRZoneLayout(IntPtr hPage, IMAGEINDEX imageindex, out RECT[] rects, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            rects = d == null ? null : d.Layout.ToArray();
            return rc;
        }

        public static RECERR kRecGetOCRZoneNodeArray(IntPtr hPage, IMAGEINDEX imageindex, out POINT[] points, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            points = d == null ? null : d.Layout.SelectMany(r => new[]
            {
                new POINT { x = r.left, y = r.top }, new POINT { x = r.right, y = r.top },
                new POINT { x = r.right, y = r.bottom }, new POINT { x = r.left, y = r.bottom },
            }).ToArray();
            return rc;
        }

        public static RECERR kRecGetOCRZoneName(IntPtr hPage, int index, out string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            name = d == null ? null : d.Name;
            return rc;
        }

        public static RECERR kRecSetOCRZoneName(IntPtr hPage, int index, string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            if (d != null)
                d.Name = name == null ? "" : name;
            return rc;
        }

        public static RECERR kRecGetOCRZoneFormFieldName(IntPtr hPage, int index, out string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            name = d == null ? null : d.FieldName;
            return rc;
        }

        public static RECERR kRecSetOCRZoneFormFieldName(IntPtr hPage, int index, string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            if (d != null)
                d.FieldName = name == null ? "" : name;
            return rc;
        }

        public static RECERR kRecGetOCRZoneAttribute(IntPtr hPage, int index, string key, out string value)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            int at = d == null ? -1 : d.Attributes.FindIndex(a => a.Key == key);
            value = at < 0 ? null : d.Attributes[at].Value;
            return rc != RECERR.REC_OK || at >= 0 ? rc : Fail(RECERR.ERR_NOT_FOUND, "no zone attribute " + key);
        }

        /// <summary>The attribute after key (the first for a null key); null after the last.</summary>
        public static RECERR kRecGetNextOCRZoneAttribute(IntPtr hPage, int index, string key, out string newKey, out string value)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            int at = d == null ? -1 : key == null ? 0 : d.Attributes.FindIndex(a => a.Key == key) + 1;
            bool has = at >= 0 && d != null && at < d.Attributes.Count && (key == null || at > 0);
            newKey = has ? d.Attributes[at].Key : null;
            value = has ? d.Attributes[at].Value : null;
            return rc;
        }

        /// <summary>The zone's own barcode types when it got them from a user zone, else those of the settings.</summary>
        public static RECERR kRecGetOCRZoneBarTypes(int sid, IntPtr hPage, int index, out BAR_ENA[] types, out bool barbinary, out bool zonelevel)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            types = null;
            barbinary = d != null && d.BarBinary;
            zonelevel = d != null && d.BarTypes != null;
            if (rc != RECERR.REC_OK)
                return rc;
            if (zonelevel)
            {
                types = (BAR_ENA[])d.BarTypes.Clone();
                return Ok();
            }
            return kRecGetBarTypes(sid, out types);
        }

        /// <summary>Replaces the zone's rectangle; its name and attributes stay.</summary>
        public static RECERR kRecUpdateOCRZone(IntPtr hPage, IMAGEINDEX imageindex, ZONE zone, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = OzAt(hPage, index, out page, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            if (zone.rectBound.right <= zone.rectBound.left || zone.rectBound.bottom <= zone.rectBound.top)
                return Fail(RECERR.ERR_PARAMETER, "empty zone rectangle");
            d.Layout = new List<RECT> { zone.rectBound };
            page.OcrZoneList[index] = zone;
            return Ok();
        }

        /// <summary>Gives to page "to" the OCR zones of "from" as user zones, with their data.</summary>
        static void OzToUser(StubPage from, StubPage to)
        {
            UserZoneStore s = new UserZoneStore();
            for (int i = 0; i < from.OcrZoneList.Count; i++)
            {
                UserZoneData d = (UserZoneData)OzData(from, i).MemberwiseCopy();
                d.Layout = new List<RECT>(d.Layout);
                d.Attributes = new List<KeyValuePair<string, string>>(d.Attributes);
                s.Zones.Add(d);
            }
            to.UserZoneList = new List<ZONE>(from.OcrZoneList);
            userZoneStores.Remove(to);
            userZoneStores.Add(to, s);
        }

        /// <summary>Replaces the page's user zones with its OCR zones.</summary>
        public static RECERR kRecCopyOCRZones(IntPtr hPage)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            OzToUser(page, page);
            return Ok();
        }

        /// <summary>Writes the OCR zones as a zone file that kRecLoadZones reads back as user zones.</summary>
        public static RECERR kRecSaveOCRZones(IntPtr hPage, string filename)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            StubPage tmp = new StubPage();
            OzToUser(page, tmp);
            IntPtr h = NewHandle(tmp);
            RECERR rc = kRecSaveZones(h, filename);
            Drop(h);
            return rc;
        }
    }
}
