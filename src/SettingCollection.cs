/*
 * Wraps one engine settings collection, addressed by the settingID handle kept in the SettingNode
 * base. Most properties and methods forward straight to a RecAPI or RecAPIPlus call that takes
 * that handle, and CSDKException.Check turns the returned error code into an exception. Each
 * constructor creates two callback adapters. The page-processing adapter is handed to the engine
 * only when ProcessEvent has a subscriber, and the progress adapter is registered while
 * ProgressEvent has handlers; the engine then calls back into them to raise those events. Dispose
 * or the finalizer deletes the engine collection, and every accessor relies on settingID staying
 * valid until then.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Security.Permissions;

using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
namespace Normenex.OmniPage.CSDK.Objects
{
public class SettingCollection : SettingNode, IDisposable 
{

	/// <summary>
	/// Adapter that turns each engine page-processing callback into a ProcessEvent. It is created
	/// once per instance in each constructor and reused by every ProcessPages overload.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal CallBackClass callback;

	/// <summary>
	/// Adapter that turns engine progress callbacks into ProgressEvent. The engine holds it through
	/// kRecSetCBProgMon only while ProgressEvent has at least one handler.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal ProgressCallBackClass progresscallback;

	[System.Security.SecuritySafeCritical]  // auto-generated
	public delegate void ProcessEventHandler(Object sender, ProcessEventArgs e);
	/// <summary>
	/// Handlers may change FileName and Continue on the args, and those values go back to the
	/// engine. ProcessPages passes the adapter only if this event has a subscriber at call time, so
	/// a handler added after processing has started receives nothing from that run.
	/// </summary>
	public event ProcessEventHandler ProcessEvent;
	[System.Security.SecuritySafeCritical]  // auto-generated
	internal void FireProcessEvent(ProcessEventArgs e)
	{
		// The delegate is copied to a local first, so a handler removed on another thread between
		// the null test and the call cannot leave a null to invoke.
		ProcessEventHandler temp = ProcessEvent;
		if (temp != null)
			temp(this, e);
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public delegate void ProgressEventHandler(Object sender, ProgressEventArgs e);
	/// <summary>
	/// Backing delegate for ProgressEvent. It is kept separate so the public accessors can keep the
	/// engine registration in step with the handler list.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal event ProgressEventHandler progressevent;
	/// <summary>
	/// Custom accessors tie the engine's progress monitor to the subscriber list: it is on while
	/// handlers exist and off once none are left.
	/// </summary>
	public event ProgressEventHandler ProgressEvent
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		add
		{
			// The lock makes the delegate change and the registration one step, so two threads
			// adding or removing handlers cannot leave the engine registered with no handlers, or
			// the reverse.
			lock (this)
			{
				progressevent += value;
				// This runs on every add, not only the first, and registers the same
				// progresscallback object each time. Adding null to an empty list leaves the
				// delegate null, so nothing is registered.
				if (this.progressevent != null)
					RecAPI.kRecSetCBProgMon(settingID, progresscallback);
			}
		}
		[System.Security.SecuritySafeCritical]  // auto-generated
		remove
		{
			lock (this)
			{
				progressevent -= value;
				// Monitoring is turned off by passing null only when the last handler has been
				// removed. With two handlers, the first removal leaves the registration in place.
				if (this.progressevent == null)
					RecAPI.kRecSetCBProgMon(settingID, null);
			}
		}
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	internal void FireProgressEvent(ProgressEventArgs e)
	{
		// Same local-copy pattern as FireProcessEvent, for the same reason.
		ProgressEventHandler temp = progressevent;
		if (temp != null)
			temp(this, e);
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public SettingCollection()
	{
		// Only the two adapters are created here. No engine collection is created, so settingID
		// keeps whatever the SettingNode base gives it.
		callback = new CallBackClass(this);
		progresscallback = new ProgressCallBackClass(this);
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public SettingCollection (SettingCollection collection)  
	{ 
		// The engine creates a new collection from the source's handle. The last error is checked
		// before settingID is assigned, so if that check throws, this instance never stores the
		// returned handle.
		int ret = RecAPI.kRecCreateSettingsCollection(collection.settingID);
		CSDKException.Check(RecAPI.kRecGetLastError(),true);
		settingID = ret; 
		callback = new CallBackClass(this);
		progresscallback = new ProgressCallBackClass(this);
	}

	/// <summary>
	/// Bridges the engine's ONETOUCH_CB callback to the owning collection's ProcessEvent. The
	/// back-reference is set once in the constructor.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	internal class CallBackClass : ONETOUCH_CB
	{	[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SettingCollection settings;
 		[System.Security.SecuritySafeCritical]  // auto-generated
		public CallBackClass(SettingCollection settings)
		{
			this.settings = settings;
		}

 		/// <summary>
 		/// Continue is seeded with bMore, so if handlers leave it alone the engine gets its own
 		/// flag back, and FileName is null unless a handler sets it. For example, if the engine
 		/// calls with bMore true and a handler sets FileName to "p2.tif", the method returns true
 		/// and that name.
 		/// </summary>
 		[System.Security.SecuritySafeCritical]  // auto-generated
		public override bool CallBack(bool bMore,out string fileName)
		{
			// C# requires the out parameter to be assigned on every path. The value is overwritten
			// from the event args before returning.
			fileName = null;

			ProcessEventArgs e = new ProcessEventArgs();
			e.Continue = bMore;
		  
			settings.FireProcessEvent(e);
			fileName = e.FileName;
			return e.Continue;
		}
	}
	/// <summary>
	/// Bridges the engine's PROGMON_CB callback to the owning collection's ProgressEvent.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	internal class ProgressCallBackClass : PROGMON_CB
	{	 
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SettingCollection settings;
		[System.Security.SecuritySafeCritical]  // auto-generated
		public ProgressCallBackClass(SettingCollection settings)
		{
			this.settings = settings;
		}
		/// <summary>
		/// Error is preset to REC_OK, so the engine sees success unless a handler stores another
		/// RECERR. Whatever a handler leaves in Error is what the engine receives.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public override RECERR CallBack(PROGRESSMONITOR monitor)
		{

			ProgressEventArgs e = new ProgressEventArgs();
			e.Monitor = monitor;
			e.Error = RECERR.REC_OK;

		  settings.FireProgressEvent(e);
		  return e.Error;
		}
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void Load(String filename)
	{
		CSDKException.Check(RecAPI.kRecSettingLoad(settingID, filename), true);
	}
	/// <summary>
	/// Passes true so the finalizer is suppressed once the engine collection has been deleted.
	/// </summary>
	public void Dispose()
	{
	   Dispose(true);
	}
	/// <summary>
	/// The engine collection is deleted when settingID is neither zero nor -1, and the handle is
	/// then set to -1, so a second Dispose deletes nothing. The disposing flag only decides whether the finalizer is suppressed; the native delete
	/// runs on both the Dispose path and the finalizer path.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	protected virtual void Dispose(bool disposing)    
	{
		if (settingID != 0 && settingID != -1)
			CSDKException.Check(RecAPI.kRecDeleteSettingsCollection(settingID), true);
		settingID = -1;
	   if (disposing)
		  System.GC.SuppressFinalize(this);
	}
	/// <summary>
	/// Passes false, so an instance that was never disposed still has its engine collection deleted
	/// when it is collected.
	/// </summary>
	~SettingCollection()              
	{
	   Dispose(false);
	}

	/// <summary>
	/// Every scalar property here has the same shape. The getter seeds a local with a default, lets
	/// the engine fill it by reference, checks the returned error and returns the local. The setter
	/// passes value straight through. Nothing is cached, so each read or write is a native call.
	/// </summary>
	public uint TimeOut 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { uint ret=0; CSDKException.Check(RecAPI.kRecGetTimeOut(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetTimeOut(settingID,value),true);}
	}
	public Boolean NongriddedTableDetect 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetNongriddedTableDetect(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetNongriddedTableDetect(settingID,value),true);}
	}
	public Boolean ForceSingleColumn 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetForceSingleColumn(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetForceSingleColumn(settingID,value),true);}
	}
	public PAGEDESCRIPTION PageDescription 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { PAGEDESCRIPTION ret=PAGEDESCRIPTION.RECDESC_DEFAULT; CSDKException.Check(RecAPI.kRecGetPageDescription(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetPageDescription(settingID,value),true);}
	}
	public Boolean ImageDownsample 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetImgDownsample(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgDownsample(settingID,value),true);}
	}
	public Boolean PreserveOriginalImage 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetPreserveOriginalImg(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetPreserveOriginalImg(settingID,value),true);}
	}
	public Boolean FaxCorrection 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetFaxCorrection(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetFaxCorrection(settingID,value),true);}
	}
	/// <summary>
	/// The image info and the colour are sent together in one engine call, so both must be supplied
	/// even when only one changes.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetThumbnailImageInfo(IMG_INFO info, uint color)
	{
		CSDKException.Check(RecAPI.kRecSetThumbnailImgInfo(settingID, info, color),true);
	}
	/// <summary>
	/// Both values come back from a single engine call through out parameters.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetThumbnailImageInfo( out IMG_INFO info, out uint color)
	{
		CSDKException.Check(RecAPI.kRecGetThumbnailImgInfo(settingID, out info, out color),true);
	}
	public IMG_CONVERSION ImageBinarizationMode
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_CONVERSION ret = IMG_CONVERSION.BINARIZATION_DEFAULT; CSDKException.Check(RecAPI.kRecGetImgBinarizationMode(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgBinarizationMode(settingID,value),true);}
	}
	public Int32 ImageBrightness
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Int32 ret=0; CSDKException.Check(RecAPI.kRecGetImgBrightness(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgBrightness(settingID,value),true);}
	}
	public Int32 ImageThreshold
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Int32 ret=0; CSDKException.Check(RecAPI.kRecGetImgThreshold(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgThreshold(settingID,value),true);}
	}
	public IMG_INVERT ImageInvert
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_INVERT ret = IMG_INVERT.INVERT_NONE; CSDKException.Check(RecAPI.kRecGetImgInvert(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgInvert(settingID,value),true);}
	}
	public IMG_DESKEW ImageDeskew
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_DESKEW ret = IMG_DESKEW.DESKEW_NONE; CSDKException.Check(RecAPI.kRecGetImgDeskew(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgDeskew(settingID,value),true);}
	}
	public Int32 ImageSlope
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Int32 ret=0; CSDKException.Check(RecAPI.kRecGetImgSlope(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgSlope(settingID,value),true);}
	}
	public IMG_ROTATE ImageRotation
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_ROTATE ret = IMG_ROTATE.ROTATE_NONE; CSDKException.Check(RecAPI.kRecGetImgRotation(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgRotation(settingID,value),true);}
	}
	/// <summary>
	/// The out parameters get defaults first because C# requires out values to be assigned, and the
	/// native call takes them by reference.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetImageFormat( out IMG_LINEORDER lineorder, out IMG_PADDING padding, out IMG_RGBORDER rgborder)
	{
		lineorder = default(IMG_LINEORDER); padding = default(IMG_PADDING); rgborder = default(IMG_RGBORDER);
		CSDKException.Check(RecAPI.kRecGetImgFormat(settingID, ref lineorder, ref padding, ref rgborder),true);
	}
	/// <summary>
	/// All three layout values are set in one call, so reading them with GetImageFormat, changing
	/// one, and writing all three back keeps the other two unchanged.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetImageFormat( IMG_LINEORDER lineorder, IMG_PADDING padding, IMG_RGBORDER rgborder)
	{
		CSDKException.Check(RecAPI.kRecSetImgFormat(settingID,lineorder,padding,rgborder),true);
	}
	public IMG_STRETCHMODE ImageStretchMode
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_STRETCHMODE ret = IMG_STRETCHMODE.STRETCH_CONTINUE; CSDKException.Check(RecAPI.kRecGetImgStretchMode(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgStretchMode(settingID,value),true);}
	}
	public IMG_RESENH ImageResolutionEnhancement
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_RESENH ret = IMG_RESENH.RESOLUTION_ENHANCEMENT_NORMAL; CSDKException.Check(RecAPI.kRecGetImgResolEnhancement(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgResolEnhancement(settingID,value),true);}
	}
	public Boolean ImageDespeckleMode
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetImgDespeckleMode(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgDespeckleMode(settingID,value),true);}
	}
	public IMG_CONVERSION ImageConversionMode
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_CONVERSION ret = IMG_CONVERSION.CONVERSION_DEFAULT; CSDKException.Check(RecAPI.kRecGetImgConvMode(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImgConvMode(settingID,value),true);}
	}
	public IMG_DECOMP DecompositionMethod
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { IMG_DECOMP ret = IMG_DECOMP.DECOMP_AUTO; CSDKException.Check(RecAPI.kRecGetDecompMethod(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetDecompMethod(settingID,value),true);}
	}
	public CHR_FILTER DefaultFilter
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { CHR_FILTER ret = CHR_FILTER.DEFAULT_FILTER; CSDKException.Check(RecAPI.kRecGetDefaultFilter(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetDefaultFilter(settingID,value),true);}
	}
	/// <summary>
	/// The string is seeded with null and filled by reference, so the result is whatever string the
	/// engine writes back.
	/// </summary>
	public String TrainingFileName
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { String ret=null; CSDKException.Check(RecAPI.kRecGetTrainingFileName(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetTrainingFileName(settingID,value),true);}
	}
	/// <summary>
	/// The three weights are read in one engine call straight into the out parameters.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetDropoutColorWeights( out Int32 red, out Int32 green, out Int32 blue)
	{
		CSDKException.Check(RecAPI.kRecGetDropoutColorWeights(settingID, out red, out green, out blue),true);
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetDropoutColorWeights( Int32 red, Int32 green, Int32 blue)
	{
		CSDKException.Check(RecAPI.kRecSetDropoutColorWeights(settingID,red,green,blue),true);
	}
	public RMTRADEOFF RMTradeoff
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { RMTRADEOFF ret = RMTRADEOFF.RM_NORMAL; CSDKException.Check(RecAPI.kRecGetRMTradeoff(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetRMTradeoff(settingID,value),true);}
	}
	public FILLINGMETHOD DefaultFillingMethod
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { FILLINGMETHOD ret = FILLINGMETHOD.FILLING_OMNIFONT; CSDKException.Check(RecAPI.kRecGetDefaultFillingMethod(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetDefaultFillingMethod(settingID,value),true);}
	}
	/// <summary>
	/// Unlike most getters, the engine fills this value through an out parameter, so the seed is
	/// always replaced when the call returns.
	/// </summary>
	public RECOGNITIONMODULE DefaultRecognitionModule
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { RECOGNITIONMODULE ret = RECOGNITIONMODULE.UNIVERSAL_OMNIFONT; CSDKException.Check(RecAPI.kRecGetDefaultRecognitionModule(settingID,out ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetDefaultRecognitionModule(settingID,value),true);}
	}
	public DTXTOUTPUTFORMATS DTXTOutputformat
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { DTXTOUTPUTFORMATS ret = DTXTOUTPUTFORMATS.DTXTOUTPUT_DEFAULT; CSDKException.Check(RecAPI.kRecGetDTXTFormat(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetDTXTFormat(settingID,value),true);}
	}
	public Boolean PdfTagInfo
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetPdfTagInfo(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetPdfTagInfo(settingID,value),true);}
	}
	public RETAINCOLOR RetainColor
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { RETAINCOLOR ret = RETAINCOLOR.COLOR_RETAIN_NONE; CSDKException.Check(RecAPI.kRecGetRetainColor(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetRetainColor(settingID,value),true);}
	}
	public Boolean MorFaxed
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetMorFaxed(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetMorFaxed(settingID,value),true);}
	}
	/// <summary>
	/// Same default-then-by-reference pattern as GetImageFormat, for the three OMR values.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetOmrParams( out Boolean fill, out OMR_FRAME frame, out OMR_SENSE sensitivity)
	{
		fill = false; frame = default(OMR_FRAME); sensitivity = default(OMR_SENSE);
		CSDKException.Check(RecAPI.kRecGetOmrParams(settingID, ref fill, ref frame, ref sensitivity),true);
	}
	/// <summary>
	/// The fill flag, frame and sensitivity are written together in one engine call.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetOmrParams(Boolean fill,OMR_FRAME frame,OMR_SENSE sensitivity)
	{
		CSDKException.Check(RecAPI.kRecSetOmrParams(settingID, fill, frame, sensitivity),true);
	}
	public HNR_STYLE HnrStyle 
	{ 
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { HNR_STYLE ret = HNR_STYLE.RECHNR_ANNOTATION; CSDKException.Check(RecAPI.kRecGetHnrStyle(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetHnrStyle(settingID,value),true);}
	}
	/// <summary>
	/// The out values are seeded because the native call takes them by reference.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetHnrParams( out HNR_BOXDATA boxdata, out Boolean spaceinclusion)
	{
		boxdata = default(HNR_BOXDATA); spaceinclusion = false;
		CSDKException.Check(RecAPI.kRecGetHnrParams(settingID, ref boxdata, ref spaceinclusion),true);
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetHnrParams(HNR_BOXDATA boxdata,Boolean spaceinclusion)
	{
		CSDKException.Check(RecAPI.kRecSetHnrParams(settingID, boxdata, spaceinclusion),true);
	}
	public Int32 JPGQuality
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Int32 ret=0; CSDKException.Check(RecAPI.kRecGetJPGQuality(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetJPGQuality(settingID,value),true);}
	}
	public JPG_CODING_FLAGS JPGCodingFlags
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { JPG_CODING_FLAGS ret = JPG_CODING_FLAGS.JPG_BASELINE; CSDKException.Check(RecAPI.kRecGetJPGCodingFlags(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetJPGCodingFlags(settingID,value),true);}
	}
	/// <summary>
	/// This property is static and calls the engine without settingID, so its value is not tied to
	/// any one collection instance.
	/// </summary>
	public static String UILanguage
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { String ret=null; CSDKException.Check(RecAPI.kRecGetUILang(ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetUILang(value),true);}
	}
	/// <summary>
	/// The seed is character 0, which is returned only if the engine writes nothing back.
	/// </summary>
	public char RejectionSymbol
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { char ret=(char)0; CSDKException.Check(RecAPI.kRecGetRejectionSymbol(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetRejectionSymbol(settingID,value),true);}
	}
	public char MissingSymbol
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { char ret=(char)0; CSDKException.Check(RecAPI.kRecGetMissingSymbol(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetMissingSymbol(settingID,value),true);}
	}
	public String FilterPlus
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { StringBuilder ret=new StringBuilder(256); CSDKException.Check(RecAPI.kRecGetFilterPlus(settingID,ret),true); return ret.ToString();}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetFilterPlus(settingID,value),true);}
	}
	public Int32 WMPQuality
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Int32 ret=0; CSDKException.Check(RecAPI.kRecGetWMPQuality(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetWMPQuality(settingID,value),true);}
	}
	/// <summary>
	/// This is the only floating-point setting. It is seeded with 0 and filled by reference like
	/// the integer ones.
	/// </summary>
	public double JPGGrayQualityMult
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { double ret=0; CSDKException.Check(RecAPI.kRecGetJPGGrayQualityMult(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetJPGGrayQualityMult(settingID,value),true);}
	}
	public Boolean JP2KQualityModeIsSlopeThrBased
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetJP2KQualityModeIsSlopeThrBased(settingID, ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetJP2KQualityModeIsSlopeThrBased(settingID, value),true);}
	}
	public Boolean JP2KAlternativeCfg
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Boolean ret=false; CSDKException.Check(RecAPI.kRecGetJP2KAlternativeCfg(settingID, ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetJP2KAlternativeCfg(settingID, value),true);}
	}
	/// <summary>
	/// The minimum and maximum thresholds are read and written as a pair in single engine calls.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetJP2KColorSlopeThrMinMax( out UInt16 colorslopethrmin, out UInt16 colorslopethrmax)
	{
		CSDKException.Check(RecAPI.kRecGetJP2KColorSlopeThrMinMax(settingID, out colorslopethrmin, out colorslopethrmax),true);
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetJP2KColorSlopeThrMinMax( UInt16 colorslopethrmin, UInt16 colorslopethrmax)
	{
		CSDKException.Check(RecAPI.kRecSetJP2KColorSlopeThrMinMax(settingID,colorslopethrmin,colorslopethrmax),true);
	}
	/// <summary>
	/// Same shape as the colour pair, but for the grey thresholds. The parameters keep the colour
	/// names.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetJP2KGraySlopeThrMinMax( out UInt16 colorslopethrmin, out UInt16 colorslopethrmax)
	{
		CSDKException.Check(RecAPI.kRecGetJP2KGraySlopeThrMinMax(settingID, out colorslopethrmin, out colorslopethrmax),true);
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetJP2KGraySlopeThrMinMax( UInt16 colorslopethrmin, UInt16 colorslopethrmax)
	{
		CSDKException.Check(RecAPI.kRecSetJP2KGraySlopeThrMinMax(settingID,colorslopethrmin,colorslopethrmax),true);
	}
	/// <summary>
	/// Each read builds a new wrapper holding this collection. Nothing is cached, so two reads give
	/// two distinct objects over the same engine settings.
	/// </summary>
	public CodePages CodePages
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { return new CodePages(this);}
	}
	public SpellLanguages SpellLanguages 
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { return new SpellLanguages(this);}
	}
	public VerticalDictionaries VerticalDictionaries
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { return new VerticalDictionaries(this);}
	}
	public Languages Languages
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { return new Languages(this);}
	}
	public String UserDictionary
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { String ret=null; CSDKException.Check(RecAPI.kRecGetUserDictionary(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetUserDictionary(settingID,value),true);}
	}
	public BarTypes BarTypes
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { return new BarTypes(this);}
	}
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void ResetBookSize()
	{
		CSDKException.Check(RecAPI.kRecResetBookSize(settingID),true);
	}
	/// <summary>
	/// This property is read-only. The engine fills the STATISTIC value through an out parameter,
	/// so no seed is needed.
	/// </summary>
	public STATISTIC Statistics
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { STATISTIC ret; CSDKException.Check(RecAPI.kRecGetStatistics(settingID,out ret),true); return ret;}
	}
	/// <summary>
	/// Goes through RecAPIPlus instead of RecAPI, like the template-free ProcessPages and the form
	/// and workflow methods.
	/// </summary>
	public Int32 OCRThreadCount
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Int32 ret=0; CSDKException.Check(RecAPIPlus.RecGetOCRThreadCount(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPIPlus.RecSetOCRThreadCount(settingID,value),true);}
	}
	/// <summary>
	/// As with CodePages, each read returns a new OutputFormats bound to this collection.
	/// </summary>
	public OutputFormats OutputFormats
	{
		[System.Security.SecuritySafeCritical]  
		get { return new OutputFormats(this); } 
	}
	/// <summary>
	/// Restores this collection's engine settings to their defaults in a single call. Wrappers
	/// already returned by CodePages, Languages and similar properties read the engine each time,
	/// so they show the reset values.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetDefaults()
	{
		CSDKException.Check(RecAPI.kRecSetDefaults(settingID), true);
	}
	/// <summary>
	/// This template-free overload uses the RecAPIPlus entry point. The ProcessEvent adapter is
	/// passed only when a handler is subscribed, otherwise null.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void ProcessPages(String docfile, String[] imagefiles)
	{
		CSDKException.Check(RecAPIPlus.RecProcessPagesEx(settingID, docfile, imagefiles, (ProcessEvent != null ? callback : null)), true);
	}
	/// <summary>
	/// RecAPIPlus counterpart of GetRPPErrorList. The call takes no settingID, so the list it
	/// returns is not selected by this instance's handle.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetRPPErrorListP(out RPPERROR[] rppErrs)
	{
		CSDKException.Check(RecAPIPlus.RecGetRPPErrorList(out rppErrs), true);
	}
	/// <summary>
	/// With multithreaded true, which is the default, this overload calls kRecProcessPagesEx; with
	/// false it calls kRecProcessPages. Both receive the same handle, files, callback choice and
	/// template.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void ProcessPages( String docfile, String[] imagefiles,String template, Boolean multithreaded = true)
	{
	  if (multithreaded)
		 CSDKException.Check(RecAPI.kRecProcessPagesEx(settingID, docfile, imagefiles, (ProcessEvent != null ? callback : null), template),true);
	  else
		 CSDKException.Check(RecAPI.kRecProcessPages(settingID, docfile, imagefiles, (ProcessEvent != null ? callback : null), template),true);
	}
	/// <summary>
	/// Reads the RecAPI error list. Like the RecAPIPlus variant, the call is made without this
	/// collection's handle.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void GetRPPErrorList(out RPPERROR[] rppErrs)
	{
		CSDKException.Check(RecAPI.kRecGetRPPErrorList(out rppErrs),true);
	}
	/// <summary>
	/// The engine takes its arguments in a different order from this method: sampleform, pagerange,
	/// formfiles, then outputfile. Keep that order if the signature changes.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void ProcessPDFFormPages(String outputfile,String[] formfiles,String sampleform, String pagerange)
	{
		CSDKException.Check(RecAPIPlus.RecProcessFormPagesPDF(settingID, sampleform, pagerange, formfiles, outputfile),true);
	}
	/// <summary>
	/// The template forms are passed to the engine before the form files, the reverse of this
	/// method's parameter order.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void ProcessFormPagesTemplate(String outputfile, String[] formfiles, String[] templateforms)
	{
		CSDKException.Check(RecAPIPlus.RecProcessFormPagesTemplate(settingID, templateforms, formfiles,outputfile),true);
	}
	/// <summary>
	/// No ONETOUCH_CB adapter is passed to the engine here, so a workflow run does not go through
	/// the ProcessEvent bridge.
	/// </summary>
	[System.Security.SecuritySafeCritical]  
	public void ExecuteWorkflow(String workflowfile)
	{
		CSDKException.Check(RecAPIPlus.RecExecuteWorkflow(settingID, workflowfile), true);
	}
	public COMPRESSION_TRADEOFF CompressionTradeoff
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { COMPRESSION_TRADEOFF ret = COMPRESSION_TRADEOFF.AUTO; CSDKException.Check(RecAPI.kRecGetCompressionTradeoff(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetCompressionTradeoff(settingID,value),true);}
	}
	public Int32 CompressionLevel
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { Int32 ret=0; CSDKException.Check(RecAPI.kRecGetCompressionLevel(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetCompressionLevel(settingID,value),true);}
	}
	/// <summary>
	/// Both the level and the speed mode go to the engine in one call, which derives the MRC
	/// compression settings from them.
	/// </summary>
	[System.Security.SecuritySafeCritical]  // auto-generated
	public void SetMRCCompressionSettingsfromLevel( Int32 compressionlevel, Int32 speedmode)
	{
		CSDKException.Check(RecAPI.kRecSetMRCCompressionSettingsFromLevel(settingID, compressionlevel, speedmode),true);
	}
	/// <summary>
	/// These flags are an unsigned bit field, seeded with 0 and filled by reference like the other
	/// scalar settings.
	/// </summary>
	public UInt32 ImfLoadFlags
	{
		[System.Security.SecuritySafeCritical]  // auto-generated
		get { UInt32 ret=0; CSDKException.Check(RecAPI.kRecGetImfLoadFlags(settingID,ref ret),true); return ret;}
		[System.Security.SecuritySafeCritical]  // auto-generated
		set {CSDKException.Check(RecAPI.kRecSetImfLoadFlags(settingID,value),true);}
	}
}
}
