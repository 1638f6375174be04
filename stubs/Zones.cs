/*
 * Stand-in of the native OCR engine's C API: zones of a page. No OCR and no scanner hardware;
 * the page keeps its user zones and located (OCR) zones in memory, and zone files are written
 * and read back as XML.
 */
using System.Collections.Generic;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    internal partial class StubPage
    {
        /// <summary>User zones in zone order.</summary>
        internal List<ZONE> UserZoneList = new List<ZONE>();
        /// <summary>Zones found by kRecLocateZones or recognition.</summary>
        internal List<ZONE> OcrZoneList = new List<ZONE>();

        partial void CloneZoneParts(StubPage copy)
        {
            copy.UserZoneList = new List<ZONE>(UserZoneList);
            copy.OcrZoneList = new List<ZONE>(OcrZoneList);
            RecAPI.CopyUserZoneData(this, copy);
            RecAPI.TbCopyTables(this, copy);
        }
    }
}
