/*
 * Stand-in of the native OCR engine's C API: tables, table cells, comb fields, ruling lines and
 * frames. No OCR and no scanner hardware; it keeps state in memory: a table is a grid of splitter
 * positions inside its user zone (with merged spans, cell names and colors), and tables, combs,
 * lines and frames are located from the page image with simple dark-pixel projections.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    /// <summary>Table and comb data of one user zone.</summary>
    internal sealed class TbZone
    {
        internal bool Table;
        /// <summary>Inner splitters: V holds x positions, H holds y positions, both sorted.</summary>
        internal List<int> V = new List<int>(), H = new List<int>();
        /// <summary>Merged spans in grid units {col0, row0, col1, row1}, inclusive; never changed in place.</summary>
        internal List<int[]> Spans = new List<int[]>();
        internal Dictionary<int, string> Names = new Dictionary<int, string>();
        internal Dictionary<int, uint> Colors = new Dictionary<int, uint>();
        internal int LineWidth = 1, LineColor;
        internal RLSTYLE LineStyle = RLSTYLE.RLSTYLE_SOLID;
        /// <summary>Comb cells; null when the zone is no comb.</summary>
        internal List<RECT> Comb;
        internal bool CombTop;
        internal COMB_SPLITTER_HEIGHT CombHeight;

        internal TbZone Copy()
        {
            TbZone c = (TbZone)MemberwiseClone();
            c.V = new List<int>(V);
            c.H = new List<int>(H);
            c.Spans = new List<int[]>(Spans);
            c.Names = new Dictionary<int, string>(Names);
            c.Colors = new Dictionary<int, uint>(Colors);
            c.Comb = Comb == null ? null : new List<RECT>(Comb);
            return c;
        }

        internal void Clear()
        {
            Spans = new List<int[]>();
            Names.Clear();
            Colors.Clear();
        }
    }

    public static partial class RecAPI
    {
        static readonly ConditionalWeakTable<UserZoneData, TbZone> tbZones = new ConditionalWeakTable<UserZoneData, TbZone>();

        /// <summary>Copies the tables and combs of a page's user zones to its clone (call after CopyUserZoneData).</summary>
        internal static void TbCopyTables(StubPage from, StubPage to)
        {
            List<UserZoneData> a = UzStore(from).Zones, b = UzStore(to).Zones;
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                TbZone t;
                if (tbZones.TryGetValue(a[i], out t))
                {
                    tbZones.Remove(b[i]);
                    tbZones.Add(b[i], t.Copy());
                }
            }
        }

        /// <summary>Number of table cells of an OCR zone, 0 when it holds no table (for ZONEDATA.nCells).</summary>
        internal static int TbOcrCellCount(StubPage page, int index)
        {
            RECT u;
            TbZone t = index < 0 || index >= page.OcrZoneList.Count ? null : TbOcrTable(page, page.OcrZoneList[index].rectBound, out u);
            return t == null ? 0 : TbCells(t).Count;
        }

        static RECERR TbAt(IntPtr h, int zone, bool table, out TbZone t, out RECT rect)
        {
            StubPage page;
            return TbAt(h, zone, table, out page, out t, out rect);
        }

        static RECERR TbAt(IntPtr h, int zone, bool table, out StubPage page, out TbZone t, out RECT rect)
        {
            UserZoneData d;
            t = null;
            rect = default(RECT);
            RECERR rc = UzAt(h, zone, out page, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            t = tbZones.GetValue(d, k => new TbZone());
            rect = page.UserZoneList[zone].rectBound;
            return table && !t.Table ? Fail(RECERR.ERR_NOT_FOUND, "user zone " + zone + " holds no table") : rc;
        }

        /// <summary>The table of the user zone that holds the OCR zone's rectangle; u gets that user zone's rectangle.</summary>
        static TbZone TbOcrTable(StubPage page, RECT r, out RECT u)
        {
            List<UserZoneData> all = UzStore(page).Zones;
            for (int i = 0; i < all.Count; i++)
            {
                TbZone t;
                u = page.UserZoneList[i].rectBound;
                if (tbZones.TryGetValue(all[i], out t) && t.Table && u.left <= r.left && u.top <= r.top && u.right >= r.right && u.bottom >= r.bottom)
                    return t;
            }
            u = default(RECT);
            return null;
        }

        static RECERR TbOcr(IntPtr h, int zone, out TbZone t, out RECT rect)
        {
            StubPage page = StubPage.Of(h);
            t = null;
            rect = default(RECT);
            if (page == null)
                return BadHandle(h);
            if (zone < 0 || zone >= page.OcrZoneList.Count)
                return Fail(RECERR.ERR_PARAMETER, "no OCR zone " + zone);
            t = TbOcrTable(page, page.OcrZoneList[zone].rectBound, out rect);
            return t == null ? Fail(RECERR.ERR_NOT_FOUND, "OCR zone " + zone + " holds no table") : Ok();
        }

        static int[] TbEdges(List<int> inner, int lo, int hi)
        {
            List<int> e = new List<int> { lo };
            e.AddRange(inner);
            e.Add(hi);
            return e.ToArray();
        }

        /// <summary>Grid unit holding position v.</summary>
        static int TbUnit(int[] edges, int v)
        {
            int i = 0;
            while (i < edges.Length - 2 && edges[i + 1] <= v)
                i++;
            return i;
        }

        static bool TbMeets(int[] a, int[] b)
        {
            return a[0] <= b[2] && b[0] <= a[2] && a[1] <= b[3] && b[1] <= a[3];
        }

        /// <summary>Cells in row-major order, each as a span of grid units.</summary>
        static List<int[]> TbCells(TbZone t)
        {
            List<int[]> cells = new List<int[]>();
            for (int r = 0; r <= t.H.Count; r++)
                for (int c = 0; c <= t.V.Count; c++)
                {
                    int[] s = t.Spans.FirstOrDefault(x => x[0] <= c && c <= x[2] && x[1] <= r && r <= x[3]);
                    if (s == null)
                        cells.Add(new[] { c, r, c, r });
                    else if (s[0] == c && s[1] == r)
                        cells.Add(s);
                }
            return cells;
        }

        static RECT TbRect(RECT z, TbZone t, int[] s)
        {
            int[] xs = TbEdges(t.V, z.left, z.right), ys = TbEdges(t.H, z.top, z.bottom);
            return new RECT(xs[s[0]], ys[s[1]], xs[s[2] + 1], ys[s[3] + 1]);
        }

        static RECERR TbCell(TbZone t, int cell, out int[] s)
        {
            List<int[]> cells = TbCells(t);
            s = cell >= 0 && cell < cells.Count ? cells[cell] : null;
            return s == null ? Fail(RECERR.ERR_PARAMETER, "no table cell " + cell) : Ok();
        }

        static CELL_INFO TbInfo(RECT z, TbZone t, int cell, int[] s)
        {
            uint color;
            t.Colors.TryGetValue(cell, out color);
            return new CELL_INFO { rect = TbRect(z, t, s), cellcolor = color, linewidth = t.LineWidth, linestyle = t.LineStyle, linecolor = t.LineColor };
        }

        public static RECERR kRecCreateTableInfo(IntPtr hpage, int zone)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, false, out t, out z);
            if (rc != RECERR.REC_OK)
                return rc;
            t.Table = true;
            t.V = new List<int>();
            t.H = new List<int>();
            t.Clear();
            return Ok();
        }

        public static RECERR kRecGetTableDimensions(IntPtr hpage, int zone, out int rows, out int columns)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            rows = rc == RECERR.REC_OK ? t.H.Count + 1 : 0;
            columns = rc == RECERR.REC_OK ? t.V.Count + 1 : 0;
            return rc;
        }

        public static RECERR kRecGetCellCount(IntPtr hpage, int zone, out int count)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            count = rc == RECERR.REC_OK ? TbCells(t).Count : 0;
            return rc;
        }

        /// <summary>
        /// The iiImg argument is ignored in this stub, so the cell rectangle is always given in the
        /// page coordinates stored for the user zone. The engine instead reports it in the
        /// coordinate system of the image that iiImg names.
        /// </summary>
        public static RECERR kRecGetCellInfo(IntPtr hpage, IMAGEINDEX iiImg, int zone, int cell, out CELL_INFO info)
        {
            TbZone t;
            RECT z;
            int[] s = null;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            info = rc == RECERR.REC_OK ? TbInfo(z, t, cell, s) : default(CELL_INFO);
            return rc;
        }

        public static RECERR kRecGetCellName(IntPtr hpage, int zone, int cell, out string name)
        {
            TbZone t;
            RECT z;
            int[] s = null;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            name = null;
            if (rc == RECERR.REC_OK && !t.Names.TryGetValue(cell, out name))
                name = "";
            return rc;
        }

        public static RECERR kRecSetCellName(IntPtr hpage, int zone, int cell, string name)
        {
            TbZone t;
            RECT z;
            int[] s = null;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            if (rc == RECERR.REC_OK)
                t.Names[cell] = name == null ? "" : name;
            return rc;
        }

        public static RECERR kRecGetCellColor(IntPtr hpage, int zone, int cell, out uint color)
        {
            TbZone t;
            RECT z;
            int[] s = null;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            color = 0;
            if (rc == RECERR.REC_OK)
                t.Colors.TryGetValue(cell, out color);
            return rc;
        }

        public static RECERR kRecSetCellColor(IntPtr hpage, int zone, int cell, uint color)
        {
            TbZone t;
            RECT z;
            int[] s = null;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            if (rc == RECERR.REC_OK)
                t.Colors[cell] = color;
            return rc;
        }

        /// <summary>Rebuilds the zone's grid from the cell rectangles; a cell spanning several grid units becomes a merged span.</summary>
        public static RECERR kRecSetCells(IntPtr hpage, IMAGEINDEX iiImg, int zone, CELL_INFO[] cells)
        {
            // As in every table call of this stub that takes an IMAGEINDEX, iiImg is ignored here.
            // The cell rectangles are read as page coordinates of the user zone rather than in the
            // coordinate system of the named image.
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, false, out t, out z);
            if (rc != RECERR.REC_OK)
                return rc;
            if (cells == null || cells.Length == 0)
                return Fail(RECERR.ERR_PARAMETER, "no cells given");
            t.Table = true;
            t.V = cells.SelectMany(c => new[] { c.rect.left, c.rect.right }).Where(x => x > z.left && x < z.right).Distinct().OrderBy(x => x).ToList();
            t.H = cells.SelectMany(c => new[] { c.rect.top, c.rect.bottom }).Where(y => y > z.top && y < z.bottom).Distinct().OrderBy(y => y).ToList();
            t.Clear();
            int[] xs = TbEdges(t.V, z.left, z.right), ys = TbEdges(t.H, z.top, z.bottom);
            foreach (CELL_INFO c in cells)
            {
                int[] s = { TbUnit(xs, c.rect.left), TbUnit(ys, c.rect.top), TbUnit(xs, c.rect.right - 1), TbUnit(ys, c.rect.bottom - 1) };
                if ((s[0] != s[2] || s[1] != s[3]) && !t.Spans.Any(x => TbMeets(x, s)))
                    t.Spans.Add(s);
            }
            List<int[]> all = TbCells(t);
            foreach (CELL_INFO c in cells)
            {
                int i = all.FindIndex(s => s[0] == TbUnit(xs, c.rect.left) && s[1] == TbUnit(ys, c.rect.top));
                if (i >= 0)
                    t.Colors[i] = c.cellcolor;
            }
            t.LineWidth = cells[0].linewidth;
            t.LineStyle = cells[0].linestyle;
            t.LineColor = cells[0].linecolor;
            return Ok();
        }

        public static RECERR kRecGetHSplitters(IntPtr hpage, IMAGEINDEX iiImg, int zone, out int[] hsplitters)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            hsplitters = rc == RECERR.REC_OK ? t.H.ToArray() : null;
            return rc;
        }

        public static RECERR kRecGetVSplitters(IntPtr hpage, IMAGEINDEX iiImg, int zone, out int[] vsplitters)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            vsplitters = rc == RECERR.REC_OK ? t.V.ToArray() : null;
            return rc;
        }

        /// <summary>Merges all cells meeting rect (grown to whole merged spans) into one.</summary>
        public static RECERR kRecMergeCells(IntPtr hpage, IMAGEINDEX iiImg, int zone, RECT rect)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc != RECERR.REC_OK)
                return rc;
            int[] xs = TbEdges(t.V, z.left, z.right), ys = TbEdges(t.H, z.top, z.bottom);
            int[] m = { TbUnit(xs, rect.left), TbUnit(ys, rect.top), TbUnit(xs, rect.right - 1), TbUnit(ys, rect.bottom - 1) };
            for (bool grown = true; grown; )
            {
                grown = false;
                foreach (int[] s in t.Spans.Where(s => TbMeets(s, m)).ToList())
                {
                    int[] u = { Math.Min(s[0], m[0]), Math.Min(s[1], m[1]), Math.Max(s[2], m[2]), Math.Max(s[3], m[3]) };
                    grown |= !u.SequenceEqual(m);
                    m = u;
                }
            }
            t.Spans.RemoveAll(s => TbMeets(s, m));
            if (m[0] != m[2] || m[1] != m[3])
                t.Spans.Add(m);
            return Ok();
        }

        /// <summary>Adds a splitter at position; only cells meeting rect are split, the rest stay whole.</summary>
        public static RECERR kRecSplitCells(IntPtr hpage, IMAGEINDEX iiImg, int zone, bool vertical, RECT rect, POINT position, int linewidth, RLSTYLE linestyle, int linecolor)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc != RECERR.REC_OK)
                return rc;
            List<int> inner = vertical ? t.V : t.H;
            int p = vertical ? position.x : position.y;
            if (p <= (vertical ? z.left : z.top) || p >= (vertical ? z.right : z.bottom) || inner.Contains(p))
                return Fail(RECERR.ERR_PARAMETER, "no cell border can be put at " + p);
            int k = inner.Count(v => v < p), a = vertical ? 0 : 1, b = 1 - a;
            inner.Insert(k, p);
            int[] other = vertical ? TbEdges(t.H, z.top, z.bottom) : TbEdges(t.V, z.left, z.right);
            int olo = vertical ? rect.top : rect.left, ohi = vertical ? rect.bottom : rect.right;
            List<int[]> spans = new List<int[]>();
            foreach (int[] s in t.Spans)
            {
                int[] n = (int[])s.Clone();
                n[a] += n[a] > k ? 1 : 0;
                n[a + 2] += n[a + 2] >= k ? 1 : 0;
                spans.Add(n);
            }
            for (int u = 0; u < other.Length - 1; u++)
            {
                bool inside = other[u] < ohi && other[u + 1] > olo;
                int[] s = spans.FirstOrDefault(x => x[a] <= k && x[a + 2] > k && x[b] <= u && u <= x[b + 2]);
                if (s == null && !inside)
                {
                    int[] n = new int[4];
                    n[a] = k;
                    n[a + 2] = k + 1;
                    n[b] = n[b + 2] = u;
                    spans.Add(n);
                }
                else if (s != null && inside)
                {
                    spans.Remove(s);
                    int[] l = (int[])s.Clone(), r = (int[])s.Clone();
                    l[a + 2] = k;
                    r[a] = k + 1;
                    spans.AddRange(new[] { l, r }.Where(x => x[0] != x[2] || x[1] != x[3]));
                }
            }
            t.Spans = spans;
            t.LineWidth = linewidth;
            t.LineStyle = linestyle;
            t.LineColor = linecolor;
            return Ok();
        }

        /// <summary>Index of a cell border in the grid edges of its axis (LEFT/TOP: first unit, RIGHT/BOTTOM: after last unit).</summary>
        static int TbEdgeOf(int[] s, BORDERINDEX border)
        {
            return s[(int)border] + ((int)border >= 2 ? 1 : 0);
        }

        public static RECERR kRecMoveCellBorder(IntPtr hpage, IMAGEINDEX iiImg, int zone, int cellindex, BORDERINDEX borderindex, POINT newposition)
        {
            TbZone t;
            RECT z;
            int[] s = null;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cellindex, out s);
            if (rc != RECERR.REC_OK)
                return rc;
            if (borderindex == BORDERINDEX.BORDER_NONE)
                return Fail(RECERR.ERR_PARAMETER, "no border given");
            bool v = (int)borderindex % 2 == 0;
            List<int> inner = v ? t.V : t.H;
            int[] edges = v ? TbEdges(t.V, z.left, z.right) : TbEdges(t.H, z.top, z.bottom);
            int e = TbEdgeOf(s, borderindex), p = v ? newposition.x : newposition.y;
            if (e <= 0 || e >= edges.Length - 1 || p <= edges[e - 1] || p >= edges[e + 1])
                return Fail(RECERR.ERR_PARAMETER, "border cannot move to " + p);
            inner[e - 1] = p;
            return Ok();
        }

        /// <summary>The border's line (from-to), its middle (xy) and how far it may be dragged (mmin-mmax; outer borders stay).</summary>
        public static RECERR kRecDragCellBorder(IntPtr hpage, IMAGEINDEX iiImg, int zone, int cellindex, BORDERINDEX borderindex, out POINT xy, out POINT from, out POINT to, out POINT mmin, out POINT mmax)
        {
            TbZone t;
            RECT z;
            int[] s = null;
            xy = from = to = mmin = mmax = default(POINT);
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cellindex, out s);
            if (rc != RECERR.REC_OK)
                return rc;
            if (borderindex == BORDERINDEX.BORDER_NONE)
                return Fail(RECERR.ERR_PARAMETER, "no border given");
            bool v = (int)borderindex % 2 == 0;
            RECT c = TbRect(z, t, s);
            int[] edges = v ? TbEdges(t.V, z.left, z.right) : TbEdges(t.H, z.top, z.bottom);
            int e = TbEdgeOf(s, borderindex), p = edges[e];
            int lo = e > 0 && e < edges.Length - 1 ? edges[e - 1] + 1 : p, hi = e > 0 && e < edges.Length - 1 ? edges[e + 1] - 1 : p;
            from = v ? new POINT(p, c.top) : new POINT(c.left, p);
            to = v ? new POINT(p, c.bottom) : new POINT(c.right, p);
            mmin = v ? new POINT(lo, c.top) : new POINT(c.left, lo);
            mmax = v ? new POINT(hi, c.bottom) : new POINT(c.right, hi);
            xy = new POINT((from.x + to.x) / 2, (from.y + to.y) / 2);
            return Ok();
        }

        /// <summary>The cell holding point (-1 when none) and its nearest border within xdist/ydist.</summary>
        public static RECERR kRecGetPointInfoFromTable(IntPtr hpage, IMAGEINDEX iiImg, int zone, POINT point, int xdist, int ydist, out int cellindex, out BORDERINDEX borderindex)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            cellindex = -1;
            borderindex = BORDERINDEX.BORDER_NONE;
            if (rc != RECERR.REC_OK)
                return rc;
            cellindex = TbCells(t).FindIndex(s =>
            {
                RECT r = TbRect(z, t, s);
                return point.x >= r.left && point.x < r.right && point.y >= r.top && point.y < r.bottom;
            });
            if (cellindex >= 0)
            {
                int[] s;
                TbCell(t, cellindex, out s);
                RECT c = TbRect(z, t, s);
                int[] d = { point.x - c.left, point.y - c.top, c.right - point.x, c.bottom - point.y };
                for (int i = 0, best = int.MaxValue; i < 4; i++)
                    if (d[i] <= (i % 2 == 0 ? xdist : ydist) && d[i] < best)
                    {
                        best = d[i];
                        borderindex = (BORDERINDEX)i;
                    }
            }
            return Ok();
        }

        /// <summary>The grid position (x: column, y: row) of the point in the table.</summary>
        public static RECERR kRecGetTabPositionInTable(IntPtr hpage, IMAGEINDEX iiImg, int zone, POINT point, out POINT position)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, true, out t, out z);
            position = default(POINT);
            if (rc != RECERR.REC_OK)
                return rc;
            if (point.x < z.left || point.x >= z.right || point.y < z.top || point.y >= z.bottom)
                return Fail(RECERR.ERR_NOT_FOUND, "point is outside the table");
            position = new POINT(TbUnit(TbEdges(t.V, z.left, z.right), point.x), TbUnit(TbEdges(t.H, z.top, z.bottom), point.y));
            return Ok();
        }

        /// <summary>Dark pixels of the image part under r, indexed [x, y] from the clipped area a.</summary>
        static bool[,] TbDark(Bitmap b, RECT r, out Rectangle a)
        {
            a = Rectangle.Intersect(new Rectangle(0, 0, b.Width, b.Height), Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom));
            bool[,] d = new bool[Math.Max(a.Width, 0), Math.Max(a.Height, 0)];
            if (a.Width <= 0 || a.Height <= 0)
                return d;
            BitmapData bd = b.LockBits(a, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] px = new byte[bd.Stride * a.Height];
            Marshal.Copy(bd.Scan0, px, 0, px.Length);
            b.UnlockBits(bd);
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                {
                    int i = y * bd.Stride + 3 * x;
                    d[x, y] = px[i] + px[i + 1] + px[i + 2] < 384;
                }
            return d;
        }

        /// <summary>Dark pixel count per column (axis 0) or per row (axis 1).</summary>
        static int[] TbProj(bool[,] d, int axis)
        {
            int[] p = new int[d.GetLength(axis)];
            for (int x = 0; x < d.GetLength(0); x++)
                for (int y = 0; y < d.GetLength(1); y++)
                    p[axis == 0 ? x : y] += d[x, y] ? 1 : 0;
            return p;
        }

        /// <summary>Centers of runs of at least min entries meeting f; inner drops runs touching either end.</summary>
        static List<int> TbRuns(int[] p, Func<int, bool> f, int min, bool inner)
        {
            List<int> c = new List<int>();
            for (int i = 0, s = -1; i <= p.Length; i++)
            {
                bool on = i < p.Length && f(p[i]);
                if (on && s < 0)
                    s = i;
                else if (!on && s >= 0)
                {
                    if (i - s >= min && (!inner || (s > 2 && i < p.Length - 2)))
                        c.Add((s + i - 1) / 2);
                    s = -1;
                }
            }
            return c;
        }

        /// <summary>Splitters along one axis: ruling lines (60% dark) or, without any, wide blank gaps.</summary>
        static List<int> TbFind(int[] p, int full, int origin)
        {
            List<int> c = TbRuns(p, v => v * 10 >= full * 6, 1, true);
            if (c.Count == 0)
                c = TbRuns(p, v => v == 0, Math.Max(8, p.Length / 50), true);
            return c.Select(v => v + origin).ToList();
        }

        public static RECERR kRecLocateTable(int sid, IntPtr hpage, int zone, bool force)
        {
            StubPage page;
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, false, out page, out t, out z);
            if (rc != RECERR.REC_OK || (t.Table && !force))
                return rc;
            Rectangle a;
            bool[,] d = TbDark(page.Current, z, out a);
            t.Table = true;
            t.V = TbFind(TbProj(d, 0), a.Height, a.X);
            t.H = TbFind(TbProj(d, 1), a.Width, a.Y);
            t.Clear();
            return Ok();
        }

        public static RECERR kRecLocateTableColumns(int sid, IntPtr hpage, int zone)
        {
            StubPage page;
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, false, out page, out t, out z);
            if (rc != RECERR.REC_OK)
                return rc;
            Rectangle a;
            bool[,] d = TbDark(page.Current, z, out a);
            if (!t.Table)
                t.H = new List<int>();
            t.Table = true;
            t.V = TbFind(TbProj(d, 0), a.Height, a.X);
            t.Clear();
            return Ok();
        }

        /// <summary>Creates comb cells about as wide as the zone is high.</summary>
        public static RECERR kRecCreateCombInfo(IntPtr hpage, int zone, bool hastopborder, COMB_SPLITTER_HEIGHT splitterHeight)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, false, out t, out z);
            if (rc != RECERR.REC_OK)
                return rc;
            int w = z.right - z.left, h = z.bottom - z.top;
            int n = h <= 0 ? 1 : Math.Max(1, (int)Math.Round((double)w / h));
            t.Comb = Enumerable.Range(0, n).Select(i => new RECT(z.left + w * i / n, z.top, z.left + w * (i + 1) / n, z.bottom)).ToList();
            t.CombTop = hastopborder;
            t.CombHeight = splitterHeight;
            return Ok();
        }

        static RECERR TbComb(IntPtr h, int zone, out TbZone t)
        {
            RECT z;
            RECERR rc = TbAt(h, zone, false, out t, out z);
            return rc == RECERR.REC_OK && t.Comb == null ? Fail(RECERR.ERR_NOT_FOUND, "user zone " + zone + " is no comb") : rc;
        }

        public static RECERR kRecDeleteCombInfo(IntPtr hpage, int zone)
        {
            TbZone t;
            RECERR rc = TbComb(hpage, zone, out t);
            if (rc == RECERR.REC_OK)
                t.Comb = null;
            return rc;
        }

        public static RECERR kRecGetCombInfo(IntPtr hpage, int zone, out bool hastopborder, out COMB_SPLITTER_HEIGHT splitterHeight)
        {
            TbZone t;
            RECERR rc = TbComb(hpage, zone, out t);
            hastopborder = rc == RECERR.REC_OK && t.CombTop;
            splitterHeight = rc == RECERR.REC_OK ? t.CombHeight : COMB_SPLITTER_HEIGHT.COMB_SPLITTER_FULL;
            return rc;
        }

        public static RECERR kRecSetCombInfo(IntPtr hpage, int zone, bool hastopborder, COMB_SPLITTER_HEIGHT splitterHeight)
        {
            TbZone t;
            RECERR rc = TbComb(hpage, zone, out t);
            if (rc == RECERR.REC_OK)
            {
                t.CombTop = hastopborder;
                t.CombHeight = splitterHeight;
            }
            return rc;
        }

        public static RECERR kRecGetCombCellCount(IntPtr hpage, int zone, out int count)
        {
            TbZone t;
            RECERR rc = TbComb(hpage, zone, out t);
            count = rc == RECERR.REC_OK ? t.Comb.Count : 0;
            return rc;
        }

        public static RECERR kRecGetCombCells(IntPtr hpage, IMAGEINDEX iiImg, int zone, out COMB_CELL_INFO[] cells, out int count)
        {
            TbZone t;
            RECERR rc = TbComb(hpage, zone, out t);
            cells = rc == RECERR.REC_OK ? t.Comb.Select(r => new COMB_CELL_INFO { rect = r }).ToArray() : null;
            count = cells == null ? 0 : cells.Length;
            return rc;
        }

        public static RECERR kRecSetCombCells(IntPtr hpage, IMAGEINDEX iiImg, int zone, COMB_CELL_INFO[] cells)
        {
            TbZone t;
            RECERR rc = TbComb(hpage, zone, out t);
            if (rc != RECERR.REC_OK)
                return rc;
            if (cells == null)
                return Fail(RECERR.ERR_PARAMETER, "no comb cells given");
            t.Comb = cells.Select(c => c.rect).ToList();
            return Ok();
        }

        public static RECERR kRecIsComb(IntPtr hpage, int zone, out bool result)
        {
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, false, out t, out z);
            result = rc == RECERR.REC_OK && t.Comb != null;
            return rc;
        }

        /// <summary>Finds the comb's splitters (80% dark columns) in the lower full, half or third of the zone.</summary>
        public static RECERR kRecLocateComb(int sid, IntPtr hpage, int zone)
        {
            StubPage page;
            TbZone t;
            RECT z;
            RECERR rc = TbAt(hpage, zone, false, out page, out t, out z);
            if (rc != RECERR.REC_OK)
                return rc;
            foreach (COMB_SPLITTER_HEIGHT sh in new[] { COMB_SPLITTER_HEIGHT.COMB_SPLITTER_FULL, COMB_SPLITTER_HEIGHT.COMB_SPLITTER_HALF, COMB_SPLITTER_HEIGHT.COMB_SPLITTER_THIRD })
            {
                Rectangle a;
                bool[,] d = TbDark(page.Current, new RECT(z.left, z.bottom - (z.bottom - z.top) / ((int)sh + 1), z.right, z.bottom), out a);
                List<int> xs = TbRuns(TbProj(d, 0), v => v * 10 >= a.Height * 8, 1, false).Select(x => x + a.X).ToList();
                if (xs.Count < 2)
                    continue;
                t.Comb = Enumerable.Range(0, xs.Count - 1).Select(i => new RECT(xs[i], z.top, xs[i + 1], z.bottom)).ToList();
                t.CombHeight = sh;
                d = TbDark(page.Current, new RECT(z.left, z.top, z.right, z.top + Math.Max(1, (z.bottom - z.top) / 4)), out a);
                t.CombTop = TbProj(d, 1).Any(v => v * 10 >= a.Width * 6);
                return Ok();
            }
            return Fail(RECERR.ERR_NOT_FOUND, "no comb found in user zone " + zone);
        }

        /// <summary>Horizontal and vertical ruling lines: runs of rows/columns whose longest dark run is at least an eighth of the image.</summary>
        static List<RLINE> TbLines(Bitmap b)
        {
            Rectangle a;
            bool[,] d = TbDark(b, new RECT(0, 0, b.Width, b.Height), out a);
            List<RLINE> lines = new List<RLINE>();
            foreach (bool horiz in new[] { true, false })
            {
                int n = d.GetLength(horiz ? 1 : 0), m = d.GetLength(horiz ? 0 : 1), min = Math.Max(40, m / 8);
                for (int i = 0, first = -1, s0 = 0, e0 = 0; i <= n; i++)
                {
                    int bs = 0, be = -1;
                    for (int j = 0, s = 0; i < n && j <= m; j++)
                        if (j == m || !(horiz ? d[j, i] : d[i, j]))
                        {
                            if (j - s > be - bs + 1)
                            {
                                bs = s;
                                be = j - 1;
                            }
                            s = j + 1;
                        }
                    if (be - bs + 1 >= min)
                    {
                        s0 = first < 0 ? bs : Math.Min(s0, bs);
                        e0 = first < 0 ? be : Math.Max(e0, be);
                        first = first < 0 ? i : first;
                    }
                    else if (first >= 0)
                    {
                        int pos = (first + i - 1) / 2;
                        POINT p0 = horiz ? new POINT(s0, pos) : new POINT(pos, s0), p1 = horiz ? new POINT(e0, pos) : new POINT(pos, e0);
                        Color c = b.GetPixel((p0.x + p1.x) / 2, (p0.y + p1.y) / 2);
                        lines.Add(new RLINE { start = p0, end = p1, width = i - first, style = RLSTYLE.RLSTYLE_SOLID, color = c.ToArgb() & 0xFFFFFF });
                        first = -1;
                    }
                }
            }
            return lines;
        }

        /// <summary>Frames: groups of touching lines holding both a horizontal and a vertical one.</summary>
        static List<CELL_INFO> TbFrames(Bitmap b)
        {
            List<RLINE> lines = TbLines(b);
            List<Rectangle> rs = lines.Select(l => Rectangle.FromLTRB(Math.Min(l.start.x, l.end.x) - l.width / 2 - 2, Math.Min(l.start.y, l.end.y) - l.width / 2 - 2,
                Math.Max(l.start.x, l.end.x) + l.width / 2 + 3, Math.Max(l.start.y, l.end.y) + l.width / 2 + 3)).ToList();
            List<int> kinds = lines.Select(l => l.start.y == l.end.y ? 1 : 2).ToList();
            List<RLINE> firsts = new List<RLINE>(lines);
            for (bool merged = true; merged; )
            {
                merged = false;
                for (int i = 0; i < rs.Count && !merged; i++)
                    for (int j = i + 1; j < rs.Count && !merged; j++)
                        if (rs[i].IntersectsWith(rs[j]))
                        {
                            rs[i] = Rectangle.Union(rs[i], rs[j]);
                            kinds[i] |= kinds[j];
                            rs.RemoveAt(j);
                            kinds.RemoveAt(j);
                            firsts.RemoveAt(j);
                            merged = true;
                        }
            }
            List<CELL_INFO> frames = new List<CELL_INFO>();
            for (int i = 0; i < rs.Count; i++)
                if (kinds[i] == 3)
                {
                    Rectangle r = Rectangle.Intersect(Rectangle.Inflate(rs[i], -2, -2), new Rectangle(0, 0, b.Width, b.Height));
                    uint fill = (uint)(b.GetPixel(r.X + r.Width / 2, r.Y + r.Height / 2).ToArgb() & 0xFFFFFF);
                    frames.Add(new CELL_INFO { rect = new RECT(r.Left, r.Top, r.Right, r.Bottom), cellcolor = fill, linewidth = firsts[i].width, linestyle = firsts[i].style, linecolor = firsts[i].color });
                }
            return frames;
        }

        static RECERR TbImage(IntPtr h, IMAGEINDEX? index, out Bitmap b)
        {
            StubPage page = StubPage.Of(h);
            b = page == null ? null : index == null ? page.Current : page.Image(index.Value);
            return page == null ? BadHandle(h) : b == null ? Fail(RECERR.ERR_PARAMETER, "page has no such image") : Ok();
        }

        public static RECERR kRecGetLineCount(IntPtr hpage, out int count)
        {
            Bitmap b;
            RECERR rc = TbImage(hpage, null, out b);
            count = rc == RECERR.REC_OK ? TbLines(b).Count : 0;
            return rc;
        }

        public static RECERR kRecGetLineInfo(IntPtr hpage, IMAGEINDEX iiImg, out RLINE info, int index)
        {
            Bitmap b;
            RECERR rc = TbImage(hpage, iiImg, out b);
            List<RLINE> lines = rc == RECERR.REC_OK ? TbLines(b) : null;
            info = lines != null && index >= 0 && index < lines.Count ? lines[index] : default(RLINE);
            return rc != RECERR.REC_OK || (index >= 0 && index < lines.Count) ? rc : Fail(RECERR.ERR_PARAMETER, "no line " + index);
        }

        public static RECERR kRecGetFrameCount(IntPtr hpage, out int count)
        {
            Bitmap b;
            RECERR rc = TbImage(hpage, null, out b);
            count = rc == RECERR.REC_OK ? TbFrames(b).Count : 0;
            return rc;
        }

        public static RECERR kRecGetFrameInfo(IntPtr hpage, IMAGEINDEX iiImg, out CELL_INFO info, int index)
        {
            Bitmap b;
            RECERR rc = TbImage(hpage, iiImg, out b);
            List<CELL_INFO> frames = rc == RECERR.REC_OK ? TbFrames(b) : null;
            info = frames != null && index >= 0 && index < frames.Count ? frames[index] : default(CELL_INFO);
            return rc != RECERR.REC_OK || (index >= 0 && index < frames.Count) ? rc : Fail(RECERR.ERR_PARAMETER, "no frame " + index);
        }

        public static RECERR kRecGetOCRCellCount(IntPtr hpage, int zone, ref int count)
        {
            TbZone t;
            RECT u;
            RECERR rc = TbOcr(hpage, zone, out t, out u);
            if (rc == RECERR.REC_OK)
                count = TbCells(t).Count;
            return rc;
        }

        public static RECERR kRecGetOCRCellInfo(IntPtr hpage, IMAGEINDEX iiImg, int zone, int cell, ref CELL_INFO info)
        {
            TbZone t;
            RECT u;
            int[] s = null;
            RECERR rc = TbOcr(hpage, zone, out t, out u);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            if (rc == RECERR.REC_OK)
                info = TbInfo(u, t, cell, s);
            return rc;
        }

        public static RECERR kRecGetOCRCellName(IntPtr hpage, int zone, int cell, out string name)
        {
            TbZone t;
            RECT u;
            int[] s = null;
            RECERR rc = TbOcr(hpage, zone, out t, out u);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            name = null;
            if (rc == RECERR.REC_OK && !t.Names.TryGetValue(cell, out name))
                name = "";
            return rc;
        }

        public static RECERR kRecSetOCRCellName(IntPtr hpage, int zone, int cell, string name)
        {
            TbZone t;
            RECT u;
            int[] s = null;
            RECERR rc = TbOcr(hpage, zone, out t, out u);
            if (rc == RECERR.REC_OK)
                rc = TbCell(t, cell, out s);
            if (rc == RECERR.REC_OK)
                t.Names[cell] = name == null ? "" : name;
            return rc;
        }

        public static RECERR kRecGetOCRTableDimensions(IntPtr hpage, int zone, out int rows, out int columns)
        {
            TbZone t;
            RECT u;
            RECERR rc = TbOcr(hpage, zone, out t, out u);
            rows = rc == RECERR.REC_OK ? t.H.Count + 1 : 0;
            columns = rc == RECERR.REC_OK ? t.V.Count + 1 : 0;
            return rc;
        }
    }
}
