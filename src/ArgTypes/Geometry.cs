/*
 * Plain geometry structs passed to the engine, and the index that names which of a page's images
 * a call works on.
 */
using System.Runtime.InteropServices;

namespace Normenex.OmniPage.CSDK.ArgTypes
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SIZE
    {
        public int cx;
        public int cy;
        public SIZE(int cx, int cy)
        {
            this.cx = cx;
            this.cy = cy;
        }
    }

    /// <summary>Which image of a page a call works on.</summary>
    public enum IMAGEINDEX
    {
        /// <summary>The image as loaded, whose coordinates zones are given in.</summary>
        ORIGINALIMAGE = 0,
        /// <summary>The current image, after the page's image processing.</summary>
        IMAGE = 1,
    }
}
