/*
 * Stand-in of the native OCR engine's C API: user zones and anchor zones of a page. No OCR and no
 * scanner hardware; it keeps each zone's extra data (name, layout, barcode types, attributes,
 * anchor settings) in memory next to the page's zone list, and zone files are written as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    /// <summary>Extra data of one user zone, kept parallel to StubPage.UserZoneList.</summary>
    internal sealed class UserZoneData
    {
        internal string Name = "";
        internal string FieldName = "";
        /// <summary>Rectangles of the zone; empty means the zone is its bounding rectangle.</summary>
        internal List<RECT> Layout = new List<RECT>();
        internal BAR_ENA[] BarTypes;
        internal bool BarBinary;
        internal List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
        internal ANCHORCONTENT Content = ANCHORCONTENT.ANCHORCONTENT_NONE;
        internal ANCHORTYPE Type = ANCHORTYPE.ANCHORTYPE_NONE;
        internal string Text = "";
        internal string RegExp = "";
        internal SIZE Drift;
        internal int Flags;
        internal ANCHOR_REF_POINT RefPoint = ANCHOR_REF_POINT.ANCHOR_REF_POINT_NULL;
        internal int[] RefAnchors = new int[0];

        /// <summary>A shallow copy; arrays are replaced, never changed in place.</summary>
        internal object MemberwiseCopy()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>The user zone data of one page.</summary>
    internal sealed class UserZoneStore
    {
        internal List<UserZoneData> Zones = new List<UserZoneData>();
        internal int DropOut = -1;
    }

    public static partial class RecAPI
    {
        static readonly ConditionalWeakTable<StubPage, UserZoneStore> userZoneStores = new ConditionalWeakTable<StubPage, UserZoneStore>();

        /// <summary>The page's zone data, padded or cut to the length of its user zone list.</summary>
        static UserZoneStore UzStore(StubPage page)
        {
            UserZoneStore s = userZoneStores.GetOrCreateValue(page);
            while (s.Zones.Count < page.UserZoneList.Count)
                s.Zones.Add(new UserZoneData());
            if (s.Zones.Count > page.UserZoneList.Count)
                s.Zones.RemoveRange(page.UserZoneList.Count, s.Zones.Count - page.UserZoneList.Count);
            return s;
        }

        /// <summary>Copies a page's zone data to its clone (for StubPage.CloneZoneParts).</summary>
        internal static void CopyUserZoneData(StubPage from, StubPage to)
        {
            UserZoneStore s = UzStore(from), c = new UserZoneStore { DropOut = s.DropOut };
            foreach (UserZoneData d in s.Zones)
            {
                UserZoneData n = (UserZoneData)d.MemberwiseCopy();
                n.Layout = new List<RECT>(d.Layout);
                n.Attributes = new List<KeyValuePair<string, string>>(d.Attributes);
                c.Zones.Add(n);
            }
            userZoneStores.Remove(to);
            userZoneStores.Add(to, c);
        }

        static RECERR UzAt(IntPtr h, int index, out StubPage page, out UserZoneData data)
        {
            page = StubPage.Of(h);
            data = null;
            if (page == null)
                return BadHandle(h);
            List<UserZoneData> all = UzStore(page).Zones;
            if (index < 0 || index >= all.Count)
                return Fail(RECERR.ERR_PARAMETER, "no user zone " + index);
            data = all[index];
            return Ok();
        }

        /// <summary>Moves the stored zone indexes (drop-out zone, reference anchors); map gives -1 for a removed zone.</summary>
        static void UzRemap(UserZoneStore s, Func<int, int> map)
        {
            s.DropOut = s.DropOut < 0 ? -1 : map(s.DropOut);
            foreach (UserZoneData d in s.Zones)
                d.RefAnchors = d.RefAnchors.Select(map).Where(i => i >= 0).ToArray();
        }

        static RECERR UzInsert(StubPage page, ZONE zone, UserZoneData data, ref int index)
        {
            UserZoneStore s = UzStore(page);
            if (index < 0 || index > s.Zones.Count)
                index = s.Zones.Count;
            int at = index;
            UzRemap(s, i => i >= at ? i + 1 : i);
            page.UserZoneList.Insert(at, zone);
            s.Zones.Insert(at, data);
            return Ok();
        }

        static RECT UzUnion(IEnumerable<RECT> rects)
        {
            RECT u = rects.First();
            foreach (RECT r in rects)
                u = new RECT(Math.Min(u.left, r.left), Math.Min(u.top, r.top), Math.Max(u.right, r.right), Math.Max(u.bottom, r.bottom));
            return u;
        }

        /// <summary>The zone's rectangles; a layout that no longer fits the bounding rectangle is dropped.</summary>
        static List<RECT> UzLayout(StubPage page, int index, UserZoneData d)
        {
            RECT b = page.UserZoneList[index].rectBound;
            if (d.Layout.Count == 0 || !UzUnion(d.Layout).Equals(b))
                d.Layout = new List<RECT> { b };
            return d.Layout;
        }

        static RECERR UzSetLayout(StubPage page, int index, UserZoneData d, List<RECT> rects)
        {
            if (rects == null || rects.Count == 0)
                return Fail(RECERR.ERR_PARAMETER, "a zone needs at least one rectangle");
            d.Layout = rects;
            page.UserZoneList[index] = new ZONE { rectBound = UzUnion(rects) };
            return Ok();
        }

        /// <summary>Adds to o what remains of a after cutting b out of it.</summary>
        static void UzSubtract(List<RECT> o, RECT a, RECT b)
        {
            if (b.left >= a.right || b.right <= a.left || b.top >= a.bottom || b.bottom <= a.top)
            {
                o.Add(a);
                return;
            }
            if (b.top > a.top)
                o.Add(new RECT(a.left, a.top, a.right, b.top));
            if (b.bottom < a.bottom)
                o.Add(new RECT(a.left, b.bottom, a.right, a.bottom));
            int t = Math.Max(a.top, b.top), bo = Math.Min(a.bottom, b.bottom);
            if (b.left > a.left)
                o.Add(new RECT(a.left, t, b.left, bo));
            if (b.right < a.right)
                o.Add(new RECT(b.right, t, a.right, bo));
        }

        public static RECERR kRecGetZoneCount(IntPtr h, out int count)
        {
            StubPage page = StubPage.Of(h);
            count = page == null ? 0 : page.UserZoneList.Count;
            return page == null ? BadHandle(h) : Ok();
        }

        public static RECERR kRecDeleteAllZones(IntPtr h)
        {
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            page.UserZoneList.Clear();
            UzStore(page).DropOut = -1;
            return Ok();
        }

        public static RECERR kRecDeleteZone(IntPtr h, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            UserZoneStore s = UzStore(page);
            page.UserZoneList.RemoveAt(index);
            s.Zones.RemoveAt(index);
            UzRemap(s, i => i == index ? -1 : i > index ? i - 1 : i);
            return Ok();
        }

        public static RECERR kRecInsertZone(IntPtr h, IMAGEINDEX imageindex, ZONE zone, int index)
        {
            // The imageindex argument is ignored here and in every other zone function of this
            // stub, so zones are stored and returned exactly as given. In the real engine, the
            // image index chooses which image of the page the zone coordinates refer to.
            StubPage page = StubPage.Of(h);
            return page == null ? BadHandle(h) : UzInsert(page, zone, new UserZoneData(), ref index);
        }

        public static RECERR kRecInsertAnchorZone(int sid, IntPtr h, ANCHORCONTENT content, ANCHORTYPE type, int index)
        {
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            return UzInsert(page, new ZONE(), new UserZoneData { Content = content, Type = type }, ref index);
        }

        /// <summary>Inserts the zone whose colors are dropped; rect is returned normalized.</summary>
        public static RECERR kRecInsertDropOutColorZone(IntPtr h, IMAGEINDEX imageindex, ref RECT rect, int index)
        {
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            rect = new RECT(Math.Min(rect.left, rect.right), Math.Min(rect.top, rect.bottom), Math.Max(rect.left, rect.right), Math.Max(rect.top, rect.bottom));
            RECERR rc = UzInsert(page, new ZONE { rectBound = rect }, new UserZoneData(), ref index);
            UzStore(page).DropOut = index;
            return rc;
        }

        public static RECERR kRecGetDropOutColorZoneIndex(IntPtr h, out int index)
        {
            StubPage page = StubPage.Of(h);
            index = page == null ? -1 : UzStore(page).DropOut;
            return page == null ? BadHandle(h) : Ok();
        }

        public static RECERR kRecGetZoneInfo(IntPtr h, IMAGEINDEX imageindex, out ZONE zone, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            zone = rc == RECERR.REC_OK ? page.UserZoneList[index] : new ZONE();
            return rc;
        }

        public static RECERR kRecUpdateZone(IntPtr h, IMAGEINDEX imageindex, ZONE zone, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (rc == RECERR.REC_OK)
                page.UserZoneList[index] = zone;
            return rc;
        }

        public static RECERR kRecUpdateAnchorZone(int sid, IntPtr h, IMAGEINDEX imageindex, RECT rect, int index)
        {
            return kRecUpdateZone(h, imageindex, new ZONE { rectBound = rect }, index);
        }

        public static RECERR kRecGetZoneLayout(IntPtr h, IMAGEINDEX imageindex, out RECT[] rects, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            rects = rc == RECERR.REC_OK ? UzLayout(page, index, d).ToArray() : null;
            return rc;
        }

        public static RECERR kRecSetZoneLayout(IntPtr h, IMAGEINDEX imageindex, RECT[] rects, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            return rc != RECERR.REC_OK ? rc : UzSetLayout(page, index, d, rects == null ? null : rects.ToList());
        }

        /// <summary>The corners of each rectangle of the zone, clockwise from the top-left.</summary>
        public static RECERR kRecGetZoneNodeArray(IntPtr h, IMAGEINDEX imageindex, out POINT[] points, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            points = rc != RECERR.REC_OK ? null : UzLayout(page, index, d).SelectMany(r => new[]
            {
                new POINT { x = r.left, y = r.top }, new POINT { x = r.right, y = r.top },
                new POINT { x = r.right, y = r.bottom }, new POINT { x = r.left, y = r.bottom },
            }).ToArray();
            return rc;
        }

        public static RECERR kRecAddZoneRect(IntPtr h, IMAGEINDEX imageindex, RECT rect, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            List<RECT> rects = new List<RECT>(UzLayout(page, index, d));
            rects.Add(rect);
            return UzSetLayout(page, index, d, rects);
        }

        public static RECERR kRecSubZoneRect(IntPtr h, IMAGEINDEX imageindex, RECT rect, int index)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            List<RECT> rects = new List<RECT>();
            foreach (RECT r in UzLayout(page, index, d))
                UzSubtract(rects, r, rect);
            return UzSetLayout(page, index, d, rects);
        }

        public static RECERR kRecGetZoneName(IntPtr h, int index, out string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            name = d == null ? null : d.Name;
            return rc;
        }

        public static RECERR kRecSetZoneName(IntPtr h, int index, string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.Name = name == null ? "" : name;
            return rc;
        }

        public static RECERR kRecGetZoneFormFieldName(IntPtr h, int index, out string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            name = d == null ? null : d.FieldName;
            return rc;
        }

        public static RECERR kRecSetZoneFormFieldName(IntPtr h, int index, string name)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.FieldName = name == null ? "" : name;
            return rc;
        }

        public static RECERR kRecGetZoneAttribute(IntPtr h, int index, string key, out string value)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            int at = d == null ? -1 : d.Attributes.FindIndex(a => a.Key == key);
            value = at < 0 ? null : d.Attributes[at].Value;
            return rc != RECERR.REC_OK || at >= 0 ? rc : Fail(RECERR.ERR_NOT_FOUND, "no zone attribute " + key);
        }

        /// <summary>Sets an attribute of a zone; a null value removes it.</summary>
        public static RECERR kRecSetZoneAttribute(IntPtr h, int index, string key, string value)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            if (string.IsNullOrEmpty(key))
                return Fail(RECERR.ERR_PARAMETER, "empty attribute key");
            int at = d.Attributes.FindIndex(a => a.Key == key);
            if (value == null && at >= 0)
                d.Attributes.RemoveAt(at);
            else if (value != null && at >= 0)
                d.Attributes[at] = new KeyValuePair<string, string>(key, value);
            else if (value != null)
                d.Attributes.Add(new KeyValuePair<string, string>(key, value));
            return Ok();
        }

        /// <summary>The attribute after key (the first one for a null key); newKey is null at the end.</summary>
        public static RECERR kRecGetNextZoneAttribute(IntPtr h, int index, string key, out string newKey, out string value)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            int at = d == null ? -1 : key == null ? 0 : d.Attributes.FindIndex(a => a.Key == key) + 1;
            bool has = at >= 0 && d != null && at < d.Attributes.Count && (key == null || at > 0);
            newKey = has ? d.Attributes[at].Key : null;
            value = has ? d.Attributes[at].Value : null;
            return rc;
        }

        /// <summary>The zone's own barcode types, or the setting's when the zone has none.</summary>
        public static RECERR kRecGetZoneBarTypes(int sid, IntPtr h, int index, out BAR_ENA[] types, out bool barbinary, out bool zonelevel)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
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

        public static RECERR kRecSetZoneBarTypes(IntPtr h, int index, BAR_ENA[] types, bool barbinary)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
            {
                d.BarTypes = types == null ? null : (BAR_ENA[])types.Clone();
                d.BarBinary = barbinary;
            }
            return rc;
        }

        public static RECERR kRecGetZoneRefAnchors(IntPtr h, int index, out int[] indexes)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            indexes = d == null ? null : (int[])d.RefAnchors.Clone();
            return rc;
        }

        public static RECERR kRecSetZoneRefAnchors(IntPtr h, int index, int[] indexes)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            indexes = indexes == null ? new int[0] : indexes;
            if (indexes.Any(i => i < 0 || i >= page.UserZoneList.Count || i == index))
                return Fail(RECERR.ERR_PARAMETER, "reference anchor is not another user zone");
            d.RefAnchors = (int[])indexes.Clone();
            return Ok();
        }

        public static RECERR kRecGetAnchorInfo(IntPtr h, int index, ref ANCHORCONTENT content, ref ANCHORTYPE type)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
            {
                content = d.Content;
                type = d.Type;
            }
            return rc;
        }

        public static RECERR kRecSetAnchorContent(IntPtr h, int index, ANCHORCONTENT content)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.Content = content;
            return rc;
        }

        public static RECERR kRecSetAnchorType(IntPtr h, int index, ANCHORTYPE type)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.Type = type;
            return rc;
        }

        public static RECERR kRecGetAnchorText(IntPtr h, int index, out string text)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            text = d == null ? null : d.Text;
            return rc;
        }

        public static RECERR kRecSetAnchorText(IntPtr h, int index, string text)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.Text = text == null ? "" : text;
            return rc;
        }

        public static RECERR kRecGetAnchorRegExp(IntPtr h, int index, out string regexp)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            regexp = d == null ? null : d.RegExp;
            return rc;
        }

        public static RECERR kRecSetAnchorRegExp(IntPtr h, int index, string regexp)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.RegExp = regexp == null ? "" : regexp;
            return rc;
        }

        public static RECERR kRecGetAnchorDrift(IntPtr h, IMAGEINDEX imageindex, int index, out SIZE size)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            size = d == null ? new SIZE() : d.Drift;
            return rc;
        }

        public static RECERR kRecSetAnchorDrift(IntPtr h, IMAGEINDEX imageindex, int index, SIZE size)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.Drift = size;
            return rc;
        }

        public static RECERR kRecGetAnchorFlag(IntPtr h, int index, ANCHORFLAG flag, out bool value)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            value = d != null && (d.Flags & (int)flag) != 0;
            return rc;
        }

        public static RECERR kRecSetAnchorFlag(IntPtr h, int index, ANCHORFLAG flag, bool value)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.Flags = value ? d.Flags | (int)flag : d.Flags & ~(int)flag;
            return rc;
        }

        public static RECERR kRecGetAnchorRefPoint(IntPtr h, int index, out ANCHOR_REF_POINT refpoint)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            refpoint = d == null ? ANCHOR_REF_POINT.ANCHOR_REF_POINT_NULL : d.RefPoint;
            return rc;
        }

        public static RECERR kRecSetAnchorRefPoint(IntPtr h, int index, ANCHOR_REF_POINT refpoint)
        {
            StubPage page;
            UserZoneData d;
            RECERR rc = UzAt(h, index, out page, out d);
            if (d != null)
                d.RefPoint = refpoint;
            return rc;
        }

        /// <summary>Reorders the user zones: the zone at order[i] becomes zone i.</summary>
        public static RECERR kRecSetZoneOrder(IntPtr h, int[] order)
        {
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            UserZoneStore s = UzStore(page);
            int n = s.Zones.Count;
            if (order == null || order.Length != n || order.Distinct().Count() != n || order.Any(i => i < 0 || i >= n))
                return Fail(RECERR.ERR_PARAMETER, "the order is not a permutation of the user zones");
            List<ZONE> zones = order.Select(i => page.UserZoneList[i]).ToList();
            List<UserZoneData> data = order.Select(i => s.Zones[i]).ToList();
            page.UserZoneList.Clear();
            page.UserZoneList.AddRange(zones);
            s.Zones = data;
            UzRemap(s, i => Array.IndexOf(order, i));
            return Ok();
        }

        static string UzInts(IEnumerable<int> values)
        {
            return string.Join(",", values);
        }

        static int[] UzInts(string text)
        {
            return string.IsNullOrEmpty(text) ? new int[0] : text.Split(',').Select(int.Parse).ToArray();
        }

        public static RECERR kRecSaveZones(IntPtr h, string filename)
        {
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            UserZoneStore s = UzStore(page);
            XElement root = new XElement("Zones", new XAttribute("dropout", s.DropOut));
            for (int i = 0; i < s.Zones.Count; i++)
            {
                UserZoneData d = s.Zones[i];
                root.Add(new XElement("Zone",
                    new XAttribute("name", d.Name), new XAttribute("field", d.FieldName),
                    new XAttribute("layout", string.Join(";", UzLayout(page, i, d).Select(r => UzInts(new[] { r.left, r.top, r.right, r.bottom })))),
                    d.BarTypes == null ? null : new XAttribute("bars", UzInts(d.BarTypes.Select(b => (int)b))),
                    new XAttribute("barbinary", d.BarBinary), new XAttribute("content", (int)d.Content),
                    new XAttribute("type", (int)d.Type), new XAttribute("text", d.Text), new XAttribute("regexp", d.RegExp),
                    new XAttribute("drift", UzInts(new[] { d.Drift.cx, d.Drift.cy })), new XAttribute("flags", d.Flags),
                    new XAttribute("refpoint", (int)d.RefPoint), new XAttribute("refs", UzInts(d.RefAnchors)),
                    d.Attributes.Select(a => new XElement("Attr", new XAttribute("key", a.Key), new XAttribute("value", a.Value)))));
            }
            return WriteFileBytes(filename, Encoding.UTF8.GetBytes(root.ToString()));
        }

        /// <summary>Replaces the page's user zones with those of a file written by kRecSaveZones.</summary>
        public static RECERR kRecLoadZones(IntPtr h, string filename)
        {
            StubPage page = StubPage.Of(h);
            if (page == null)
                return BadHandle(h);
            byte[] bytes = ReadFileBytes(filename);
            if (bytes == null)
                return NoFile(filename);
            List<ZONE> zones = new List<ZONE>();
            UserZoneStore s = new UserZoneStore();
            try
            {
                XElement root = XElement.Parse(Encoding.UTF8.GetString(bytes));
                s.DropOut = (int)root.Attribute("dropout");
                foreach (XElement z in root.Elements("Zone"))
                {
                    int[] drift = UzInts((string)z.Attribute("drift"));
                    UserZoneData d = new UserZoneData
                    {
                        Name = (string)z.Attribute("name"), FieldName = (string)z.Attribute("field"),
                        Layout = ((string)z.Attribute("layout")).Split(';').Select(UzInts).Select(v => new RECT(v[0], v[1], v[2], v[3])).ToList(),
                        BarTypes = z.Attribute("bars") == null ? null : UzInts((string)z.Attribute("bars")).Select(b => (BAR_ENA)b).ToArray(),
                        BarBinary = (bool)z.Attribute("barbinary"), Content = (ANCHORCONTENT)(int)z.Attribute("content"),
                        Type = (ANCHORTYPE)(int)z.Attribute("type"), Text = (string)z.Attribute("text"), RegExp = (string)z.Attribute("regexp"),
                        Drift = new SIZE(drift[0], drift[1]), Flags = (int)z.Attribute("flags"),
                        RefPoint = (ANCHOR_REF_POINT)(int)z.Attribute("refpoint"), RefAnchors = UzInts((string)z.Attribute("refs")),
                        Attributes = z.Elements("Attr").Select(a => new KeyValuePair<string, string>((string)a.Attribute("key"), (string)a.Attribute("value"))).ToList(),
                    };
                    zones.Add(new ZONE { rectBound = UzUnion(d.Layout) });
                    s.Zones.Add(d);
                }
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "not a zone file: " + filename + " (" + e.Message + ")");
            }
            page.UserZoneList.Clear();
            page.UserZoneList.AddRange(zones);
            userZoneStores.Remove(page);
            userZoneStores.Add(page, s);
            return Ok();
        }
    }
}
