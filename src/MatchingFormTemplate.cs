/*
 * Wraps one form-template match result from the engine: an engine handle plus the confidence score
 * captured when the match was made. Confidence is read from that stored value. The name, file
 * name, page number and page count are fetched from the engine on every read through
 * kRecGetMatchingInfo. Any negative result code is turned into a CSDKException by
 * CSDKException.Check.
 */
using System;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using System.Security;
using System.ComponentModel;
using System.Diagnostics;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// 模板匹配
    /// </summary>
    public class MatchingFormTemplate
    {
        /// <summary>
        /// ID
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntPtr formtemplatematchingid;
        /// <summary>
        /// The constructor is internal, so only the library creates matches. The handle is kept as
        /// given and is used by every getter below, so it has to stay valid for as long as this
        /// object is read.
        /// </summary>
        [SecuritySafeCritical]
        internal MatchingFormTemplate(IntPtr templateid, double templateconfidence)
        {
            formtemplatematchingid = IntPtr.Zero;
            formtemplatematchingid = templateid;
            this.confidence = templateconfidence;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double confidence;
        /// <summary>
        /// 可信度
        /// </summary>
        public double Confidence
        {
            [SecuritySafeCritical]
            get
            {
                return confidence;
            }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            [SecuritySafeCritical]
            get
            {
                string dummyeng;
                string name;
                int dummyint;
                // The three-output overload returns the engine name, the template name and a page
                // number. Only the name is kept; the other two values are discarded.
                CSDKException.Check(RecAPI.kRecGetMatchingInfo(formtemplatematchingid, out dummyeng, out name, out dummyint), true);
                return name;
            }
        }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FullName
        {
            [SecuritySafeCritical]
            get
            {
                string engineName;
                // The single-output overload of the same call yields only the engine-side name,
                // which this property exposes as the full name.
                CSDKException.Check(RecAPI.kRecGetMatchingInfo(formtemplatematchingid, out engineName), true);
                return engineName;
            }
        }
        /// <summary>
        /// 页码
        /// </summary>
        public int PageNumber
        {
            [SecuritySafeCritical]
            get
            {
                string dummyeng;
                string name;
                int pageno;
                CSDKException.Check(RecAPI.kRecGetMatchingInfo(formtemplatematchingid, out dummyeng, out name, out pageno), true);
                return pageno;
            }
        }
        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            [SecuritySafeCritical]
            get
            {
                string dummyeng;
                string name;
                int pageno, pagecount;
                // Only the four-output overload also reports the page count. The page number from
                // the same call is ignored here.
                CSDKException.Check(RecAPI.kRecGetMatchingInfo(formtemplatematchingid, out dummyeng, out name, out pageno, out pagecount), true);
                return pagecount;
            }
        }
    }
}
