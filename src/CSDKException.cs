/*
 * Carries engine error results as .NET exceptions. Check is the central gate: it records each
 * result code in Engine.RECERR and treats negative codes as failures. On failure it either returns
 * false or reads the extended code, auxiliary text and XML from the engine's last-error state and
 * throws a CSDKException built from them. The static getters read that same last-error state on
 * demand. GetMessage pairs it with the code stored in Engine.RECERR, which Check updates on every
 * call.
 */
using System;
using Normenex.OmniPage.CSDK.CAPI;
using Normenex.OmniPage.CSDK.ArgTypes;
using System.Security;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// 引擎异常类
    /// </summary>
    public class CSDKException : Exception
    {
        /// <summary>
        /// The extended code, auxiliary text and XML are held as values captured when the exception
        /// is built. Later engine errors do not change them.
        /// </summary>
        private int extendedCode;
        private string extendedInfo;
        private string xmlInfo;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="error">引擎错误</param>
        /// <param name="extended">扩展代码</param>
        /// <param name="info">辅助信息</param>
        /// <param name="xml">xml信息</param>
        /// <param name="message">错误信息</param>
        [SecuritySafeCritical]
        public CSDKException(RECERR error, int extended, string info, string xml, string message)
            : base(message)
        {
            // The engine code is kept in the base HResult rather than in a field of its own. Code
            // casts it back, so the two always agree.
            HResult = (int)error;
            this.ExtendedCode = extended;
            this.ExtendedInfo = info;
            this.Xml = xml;
        }
        /// <summary>
        /// 扩展代码
        /// </summary>
        public int ExtendedCode
        {
            [SecuritySafeCritical]
            get
            {
                return extendedCode;
            }
            [SecuritySafeCritical]
            internal set
            {
                extendedCode = value;
            }
        }
        /// <summary>
        /// 主要代码
        /// </summary>
        public RECERR Code
        {
            [SecuritySafeCritical]
            get
            {
                return (RECERR)HResult;
            }
        }
        /// <summary>
        /// 辅助信息
        /// </summary>
        public string ExtendedInfo
        {
            [SecuritySafeCritical]
            get
            {
                return extendedInfo;
            }
            [SecuritySafeCritical]
            internal set
            {
                extendedInfo = value;
            }
        }
        /// <summary>
        /// xml信息
        /// </summary>
        public string Xml
        {
            [SecuritySafeCritical]
            get
            {
                return xmlInfo;
            }
            [SecuritySafeCritical]
            internal set
            {
                xmlInfo = value;
            }
        }
        /// <summary>
        /// 错误信息
        /// </summary>
        public override string Message
        {
            [SecuritySafeCritical]
            get
            {
                string str = null;
                // The text is rebuilt from the engine on each read, using the stored code,
                // extended code and info. As a result, the message passed to the constructor is
                // not what this property returns.
                RecAPI.kRecGetErrorUIText((RECERR)HResult, this.ExtendedCode, this.ExtendedInfo, ref str);
                return str;
            }
        }

        /// <summary>
        /// 检查错误代码，出错则根据参数抛出错误或返回false
        /// </summary>
        /// <param name="recerr">错误代码</param>
        /// <param name="raise">是否抛出错误</param>
        /// <returns>如果没有出错则返回true</returns>
        [SecuritySafeCritical]
        public static bool Check(RECERR recerr, bool raise = true)
        {
            // The code is stored before the sign test, so non-negative results are recorded as
            // well and GetMessage can later describe the latest result.
            Engine.RECERR = recerr;

            // For example, a code of 0 or above returns true at once. A negative code with raise
            // set to false returns false and leaves the engine's last-error details for the static
            // getters to read.
            if (recerr < 0)
            {
                if (raise)
                {
                    string errorstring = null;
                    string extendedinfo = null;
                    string xml = null;
                    int extendnumber = 0;
                    // The last-error details are read right after the failing call that produced
                    // recerr, and the same details feed both the exception fields and its text.
                    RecAPI.kRecGetLastError(ref extendnumber, ref extendedinfo, ref xml);
                    RecAPI.kRecGetErrorUIText(recerr, extendnumber, extendedinfo, ref errorstring);
                    throw new CSDKException(recerr, extendnumber, extendedinfo, xml, errorstring);
                }
                else
                    return false;
            }
            else
                return true;
        }
        /// <summary>
        /// 获得错误信息
        /// </summary>
        /// <param name="error">错误代码</param>
        /// <param name="symbol">错误简单描述</param>
        /// <returns>错误信息</returns>
        [SecuritySafeCritical]
        public static RETCODEINFO GetErrorInfo(RECERR error, out string symbol)
        {
            return RecAPI.kRecGetErrorInfo(error, out symbol);
        }
        /// <summary>
        /// 获得扩展代码
        /// </summary>
        /// <returns>扩展代码</returns>
        [SecuritySafeCritical]
        public static int GetExtendedCode()
        {
            int extendcode = 0;
            RecAPI.kRecGetLastError(ref extendcode);
            return extendcode;
        }
        /// <summary>
        /// 获得辅助信息
        /// </summary>
        /// <returns>辅助信息</returns>
        [SecuritySafeCritical]
        public static string GetExtendedInfo()
        {
            string extendedinfo = null;
            RecAPI.kRecGetLastError(ref extendedinfo);
            return extendedinfo;
        }
        /// <summary>
        /// 获得xml信息
        /// </summary>
        /// <returns>xml信息</returns>
        [SecuritySafeCritical]
        public static string GetXML()
        {
            string xml = null;
            // Unlike the two getters above, the XML comes from the Ex variant of the last-error
            // call.
            RecAPI.kRecGetLastErrorEx(ref xml);
            return xml;
        }
        /// <summary>
        /// 获得错误信息
        /// </summary>
        /// <returns>错误信息</returns>
        [SecuritySafeCritical]
        public static string GetMessage()
        {
            string errorstring = null;
            // Combines the stored code with fresh reads of the extended code and the info, which
            // makes two separate last-error queries.
            RecAPI.kRecGetErrorUIText(Engine.RECERR, CSDKException.GetExtendedCode(), CSDKException.GetExtendedInfo(), ref errorstring);
            return errorstring;
        }
    }
}
