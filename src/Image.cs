/*
 * Gives one image of a page its own object. Each instance pairs the owning Page with an IMAGEINDEX
 * that selects which of the page's images it stands for, and every method forwards to the matching
 * Page method with that index added. Saving, area extraction as Bitmap, colour checks, coordinate
 * transforms, rotation, palette and letter access, line removal and searchable output all run
 * through the page. The Transform methods return a Page from the page call instead of altering
 * this object. Unlock reports a change to the page through page.FireImageChanged once a locked
 * bitmap is released.
 */
using System;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using System.Security;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// 图像类
    /// </summary>
    public class Image
    {
        /// <summary>
        /// Every operation below is delegated to this page, so an Image does nothing on its own.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Page page;
        /// <summary>
        /// 图像改变事件
        /// </summary>
        public event Action ImageChanged;
        /// <summary>
        /// The stored index ends up as the index argument, so an Image always refers to the slot it
        /// was created for.
        /// </summary>
        [SecuritySafeCritical]
        internal Image(Page p, IMAGEINDEX index)
        {
            this.imageindex = IMAGEINDEX.IMAGE;
            this.page = p;
            this.imageindex = index;
        }
        /// <summary>
        /// Passed as the image argument to each page call. It is set only in the constructor shown
        /// here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IMAGEINDEX imageindex;
        /// <summary>
        /// With no subscribers, the null check makes this a no-op rather than a
        /// NullReferenceException.
        /// </summary>
        [SecuritySafeCritical]
        internal void FireImageChanged()
        {
            if (ImageChanged != null)
                ImageChanged();
        }
        /// <summary>
        /// 保存图像为文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="format">保存格式</param>
        /// <param name="append">追加</param>
        /// <param name="force">强制</param>
        [SecuritySafeCritical]
        public void Save(string filename, IMF_FORMAT format, bool append, bool force)
        {
            // Both Save overloads pass append and force straight through. This one gives the page
            // a file name, and the other gives it an ImageFile object.
            page.SaveImgF(filename, format, this.imageindex, append, force);
        }
        /// <summary>
        /// 保存图像
        /// </summary>
        /// <param name="file">输出文件</param>
        /// <param name="format">保存格式</param>
        /// <param name="append">追加</param>
        /// <param name="force">强制</param>
        [SecuritySafeCritical]
        public void Save(ImageFile file, IMF_FORMAT format, bool append, bool force)
        {
            page.SaveImg(file, format, this.imageindex, append, force);
        }
        /// <summary>
        /// 保存图像区域为文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="rect">区域</param>
        /// <param name="format">格式</param>
        /// <param name="append">追加</param>
        [SecuritySafeCritical]
        public void SaveImageArea(string filename, RECT rect, IMF_FORMAT format, bool append)
        {
            // Unlike Save, the area variants take a RECT that limits the part written, and they
            // have no force flag.
            page.SaveImgAreaF(filename, rect, format, this.imageindex, append);
        }
        /// <summary>
        /// 保存图像区域
        /// </summary>
        /// <param name="file">输出文件</param>
        /// <param name="rect">区域</param>
        /// <param name="format">格式</param>
        /// <param name="append">追加</param>
        [SecuritySafeCritical]
        public void SaveImageArea(ImageFile file, RECT rect, IMF_FORMAT format, bool append)
        {
            page.SaveImgArea(file, rect, format, this.imageindex, append);
        }
        /// <summary>
        /// 匹配文件格式
        /// </summary>
        /// <param name="format">调查文件格式</param>
        /// <returns>如果匹配返回true，否则返回false</returns>
        [SecuritySafeCritical]
        public bool MatchFileFormat(IMF_FORMAT format)
        {
            // Returns the page's answer for this image and format unchanged. No exception handling
            // is added at this level.
            return page.MatchImgFileFormat(imageindex, format);
        }
        /// <summary>
        /// 获得图像信息
        /// </summary>
        /// <returns>图像信息</returns>
        public IMG_INFO ImageInfo
        {
            [SecuritySafeCritical]
            get
            {
                // Fetched on every access and not cached, so it reflects the image as it is at the
                // moment of reading.
                return page.GetImgInfo(imageindex);
            }
        }
        #region GetImageArea
        /// <summary>
        /// The four plain overloads differ only in which of rect and size are supplied. Leaving one
        /// out selects the page overload without it, and each overload returns a Bitmap plus the
        /// image info through info.
        /// </summary>
        [SecuritySafeCritical]
        public Bitmap GetImageArea(RECT rect, SIZE size, out IMG_INFO info)
        {
            return page.GetImgArea(imageindex, rect, size, out info);
        }
        [SecuritySafeCritical]
        public Bitmap GetImageArea(SIZE size, out IMG_INFO info)
        {
            return page.GetImgArea(imageindex, size, out info);
        }
        [SecuritySafeCritical]
        public Bitmap GetImageArea(RECT rect, out IMG_INFO info)
        {
            return page.GetImgArea(imageindex, rect, out info);
        }
        [SecuritySafeCritical]
        public Bitmap GetImageArea(out IMG_INFO info)
        {
            return page.GetImgArea(imageindex, out info);
        }
        /// <summary>
        /// The extended overloads go to GetImgAreaEx instead. They add stretch mode, line order,
        /// RGB order, a strict flag and padding, with rect and size again optional in the same four
        /// combinations.
        /// </summary>
        [SecuritySafeCritical]
        public Bitmap GetImageArea(RECT rect, SIZE size, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            return page.GetImgAreaEx(imageindex, rect, size, stretchmode, lineorder, rgborder, strict, padding, out info);
        }
        [SecuritySafeCritical]
        public Bitmap GetImageArea(SIZE size, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            return page.GetImgAreaEx(imageindex, size, stretchmode, lineorder, rgborder, strict, padding, out info);
        }
        [SecuritySafeCritical]
        public Bitmap GetImageArea(RECT rect, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            return page.GetImgAreaEx(imageindex, rect, stretchmode, lineorder, rgborder, strict, padding, out info);
        }
        [SecuritySafeCritical]
        public Bitmap GetImageArea(IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            return page.GetImgAreaEx(imageindex, stretchmode, lineorder, rgborder, strict, padding, out info);
        }
        #endregion
        #region drop-out color
        /// <summary>
        /// 图像是否是调色板图像
        /// </summary>
        /// <returns>是调色板图像返回true，否则返回false</returns>
        public bool Paletted
        {
            [SecuritySafeCritical]
            get
            {
                // Asked of the page on each read rather than stored, so it follows any change to
                // the underlying image.
                return page.IsImgPalette(this.imageindex);
            }
        }
        /// <summary>
        /// 检测剔除颜色权重
        /// </summary>
        /// <param name="rect">有效区域</param>
        /// <param name="red">R值</param>
        /// <param name="green">G值</param>
        /// <param name="blue">B值</param>
        [SecuritySafeCritical]
        public void DetectDropoutColorWeights(ref RECT rect, out int red, out int green, out int blue)
        {
            // rect is passed by reference, so the page can write an adjusted region back into the
            // caller's variable. The three weights come back as out values.
            page.DetectDropoutColorWeights(this.imageindex, ref rect, out red, out green, out blue);
        }
        #endregion
        /// <summary>
        /// 转换坐标
        /// </summary>
        /// <param name="imageindexto">输出图像</param>
        /// <param name="points">点列表</param>
        [SecuritySafeCritical]
        public void TransformCoordinates(IMAGEINDEX imageindexto, POINT[] points)
        {
            // The argument order flips here: the page takes the destination index first and this
            // image's index as the source. The method returns nothing, so any converted
            // coordinates come back through the same points array.
            page.TransformCoordinates(imageindexto, this.imageindex, points);
        }
        /// <summary>
        /// 转换图像
        /// </summary>
        /// <param name="sourcerect">原始区域</param>
        /// <param name="destsize">目标大小</param>
        /// <param name="bitsperpixel">每像素位数</param>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page Transform(RECT sourcerect, SIZE destsize, ushort bitsperpixel)
        {
            // Each Transform overload produces a Page from this image at bitsperpixel. sourcerect
            // picks the source region and destsize the target size, and an omitted one selects the
            // page overload without it.
            return page.TransformImg(imageindex, sourcerect, destsize, bitsperpixel);
        }
        /// <summary>
        /// 转换图像
        /// </summary>
        /// <param name="destsize">目标大小</param>
        /// <param name="bitsperpixel">每像素位数</param>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page Transform(SIZE destsize, ushort bitsperpixel)
        {
            return page.TransformImg(imageindex, destsize, bitsperpixel);
        }
        /// <summary>
        /// 转换图像
        /// </summary>
        /// <param name="sourcerect">原始区域</param>
        /// <param name="bitsperpixel">每像素位数</param>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page Transform(RECT sourcerect, ushort bitsperpixel)
        {
            return page.TransformImg(imageindex, sourcerect, bitsperpixel);
        }
        /// <summary>
        /// 转换图像
        /// </summary>
        /// <param name="bitsperpixel">每像素位数</param>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page Transform(ushort bitsperpixel)
        {
            return page.TransformImg(imageindex, bitsperpixel);
        }
        #region transform to paletted
        /// <summary>
        /// 转换图像至PALETTE类型
        /// </summary>
        /// <param name="sourcerect">原始区域</param>
        /// <param name="destsize">目标大小</param>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page TransformToPaletted(RECT sourcerect, SIZE destsize)
        {
            // The paletted variants follow the same rect and size pattern but take no bit-depth
            // argument.
            return page.TransformImgPalette(imageindex, sourcerect, destsize);
        }
        /// <summary>
        /// 转换图像至PALETTE类型
        /// </summary>
        /// <param name="destsize">目标大小</param>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page TransformToPaletted(SIZE destsize)
        {
            return page.TransformImgPalette(imageindex, destsize);
        }
        /// <summary>
        /// 转换图像至PALETTE类型
        /// </summary>
        /// <param name="sourcerect">原始区域</param>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page TransformToPaletted(RECT sourcerect)
        {
            return page.TransformImgPalette(imageindex, sourcerect);
        }
        /// <summary>
        /// 转换图像至PALETTE类型
        /// </summary>
        /// <returns>新页面</returns>
        [SecuritySafeCritical]
        public Page TransformToPaletted()
        {
            return page.TransformImgPalette(imageindex);
        }
        #endregion
        #region rotate
        /// <summary>
        /// 区域为原始大小的图像旋转
        /// </summary>
        /// <param name="sourcerect">原始区域</param>
        /// <param name="rotation">旋转度数</param>
        /// <param name="info">新图像信息</param>
        /// <param name="bitmap">新图像</param>
        [SecuritySafeCritical]
        public void RotateImgArea(RECT sourcerect, IMG_ROTATE rotation, out IMG_INFO info, out byte[] bitmap)
        {
            // These two overloads use this image's own index and return the rotated pixels as a
            // byte array together with info.
            page.RotateImgArea(this.imageindex, sourcerect, rotation, out info, out bitmap);
        }
        /// <summary>
        /// 图像整体旋转
        /// </summary>
        /// <param name="rotation">旋转度数</param>
        /// <param name="info">新图像信息</param>
        /// <param name="bitmap">新图像</param>
        [SecuritySafeCritical]
        public void RotateImgArea(IMG_ROTATE rotation, out IMG_INFO info, out byte[] bitmap)
        {
            page.RotateImgArea(this.imageindex, rotation, out info, out bitmap);
        }
        /// <summary>
        /// 旋转区域
        /// </summary>
        /// <param name="imageindex">源图像</param>
        /// <param name="sourcerect">原始区域</param>
        /// <param name="rotation">旋转度数</param>
        /// <param name="info">新图像信息</param>
        /// <param name="bitmap">新图像</param>
        [SecuritySafeCritical]
        public void RotateImgArea(IMAGEINDEX imageindex, RECT sourcerect, IMG_ROTATE rotation, out IMG_INFO info, out Bitmap bitmap)
        {
            // In this pair the imageindex parameter hides the field, so the page receives the
            // caller's index, not this object's. The result comes back as a Bitmap instead of
            // bytes.
            page.RotateImgArea(imageindex, sourcerect, rotation, out info, out bitmap);
        }
        /// <summary>
        /// 旋转区域
        /// </summary>
        /// <param name="imageindex">源图像</param>
        /// <param name="rotation">旋转度数</param>
        /// <param name="info">新图像信息</param>
        /// <param name="bitmap">新图像</param>
        [SecuritySafeCritical]
        public void RotateImgArea(IMAGEINDEX imageindex, IMG_ROTATE rotation, out IMG_INFO info, out Bitmap bitmap)
        {
            page.RotateImgArea(imageindex, rotation, out info, out bitmap);
        }
        #endregion
        /// <summary>
        /// 获取调色板
        /// </summary>
        public byte[] Palette
        {
            [SecuritySafeCritical]
            get
            {
                return page.GetImgPalette(this.imageindex);
            }
        }
        /// <summary>
        /// 获取表格信息
        /// </summary>
        /// <param name="index">需要的表格信息的序号</param>
        /// <returns>表格信息</returns>
        [SecuritySafeCritical]
        public CELL_INFO GetFrameInfo(int index)
        {
            // index selects one frame entry of this image; the valid range is whatever the page
            // call accepts.
            return page.GetFrameInfo(this.imageindex, index);
        }
        /// <summary>
        /// 获取文本行信息
        /// </summary>
        /// <param name="index">文本行号</param>
        /// <returns>文本行信息</returns>
        [SecuritySafeCritical]
        public RLINE GetLineInfo(int index)
        {
            // Here index is a text line number within this image's line list on the page.
            return page.GetLineInfo(imageindex, index);
        }
        /// <summary>
        /// 锁定
        /// </summary>
        /// <param name="forwrite">是否写入</param>
        /// <param name="info">图像信息</param>
        /// <param name="bitmap">位图</param>
        [SecuritySafeCritical]
        public void Lock(bool forwrite, out IMG_INFO info, out IntPtr bitmap)
        {
            // Every Lock needs a matching Unlock on the same image. bitmap is an unmanaged pointer
            // whose layout is described by info, and forwrite states whether the pixels will be
            // changed through it.
            page.LockBitmap(this.imageindex, forwrite, out info, out bitmap);
        }
        /// <summary>
        /// 解锁
        /// </summary>
        [SecuritySafeCritical]
        public void Unlock()
        {
            // The bitmap is released first and the page is told afterwards, so change handling
            // starts only once the lock is gone. If UnlockBitmap throws, no notification is sent.
            page.UnlockBitmap(this.imageindex);
            page.FireImageChanged(this);
        }
        /// <summary>
        /// 文字区域
        /// </summary>
        /// <returns>文字区域</returns>
        [SecuritySafeCritical]
        public LETTER[] GetLetters()
        {
            // Returns the recognised letters for this image as an array. SetLetters writes an
            // array back, with towhere choosing the target.
            return page.GetLetters(this.imageindex);
        }
        /// <summary>
        /// 设置文字
        /// </summary>
        /// <param name="towhere">目标位置</param>
        /// <param name="letters">文字</param>
        [SecuritySafeCritical]
        public void SetLetters(LETTERSTRENGTH towhere, LETTER[] letters)
        {
            page.SetLetters(towhere, this.imageindex, letters);
        }
        /// <summary>
        /// 转换为2DTXT文件
        /// </summary>
        /// <param name="filename">输出文件名</param>
        [SecuritySafeCritical]
        public void Convert2DTXT(string filename)
        {
            // Both output conversions write a file from this image's index. MakeSearchable also
            // passes fromPage through as the starting page number.
            page.Convert2DTXT(filename, this.imageindex);
        }
        /// <summary>
        /// 制作双层文档
        /// </summary>
        /// <param name="filename">输出文件名</param>
        /// <param name="fromPage">开始页码</param>
        [SecuritySafeCritical]
        public void MakeSearchable(string filename, int fromPage)
        {
            page.MakeSearchable(filename, this.imageindex, fromPage);
        }
        /// <summary>
        /// 去线
        /// </summary>
        /// <param name="rect">区域</param>
        [SecuritySafeCritical]
        public void RemoveLines(RECT rect)
        {
            // Line removal works within rect on this image. It sends no change notification
            // itself, unlike Unlock.
            page.RemoveLines(imageindex, rect);
        }
    }
}
