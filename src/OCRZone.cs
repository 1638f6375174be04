/*
 * The zones the engine located or recognized on a page. An OCRZone, like the user zones, keeps only
 * its Page and forwards each member to a Page method, which finds the engine zone by the object's
 * position in the page's OCR zone list. OCRZones is the page-level collection and carries the
 * events that report OCR zone changes.
 */
using Normenex.OmniPage.CSDK.ArgTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// A located zone of a page: geometry, attributes, names, table cells and recognized text.
    /// </summary>
    public class OCRZone : Zone
    {
        [SecuritySafeCritical]
        internal OCRZone(Page p) : base(p)
        {
        }

        /// <summary>Index inside the page's OCR zones, or -1 when the zone is no longer there.</summary>
        public override int Index
        {
            [SecuritySafeCritical]
            get
            {
                int index = page.GetOCRZoneIndex(this);
                return index != int.MinValue ? index : -1;
            }
        }

        public override string Name
        {
            [SecuritySafeCritical]
            get { return page.GetOCRZoneName(this); }
            [SecuritySafeCritical]
            set { page.SetOCRZoneName(value, this); }
        }

        public override string FormFieldName
        {
            [SecuritySafeCritical]
            get { return page.GetOCRZoneFormFieldName(this); }
            [SecuritySafeCritical]
            set { page.SetOCRZoneFormFieldName(value, this); }
        }

        [SecuritySafeCritical]
        public override ZONE GetZoneInfo(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE)
        {
            return page.GetOCRZoneInfo(imageindex, this);
        }

        [SecuritySafeCritical]
        public override RECT[] GetLayout(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE)
        {
            return page.GetOCRZoneLayout(imageindex, this);
        }

        [SecuritySafeCritical]
        public override POINT[] GetNodeArray(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE)
        {
            return page.GetOCRZoneNodeArray(imageindex, this);
        }

        [SecuritySafeCritical]
        public override string GetAttribute(string key)
        {
            return page.GetOCRZoneAttribute(key, this);
        }

        public override Dictionary<string, string> Attributes
        {
            [SecuritySafeCritical]
            get { return page.GetOCRZoneAttributes(this); }
        }

        [SecuritySafeCritical]
        public override BAR_ENA[] GetBarTypes(out bool binary, out bool zonelevel)
        {
            return page.GetOCRZoneBarTypes(this, out binary, out zonelevel);
        }

        /// <summary>Change the zone's definition.</summary>
        [SecuritySafeCritical]
        public void Update(ZONE zoneinfo, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE)
        {
            page.UpdateOCRZone(imageindex, zoneinfo, this);
        }

        /// <summary>Recognized text of the zone.</summary>
        public string Text
        {
            [SecuritySafeCritical]
            get { return page.GetOCRZoneText(this); }
        }

        /// <summary>Data of the zone.</summary>
        [SecuritySafeCritical]
        public ZONEDATA GetZoneData(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE)
        {
            return page.GetOCRZoneData(this, imageindex);
        }

        /// <summary>Number of table cells in the zone.</summary>
        public int TableCellCount
        {
            [SecuritySafeCritical]
            get { return page.GetOCRTableCellCount(this); }
        }

        /// <summary>Rows and columns of the zone's table (0 when there is none).</summary>
        [SecuritySafeCritical]
        public void GetTableDimensions(out int rows, out int columns)
        {
            page.GetOCRTableDimensions(this, out rows, out columns);
        }

        /// <summary>Table cells of the zone.</summary>
        [SecuritySafeCritical]
        public CELL_INFO[] GetTableCells(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE)
        {
            return page.GetOCRTableCells(this, imageindex);
        }

        /// <summary>Recognized text of a table cell.</summary>
        [SecuritySafeCritical]
        public string GetCellText(int cellId)
        {
            return page.GetOCRTableCellText(this, cellId);
        }

        [SecuritySafeCritical]
        public string GetCellName(int cellId)
        {
            string name = "";
            page.GetOCRTableCellName(this, cellId, out name);
            return name;
        }

        [SecuritySafeCritical]
        public void SetCellName(int cellId, string name)
        {
            page.SetOCRTableCellName(this, cellId, name);
        }
    }

    /// <summary>
    /// The located zones of a page. It keeps no list of its own: Count, the indexer and
    /// enumeration read the Page at each call.
    /// </summary>
    public class OCRZones : IEnumerable
    {
        internal Page page;

        [SecuritySafeCritical]
        internal OCRZones(Page p)
        {
            page = p;
        }

        /// <summary>Fires when a zone has been changed.</summary>
        public event Action<OCRZone> ZoneChanged;

        [SecuritySafeCritical]
        internal void FireZoneChanged(OCRZone zone)
        {
            try
            {
                if (ZoneChanged != null) ZoneChanged(zone);
            }
            catch
            {
                // do nothing -- client didnt handle our events
            }
        }

        /// <summary>Fires when all zones became invalid.</summary>
        public event Action AllZonesInvalid;

        [SecuritySafeCritical]
        internal void FireAllZonesInvalid()
        {
            try
            {
                if (AllZonesInvalid != null) AllZonesInvalid();
            }
            catch
            {
                // do nothing -- client didnt handle our events
            }
        }

        public IEnumerator GetEnumerator()
        {
            return page.GetOCRZones().GetEnumerator();
        }

        public int Count
        {
            [SecuritySafeCritical]
            get { return page.GetOCRZoneCount(); }
        }

        public OCRZone this[int index]
        {
            [SecuritySafeCritical]
            get { return page.GetOCRZone(index); }
        }

        /// <summary>Copy the OCR zones into the user zones.</summary>
        [SecuritySafeCritical]
        public void CopyToUserZones()
        {
            page.CopyOCRZones();
        }

        /// <summary>Save the OCR zones to a zone file.</summary>
        [SecuritySafeCritical]
        public void Save(string filename)
        {
            page.SaveOCRZones(filename);
        }
    }
}
