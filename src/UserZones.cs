/*
 * Models the user-defined zones of one page as thin handles. Zone, UserZone, InputZone and
 * AnchorZone objects keep only a reference to their Page. Apart from the Page property, each
 * member forwards to a Page method and passes the zone object itself, so the Page can tell which
 * engine zone is meant. Zone offers read-only queries. UserZone adds naming, attributes, barcode
 * types and deletion. InputZone adds geometry, reference anchors, comb and table editing, and
 * AnchorZone adds anchor matching settings. UserZones is the page-level collection that counts,
 * indexes, searches, inserts and deletes zones through the same Page, and carries the events that
 * report zone changes.
 */
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security;

namespace Normenex.OmniPage.CSDK.Objects {
  /// <summary>
  /// Root of the zone handles. It defines the queries that work for any zone and leaves Name and
  /// FormFieldName abstract; UserZone implements both. Its constructor is internal, as are those of
  /// all subclasses, so code outside this assembly cannot construct zones itself.
  /// </summary>
  public abstract class Zone {
    /// <summary>
    /// The only state a zone holds. It is set once by the constructor and is the target of every
    /// forwarded call, so zone data always lives with the Page and never in this object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Page page;

    public abstract string Name { [SecuritySafeCritical] get; [SecuritySafeCritical] set; }
    public abstract string FormFieldName { [SecuritySafeCritical] get; [SecuritySafeCritical] set; }

    [SecuritySafeCritical]
    internal Zone(Page p) {
      page = p;
    }

    /// <summary>
    /// Page this zone is in.
    /// </summary>
    public Page Page {
      [SecuritySafeCritical]
      get { return page; }
    }

    /// <summary>
    /// Index inside user zones 
    /// </summary>
    public virtual int Index {
      [SecuritySafeCritical]
      get {
        // Page reports a zone it cannot place with int.MinValue, and this getter maps that value
        // to -1. A zone that is found returns its position unchanged; for example, the third zone
        // reads as 2 because indexes are zero-based.
        var index = page.GetUserZoneIndex(this);
        if (index != int.MinValue)
          return index;
        return -1;
      }
    }

    /// <summary>
    /// Query current zone info structure.
    /// <param name="imageindex">
    /// Specify processing stage (WORKINGIMAGE = after kImgFlipDeskew and kImgClear, ORIGINALIMAGE = supplied image).
    /// </param>
    /// </summary>
    [SecuritySafeCritical]
    public virtual ZONE GetZoneInfo(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Defaults to ORIGINALIMAGE, so coordinates come back in the supplied image's geometry
      // unless WORKINGIMAGE is requested. Every imageindex parameter in this file has the same
      // default, so a caller who works in the working image must pass WORKINGIMAGE each time.
      return page.GetUserZoneInfo(imageindex, this);
    }

    /// <summary>
    /// Query rectangle layout. This function is useful to get the probable detail areas of a letter.
    /// <param name="imageindex">
    /// Specify processing stage (WORKINGIMAGE = after kImgFlipDeskew and kImgClear, ORIGINALIMAGE = supplied image).
    /// </param>
    /// </summary>
    [SecuritySafeCritical]
    public virtual RECT[] GetLayout(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      return page.GetUserZoneLayout(imageindex, this);
    }
    /// <summary>
    /// Query handwriting trajectory. Array of points that define the singular trajectory parts
    /// (if more than one made up the request symbol). Trajectory points are separated by PT_UNDEFINED elements.
    /// Trajectory parts are given in the same anonym (rotation) coordinates like the preprocessed image.
    /// <param name="imageindex">
    /// Specify processing stage (WORKINGIMAGE = after kImgFlipDeskew and kImgClear, ORIGINALIMAGE = supplied image).
    /// </param>
    /// </summary>
    [SecuritySafeCritical]
    public virtual POINT[] GetNodeArray(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      return page.GetUserZoneNodeArray(imageindex, this);
    }
    /// <summary>
    /// Query attribute from zone. The BCR data file 'bcrzone.cfg' defines a list supported
    /// ZONE.ATTRIBUTE.TOKEN-tokens and some additional predefined tokens in section 'TokenList'.
    /// </summary>
    /// <param name="key">Token</param>
    /// <returns>Value</returns>
    [SecuritySafeCritical]
    public virtual string GetAttribute(string key) {
      // Read-only counterpart of UserZone.SetAttribute. The key goes to Page unchanged, and the
      // lookup happens there.
      return page.GetUserZoneAttribute(key, this);
    }

    /// <summary>
    /// Enumerate zone attributes
    /// </summary>
    public virtual Dictionary<string, string> Attributes {
      [SecuritySafeCritical]
      get {
        return page.GetUserZoneAttributes(this);
      }
    }

    /// <summary>
    /// Query zone related barcode types.
    /// </summary>
    [SecuritySafeCritical]
    public virtual BAR_ENA[] GetBarTypes(out bool binary, out bool zonelevel) {
      // Both out values are filled by Page together with the returned types. The binary flag
      // corresponds to the flag that UserZone.SetBarTypes takes.
      return page.GetUserZoneBarTypes(this, out binary, out zonelevel);
    }
  }

  /// <summary>
  /// Adds the editable members shared by input and anchor zones. Name and FormFieldName read and
  /// write through Page on every access and keep no local copy, so two handles to the same zone see
  /// the same values.
  /// </summary>
  public abstract class UserZone : Zone {
    [SecuritySafeCritical]
    internal UserZone(Page p) : base(p) {
    }
    /// <summary>
    /// Set or delete attribute from zone. The BCR data file 'bcrzone.cfg' defines list supported
    /// ZONE.ATTRIBUTE.TOKEN-tokens and some additional predefined tokens in section 'TokenList'.
    /// <para />
    /// Attribute values are retrieved via the kRecGetUserZoneAttrib function and can be used by the application to drive it's behaviour or user interface.
    /// The following tokens are predefined by the BCR data file bcrzone.cfg .
    /// Use the Attribute Browser to inspect their actual values on the fly
    /// <para></para>
    /// EMAIL<para></para>
    /// Address extracted from zone by OEM specific matching funktion<para></para>
    /// PHONE_NUMBER<para></para>
    /// Same is given for phones (currently no structure is built) and fax.<para></para>
    /// PERSONAL_NAME<para></para>
    /// Persons name it can contain also additional information like a phone extension, a title, etc.<para></para>
    /// JOB_TITLE<para></para>
    /// Like 'chief executive officer'<para></para>
    /// COMPANY_NAME<para></para>
    /// 
    /// TAX_FORMAT_ENU, TAX_FORMAT_DEU<para></para>
    /// Tax number in US or German format.
    /// </summary>
    /// <param name="key">Attribute token to set</param>
    /// <param name="value">Attribute text</param>
    [SecuritySafeCritical]
    public void SetAttribute(string key, string value) {
      // Arguments reach Page in the order key, value, zone. Most Page calls in UserZone and
      // AnchorZone put the zone last, while the comb and table calls in InputZone put it first.
      page.SetUserZoneAttribute(key, value, this);
    }
    /// <summary>
    /// Zone name.
    /// </summary>
    public override string Name {
      [SecuritySafeCritical]
      get {
        // Names need not be unique. UserZones' string indexer returns every zone that carries a
        // given name.
        return page.GetUserZoneName(this);
      }
      [SecuritySafeCritical]
      set {
        page.SetUserZoneName(value, this);
      }
    }

    /// <summary>
    /// Zone related form field name.
    /// </summary>
    public override string FormFieldName {
      [SecuritySafeCritical]
      get {
        return page.GetUserZoneFormFieldName(this);
      }
      [SecuritySafeCritical]
      set {
        page.SetUserZoneFormFieldName(value, this);
      }
    }
    /// <summary>
    /// Specify barcode types for the zone.
    /// </summary>
    [SecuritySafeCritical]
    public void SetBarTypes(BAR_ENA[] bartypes, bool binary) {
      // Page.SetZoneBarTypes takes the types, then the zone, then the binary flag, which differs
      // from the order this method declares.
      page.SetZoneBarTypes(bartypes, this, binary);
    }
    /// <summary>
    /// Delete a user defined zone.
    /// </summary>
    [SecuritySafeCritical]
    public void Delete() {
      // Makes the same Page call as UserZones.Delete(zone), so deleting through the zone or
      // through the collection takes the same path.
      page.DeleteUserZone(this);
    }
  }
  /// <summary>
  /// Collection of zones. There are InputZone (the regular zone for page processing)
  /// and AnchorZone (these define that when the given text exists the page is considered existing and will be processed).
  /// </summary>
  public class UserZones : IEnumerable {
    /// <summary>
    /// Page whose zones this collection represents. The collection keeps no list of its own, so
    /// Count, the indexers and enumeration reflect the Page at the moment of each call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Page page;
    /// <summary>
    /// Construct UserZones object.
    /// </summary>
    /// <param name="p"></param>
    [SecuritySafeCritical]
    internal UserZones(Page p) {
      page = p;
    }
    /// <summary>
    /// Fires when a zone has been changed
    /// </summary>
    public event Action<UserZone> ZoneChanged;
    /// <summary>
    /// The Fire methods are internal, so only code in this assembly raises these events. Each one
    /// catches and discards any exception from a handler, so the exception does not reach the code
    /// that raised the event. A multicast delegate stops at the first handler that throws, though,
    /// so later subscribers to that event are skipped for that firing.
    /// </summary>
    [SecuritySafeCritical]
    internal void FireZoneChanged(UserZone zone) {
      try {
        if (ZoneChanged != null) ZoneChanged(zone);
      }
      catch {
        // do nothing -- client didnt handle our events
      }
    }

    /// <summary>
    /// Fires when a new zone has been added
    /// </summary>
    public event Action<UserZone> ZoneAdded;
    [SecuritySafeCritical]
    internal void FireZoneAdded(UserZone zone) {
      try {
        if (ZoneAdded != null) ZoneAdded(zone);
      }
      catch {
        // do nothing -- client didnt handle our events
      }
    }

    /// <summary>
    /// Fires when a zone has been deleted
    /// </summary>
    public event Action<UserZone> ZoneDeleted;
    [SecuritySafeCritical]
    internal void FireZoneDeleted(UserZone zone) {
      try {
        if (ZoneDeleted != null) ZoneDeleted(zone);
      }
      catch {
        // do nothing -- client didnt handle our events
      }
    }

    /// <summary>
    /// Fires when all zones became invalid
    /// </summary>
    public event Action AllZonesInvalid;
    /// <summary>
    /// Uses the same catch-all as the other Fire methods. This event carries no zone argument, so a
    /// handler that needs to know which zones exist afterwards has to query the collection again.
    /// </summary>
    [SecuritySafeCritical]
    internal void FireAllZonesInvalid() {
      try {
        if (AllZonesInvalid != null) AllZonesInvalid();
      }
      catch {
        // do nothing -- client didnt handle our events
      }
    }

    /// <summary>
    /// Enumerate all user defined zones.
    /// </summary>
    public IEnumerator GetEnumerator() {
      // Enumerates whatever collection Page.GetUserZones returns at the time of the call.
      return page.GetUserZones().GetEnumerator();
    }

    /// <summary>
    /// Number of user defined zones.
    /// </summary>
    public int Count {
      [SecuritySafeCritical]
      get {
        // Queries Page on every read, so a loop that deletes zones while comparing against Count
        // sees the count shrink as it runs.
        return page.GetUserZoneCount();
      }
    }

    /// <summary>
    /// Access a specific zone.
    /// </summary>
    /// <param name="index">Zero-based zone index</param>
    public UserZone this[int index] {
      [SecuritySafeCritical]
      get {
        // The zero-based index is passed to Page unchanged, and range handling is left to Page.
        return page.GetUserZone(index);
      }
    }

    /// <summary>
    /// Zone defining drop out color (read-only)
    /// </summary>
    public UserZone DropOutColorZone {
      [SecuritySafeCritical]
      get {
        // Read-only here. A drop-out colour zone is defined with InsertDropOutColorZone, and
        // InputZone.IsDropOutColor compares against the result of this same Page call.
        return page.GetDropOutColorZone();
      }
    }

    /// <summary>
    /// Get zones by zone name. User zones can have the same names.
    /// </summary>
    /// <param name="name">Name to search for</param>
    public UserZone[] this[string name] {
      [SecuritySafeCritical]
      get {
        return page.GetUserZonesByName(name);
      }
    }

    /// <summary>
    /// Define new OCR or ICR input zone. IMPORTANT:
    /// If you use no workarea for iImage during creation you must set the zone's coordinates relevant to analog workarea ! 
    /// (and disable vdkFlipAndDeskew or use the SetParameter !). 
    /// However currently we strongly advise you to use vdkFlipAndDeskew and to compute zoneinfo depending on returned workarea !
    /// </summary>
    /// <param name="zone">Zone geometry</param>
    /// <param name="index">Zone index to insert. -1 to append</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    /// <returns></returns>
    [SecuritySafeCritical]
    public InputZone InsertInputZone(ZONE zone, int index = -1, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Parameters reach Page in the order imageindex, zone, index, which differs from the order
      // this method declares.
      return page.InsertInputZone(imageindex, zone, index);
    }
    /// <summary>
    /// Define new dropout color zone.
    /// </summary>
    /// <param name="rect">Dimensions</param>
    /// <param name="index">Zone index to insert. -1 to append</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    /// <returns></returns>
    [SecuritySafeCritical]
    public InputZone InsertDropOutColorZone(RECT rect, int index = -1, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Returns an InputZone, so the new zone supports every input zone operation. Its
      // IsDropOutColor is true only if DropOutColorZone hands back this same object.
      return page.InsertDropOutColorZone(imageindex, rect, index);
    }
    /// <summary>
    /// Define new anchor zone. An AnchorZone is an input zone. 
    /// NOTE: 
    /// If there is a special AnchorZone defined on the current page the other InputZones will be handled 
    /// only if this AnchorZone exists on the current page. It must be found by vdkMatchingRun by the Text or RegExp parameter.
    /// </summary>
    /// <param name="content"></param>
    /// <param name="type"></param>
    /// <param name="index">Zone index to insert. -1 to append</param>
    /// <returns></returns>
    [SecuritySafeCritical]
    public AnchorZone InsertAnchorZone(ANCHORCONTENT content, ANCHORTYPE type, int index = -1) {
      // Takes no rectangle. AnchorZone.Update is the member that sets an anchor zone's dimensions
      // afterwards.
      return page.InsertAnchorZone(content, type, index);
    }
    /// <summary>
    /// Delete all user defined zones.
    /// </summary>
    [SecuritySafeCritical]
    public void DeleteAll() {
      // Removes all user zones with one Page call instead of deleting them one at a time.
      page.DeleteAllUserZones();
    }
    /// <summary>
    /// Delete a particular user defined zone.
    /// </summary>
    [SecuritySafeCritical]
    public void Delete(UserZone zone) {
      // Same Page call as UserZone.Delete.
      page.DeleteUserZone(zone);
    }
  }

  /// <summary>
  /// Zone in a page. Input zone is the base for most zone objects.
  /// </summary>
  public class InputZone : UserZone {
    [SecuritySafeCritical]
    internal InputZone(Page p) : base(p) {
    }
    /// <summary>
    /// Update data of an input zone.
    /// </summary>
    /// <param name="zoneinfo">Zone data</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    [SecuritySafeCritical]
    public void Update(ZONE zoneinfo, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Takes a full ZONE structure in the domain chosen by imageindex. AnchorZone.Update, by
      // contrast, takes only a rectangle.
      page.UpdateUserZone(imageindex, zoneinfo, this);
    }
    /// <summary>
    /// Add rectangle to zone.
    /// </summary>
    /// <param name="rect">Additional rectangle to account. This must be inside the parent zone rectangle.</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    [SecuritySafeCritical]
    public void AddRect(RECT rect, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // SubRect below is the counterpart that removes an area. Both take the rectangle in the
      // domain chosen by imageindex, so mixing domains between calls mixes coordinate systems.
      page.AddUserZoneRect(imageindex, rect, this);
    }
    /// <summary>
    /// If you have detected regions inside given input zones during a preprocessing
    /// step you may use this function to remove the detected region from the input zone dimensions.
    /// </summary>
    /// <param name="rect">Detected rectangle that shall not be not part of a vdk rectangle.</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    [SecuritySafeCritical]
    public void SubRect(RECT rect, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      page.SubUserZoneRect(imageindex, rect, this);
    }

    /// <summary>
    /// Use this function for organising a user layout of a handwriting/machine print intention. This is useful for telling to engine that the gested symbols
    /// are not within their normal layout (optimized for AblockA) bucause you want make things by own analysis. Use it always in addition to SetNodeArray,
    /// if you want hand over a directed contour instead an image.
    /// Note: Take care that all intentions within the active input zone or domain are covered.
    /// </summary>
    /// <param name="rects">Rectangle arrays</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    [SecuritySafeCritical]
    public void SetLayout(RECT[] rects, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Setter counterpart of Zone.GetLayout, taking the rectangles in the domain chosen by
      // imageindex.
      page.SetUserZoneLayout(imageindex, rects, this);
    }
    /// <summary>
    /// Get list of reference anchors.
    /// </summary>
    [SecuritySafeCritical]
    public UserZone[] GetRefAnchors() {
      // Returns UserZone handles, so an anchor in the list may be of either user zone type.
      return page.GetUserZoneRefAnchors(this);
    }
    /// <summary>
    /// Define reference anchors.
    /// </summary>
    /// <param name="mode">Match behaviour. <seealso cref="REF_ANCHOR_MODE"/></param>
    /// <param name="anchors">Reference anchor list</param>
    [SecuritySafeCritical]
    public void SetRefAnchors(REF_ANCHOR_MODE mode, UserZone[] anchors) {
      // Arguments reach Page in the order mode, anchors, zone.
      page.SetUserZoneRefAnchors(mode, anchors, this);
    }

    /// <summary>
    /// Dropout color zone ?
    /// </summary>
    public bool IsDropOutColor {
      [SecuritySafeCritical]
      get {
        // Reference comparison: neither Zone nor UserZone overloads ==, so this is true only when
        // Page returns this very object as the drop-out colour zone.
        return page.GetDropOutColorZone() == this;
      }
    }


    /// <summary>
    /// Determine comb cell location.
    /// </summary>
    [SecuritySafeCritical]
    public void LocateComb() {
      // LocateComb and CreateCombInfo both set up comb information for this zone. CombCellCount
      // then gives the array size that SetCombCells and GetCombCells work with.
      page.LocateComb(this);
    }

    /// <summary>
    /// Create new Comb info. After calling you have to specify cell splits by SetCombCells
    /// </summary>
    /// <param name="hastopborder">Has top border</param>
    /// <param name="splitterHeight">Multiplier for estimated cell height</param>
    [SecuritySafeCritical]
    public void CreateCombInfo(bool hastopborder, COMB_SPLITTER_HEIGHT splitterHeight) {
      page.CreateCombInfo(this, hastopborder, splitterHeight);
    }
    /// <summary>
    /// Delete comb info. Removes comb info from the zone, but will not
    /// destroy fields that were most likely recognised as comb via OCR_LANGUAGE.COMB
    /// </summary>
    [SecuritySafeCritical]
    public void DeleteCombInfo() {
      page.DeleteCombInfo(this);
    }
    /// <summary>
    /// Is comb zone?
    /// </summary>
    public bool IsComb {
      [SecuritySafeCritical]
      get {
        return page.IsComb(this);
      }
    }
    /// <summary>
    /// Return the number of cells/fields included in an active comb or 0 if no comb information is avaliable or active.
    /// </summary>
    public int CombCellCount {
      [SecuritySafeCritical]
      get {
        // Check this before building the array for SetCombCells. For example, a comb with 8 boxes
        // gives 8, and SetCombCells then needs exactly 8 COMB_CELL_INFO entries.
        return page.GetCombCellCount(this);
      }
    }
    /// <summary>
    /// Set comb zone parameters. Comb zones have to be preprocessed before using this function.
    /// </summary>
    /// <param name="hastopborder">Does the underline have a top border?</param>
    /// <param name="splitterHeight">Multiplicator for estimated cleic height.</param>
    [SecuritySafeCritical]
    public void SetCombInfo(bool hastopborder, COMB_SPLITTER_HEIGHT splitterHeight) {
      page.SetCombInfo(this, hastopborder, splitterHeight);
    }
    /// <summary>
    /// Query comb zone parameters. Comb zones need to be preprocessed before using this function.
    /// </summary>
    /// <param name="hastopborder">Does the underline have a top border?</param>
    /// <param name="splitterHeight">Multiplicator for estimated cleic height.</param>
    [SecuritySafeCritical]
    public void GetCombInfo(out bool hastopborder, out COMB_SPLITTER_HEIGHT splitterHeight) {
      // Same two values that SetCombInfo takes, returned through out parameters that Page fills.
      page.GetCombInfo(this, out hastopborder, out splitterHeight);
    }
    /// <summary>
    /// Specify comb cell structure. The array length cells must be equal to CombCellCount. Usually an application will perform the following steps: <seealso cref="Page.Flip" />. Retrieve the last workarea from <seealso cref="GetWorkArea" /> at SetZone. Retrieve the preprocessed image at the given workarea by using <seealso cref="GetDIB" /> or in <seealso cref="OCR_LANGUAGE.COMB"/> case you may use <seealso cref="kBitGetNextCombAreaInMemory" />. <seealso cref="Page.LocateComb" /> Examine the CombCellCount value. Define an array of COMB_CELL_INFO of the given size. Examine the bounding rectancles of the CombCellCount by using the cell callback. Write them the given 2 callback parameters on the WORKINGIMAGE indes. <seealso cref="SetCombCells"/>
    /// </summary>
    [SecuritySafeCritical]
    public void SetCombCells(COMB_CELL_INFO[] cells, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Page receives zone, imageindex, cells, in a different order from this method's own
      // parameters.
      page.SetCombCells(this, imageindex, cells);
    }
    /// <summary>
    /// Query comb cell structure. The array length cells must be equal to CombCellCount
    /// </summary>
    [SecuritySafeCritical]
    public COMB_CELL_INFO[] GetCombCells(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      return page.GetCombCells(this, imageindex);
    }

    /// <summary>
    /// Locate a table in the zone.
    /// </summary>
    /// <param name="force"></param>
    [SecuritySafeCritical]
    public void LocateTable(bool force) {
      // force goes to Page unchanged, and its effect is decided there.
      page.LocateTable(this, force);
    }

    /// <summary>
    /// Locate table columns in the zone.
    /// </summary>
    public void LocateTableColumns() {
      page.LocateTableColumns(this);
    }
    /// <summary>
    /// Create table info for the zone.
    /// </summary>
    [SecuritySafeCritical]
    public void CreateTableInfo() {
      page.CreateTableInfo(this);
    }
    /// <summary>
    /// Query the number of cells in a table created by one of the API functions <seealso cref="LocateTable(bool)"/>, <seealso cref="LocateTableColumns()"/> or <seealso cref="CreateTableInfo"/> 
    /// </summary>
    public int TableCellCount {
      [SecuritySafeCritical]
      get {
        // Queries Page on each read, so the value follows any later split or merge.
        return page.GetTableCellCount(this);
      }
    }
    /// <summary>
    /// Query the name of a table cell.
    /// </summary>
    [SecuritySafeCritical]
    public string GetCellName(int cellId) {
      string name = "";
      page.GetTableCellName(this, cellId, out name);
      return name;
    }
    /// <summary>
    /// Set the name of a table cell.
    /// </summary>
    [SecuritySafeCritical]
    public void SetCellName(int cellId, string name) {
      page.SetTableCellName(this, cellId, name);
    }
    /// <summary>
    /// Retrieve the table layout.
    /// Dimensions is the number of columns and rows in the table. If no valid table info is found then 0 values are returned.
    /// <seealso cref="CreateTableInfo()"/> <seealso cref="LocateTable(bool)"/> <seealso cref="LocateTableColumns()"/>
    /// </summary>
    public void GetTableDimensions(out int rows, out int columns) {
      // Both out values are filled by Page. For example, a table of 3 rows and 4 columns gives
      // rows = 3 and columns = 4.
      page.GetTableDimensions(this, out rows, out columns);
    }

    /// <summary>
    /// Specify table cell structure.
    /// </summary>
    [SecuritySafeCritical]
    public void SetTableCells(CELL_INFO[] cells, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      page.SetTableCells(this, imageindex, cells);
    }
    /// <summary>
    /// Query table cell structure.
    /// </summary>
    [SecuritySafeCritical]
    public CELL_INFO[] GetTableCells(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      return page.GetTableCells(this, imageindex);
    }
    /// <summary>
    /// Split table cells inside a rectangle.
    /// </summary>
    [SecuritySafeCritical]
    public void SplitTableCells(bool vertical, RECT rect, POINT position, int linewidth, RLSTYLE linestyle, int linecolor, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // The zone and imageindex come first in the Page call, followed by the remaining arguments
      // in the order this method declares them.
      page.SplitTableCells(this, imageindex, vertical, rect, position, linewidth, linestyle, linecolor);
    }
    /// <summary>
    /// Merge table cells inside a rectangle.
    /// </summary>
    [SecuritySafeCritical]
    public void MergeTableCells(RECT rect, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      page.MergeTableCells(this, imageindex, rect);
    }
    /// <summary>
    /// Query the cell and border at a point of the table.
    /// </summary>
    [SecuritySafeCritical]
    public void GetPointInfoFromTable(POINT point, int xdist, int ydist, out int cellindex, out BORDERINDEX borderindex, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // cellindex and borderindex are outputs that Page fills; point, xdist and ydist are passed
      // on unchanged.
      page.GetPointInfoFromTable(this, imageindex, point, xdist, ydist, out cellindex, out borderindex);
    }
    /// <summary>
    /// Query the tab position of a point in the table.
    /// </summary>
    [SecuritySafeCritical]
    public POINT GetTabPositionInTable(POINT point, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      return page.GetTabPositionInTable(this, imageindex, point);
    }
    /// <summary>
    /// Set the color of a table cell.
    /// </summary>
    [SecuritySafeCritical]
    public void SetTableCellColor(int cellindex, uint color) {
      page.SetTableCellColor(this, cellindex, color);
    }
    /// <summary>
    /// Query the color of a table cell.
    /// </summary>
    [SecuritySafeCritical]
    public uint GetTableCellColor(int cellindex) {
      return page.GetTableCellColor(this, cellindex);
    }
    /// <summary>
    /// Query the horizontal splitters of the table.
    /// </summary>
    [SecuritySafeCritical]
    public int[] GetHorizontalTableSplitters(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Returns an int array in the coordinate domain chosen by imageindex, like the vertical
      // splitters below.
      return page.GetTableHSplitters(this, imageindex);
    }
    /// <summary>
    /// Query the vertical splitters of the table.
    /// </summary>
    [SecuritySafeCritical]
    public int[] GetVerticalTableSplitters(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      return page.GetTableVSplitters(this, imageindex);
    }
    /// <summary>
    /// Move a border of a table cell.
    /// </summary>
    [SecuritySafeCritical]
    public void MoveTableCellBorder(int cellindex, BORDERINDEX borderindex, POINT newposition, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Page receives zone, imageindex, cellindex, borderindex, newposition, so imageindex moves
      // from last to second.
      page.MoveTableCellBorder(this, imageindex, cellindex, borderindex, newposition);
    }
    /// <summary>
    /// Query the drag limits of a table cell border.
    /// </summary>
    [SecuritySafeCritical]
    public void DragTableCellBorder(int cellindex, BORDERINDEX borderindex, out POINT xy, out POINT from, out POINT to, out POINT mmin, out POINT mmax, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // All five POINT values are outputs that Page fills in a single call.
      page.DragTableCellBorder(this, imageindex, cellindex, borderindex, out xy, out from, out to, out mmin, out mmax);
    }
  }

  /// <summary>
  /// This object type is used to implement pagenumber anchor zones. 
  /// pagenumber anchors are defining the area of alldocument page numbers.
  /// <para />
  /// While processing pages of incoming papers for a couple of reasons the processing of a page may depend on a particular number written at a particular location on that image.
  /// To keep the depending collection pages together an anchor zone may be defined which is searched within that document by kRecMatchingRun for a particular number called 'pagenumber'.
  /// As long as six equal digits are the only anchors which are currently defined the future kRecMatchingRun call may open new documents when ever a new number recognized.
  /// In this scenario an anchor zone is a pagenumber if it's AnchorContent is ANCHORCONTENT.DIGITS and in addition the anchor type is defined as ANCHORTYPE.FREQUENCY.
  /// <para />
  /// Currently the trailing and heading documents have this scenario as default, that a new document is started when a different running number is recognized.
  /// To realize this the param.OpenDocument flag OCR_OPEN_NEW_EACH_PAGENR has to be set.
  /// </summary>
  public class AnchorZone : UserZone {
    [SecuritySafeCritical]
    internal AnchorZone(Page p) : base(p) {
    }
    /// <summary>
    /// Dimensions of the zone
    /// </summary>
    /// <param name="rect">Rectangle</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    [SecuritySafeCritical]
    public void Update(RECT rect, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // An anchor zone is resized with a rectangle alone, unlike InputZone.Update, which takes a
      // full ZONE.
      page.UpdateAnchorZone(imageindex, rect, this);
    }
    /// <summary>
    /// Query anchor zone state flags.
    /// </summary>
    [SecuritySafeCritical]
    public bool GetFlag(ANCHORFLAG flag) {
      // Reads one ANCHORFLAG per call, so checking several flags takes several calls.
      return page.GetAnchorZoneFlag(flag, this);
    }
    /// <summary>
    /// Switch anchor zone state flags.
    /// </summary>
    [SecuritySafeCritical]
    public void SetFlag(ANCHORFLAG flag, bool value) {
      page.SetAnchorZoneFlag(flag, value, this);
    }
    /// <summary>
    /// Text parameter of the zone specification. 
    /// </summary>
    public string Text {
      [SecuritySafeCritical]
      get {
        return page.GetAnchorZoneText(this);
      }
      [SecuritySafeCritical]
      set {
        // Text and RegExp are separate settings, each read and written through its own Page call.
        page.SetAnchorZoneText(value, this);
      }
    }
    /// <summary>
    /// RegExp parameter of the zone specification.
    /// </summary>
    public string RegExp {
      [SecuritySafeCritical]
      get {
        return page.GetAnchorZoneRegExp(this);
      }
      [SecuritySafeCritical]
      set {
        page.SetAnchorZoneRegExp(value, this);
      }
    }

    /// <summary>
    /// Query anchor zone drift.
    /// </summary>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    [SecuritySafeCritical]
    public SIZE GetDrift(IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      // Returns the drift in the domain chosen by imageindex. SetDrift below takes the same domain
      // argument.
      return page.GetAnchorZoneDrift(imageindex, this);
    }
    /// <summary>
    /// Define anchor zone drift. This is a rectangular distance aligned to ther reference point of the zone's rectanlge.
    /// </summary>
    /// <param name="drift">Drift</param>
    /// <param name="imageindex">
    /// Specify domain (WORKINGIMAGE = post-analog geometry, ORIGINALIMAGE = supplied image pre-analog geometry).
    /// </param>
    [SecuritySafeCritical]
    public void SetDrift(SIZE drift, IMAGEINDEX imageindex = IMAGEINDEX.ORIGINALIMAGE) {
      page.SetAnchorZoneDrift(imageindex, drift, this);
    }

    /// <summary>
    /// Reference point of an anchor zone.
    /// </summary>
    public ANCHOR_REF_POINT RefPoint {
      [SecuritySafeCritical]
      get {
        return page.GetAnchorZoneRefPoint(this);
      }
      [SecuritySafeCritical]
      set {
        // The drift described at SetDrift is measured from this reference point, so changing it
        // moves where the drift applies.
        page.SetAnchorZoneRefPoint(value, this);
      }
    }

    /// <summary>
    /// Anchor zone content.
    /// </summary>
    public ANCHORCONTENT AnchorContent {
      [SecuritySafeCritical]
      get {
        ANCHORCONTENT c = ANCHORCONTENT.PM_ANCHORCONTENT_UNDEFINED;
        ANCHORTYPE t = ANCHORTYPE.ANCHORTYPE_UNDEFINED;
        // Page fills content and type together in one call. This getter keeps only the content,
        // and AnchorType makes the same call to keep only the type, so reading both costs two
        // calls. The UNDEFINED values are only what is passed in before Page fills them.
        page.GetUserZoneAnchorInfo(this, ref c, ref t);
        return c;
      }
      [SecuritySafeCritical]
      set {
        // Writing uses separate Page calls for content and type, while reading shares one call for
        // both.
        page.SetUserZoneAnchorContent(value, this);
      }
    }
    /// <summary>
    /// Anchor zone content type.
    /// </summary>
    public ANCHORTYPE AnchorType {
      [SecuritySafeCritical]
      get {
        ANCHORCONTENT c = ANCHORCONTENT.PM_ANCHORCONTENT_UNDEFINED;
        ANCHORTYPE t = ANCHORTYPE.ANCHORTYPE_UNDEFINED;
        page.GetUserZoneAnchorInfo(this, ref c, ref t);
        return t;
      }
      [SecuritySafeCritical]
      set {
        page.SetUserZoneAnchorType(value, this);
      }
    }
  }
}
