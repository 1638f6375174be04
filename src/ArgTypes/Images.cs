/*
 * Images passed to and from the engine: image and file format descriptions, the flags and
 * modes of image files, image areas and conversions, and the results of preprocessing.
 */
using System.Runtime.InteropServices;

namespace Normenex.OmniPage.CSDK.ArgTypes
{
    /// <summary>Properties of an uncompressed image.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IMG_INFO
    {
        /// <summary>Width and height in pixels.</summary>
        public SIZE Size;
        /// <summary>Horizontal and vertical resolution in dots per inch.</summary>
        public SIZE DPI;
        /// <summary>Bits per pixel: 1, 8 or 24.</summary>
        public ushort BitsPerPixel;
    }

    /// <summary>Properties of an encoded image held in memory.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COMPRESSED_IMG_INFO
    {
        /// <summary>Format of the encoded data.</summary>
        public IMF_FORMAT Format;
    }

    /// <summary>Image file formats; the RF_ values are bits, so that they combine.</summary>
    public enum IMF_FORMAT
    {
        /// <summary>Found from the file.</summary>
        FF_AUTO = -1,
        RF_TIF = 1,
        RF_BMP = 2,
        RF_PNG = 4,
        RF_JPEG = 8,
        RF_GIF = 16,
        RF_PDF = 32,
    }

    /// <summary>Modes of opening an image file.</summary>
    public enum FILEOPENMODE
    {
        IMGF_READ = 0,
        IMGF_RDWR,
        IMGF_REWRITE,
    }

    /// <summary>Rotations and mirrorings of an image.</summary>
    public enum IMG_ROTATE
    {
        ROTATE_NONE = 0,
        ROTATE_RIGHT,
        ROTATE_DOWN,
        ROTATE_LEFT,
        MIRROR_HORIZ,
        MIRROR_VERT,
    }

    /// <summary>How pixels are joined when an image is scaled down.</summary>
    public enum IMG_STRETCHMODE
    {
        STRETCH_DEFAULT = 0,
        STRETCH_DELETE,
        STRETCH_OR,
        STRETCH_AND,
        STRETCH_AVG,
        STRETCH_CONTINUE,
    }

    /// <summary>Order of the lines of a returned bitmap.</summary>
    public enum IMG_LINEORDER
    {
        TOP_DOWN = 0,
        BOTTOM_UP,
    }

    /// <summary>Padding of the lines of a returned bitmap.</summary>
    public enum IMG_PADDING
    {
        PAD_BYTEBOUNDARY = 0,
        PAD_WORDBOUNDARY,
        PAD_DWORDBOUNDARY,
    }

    /// <summary>Order of the colour bytes of a returned bitmap.</summary>
    public enum IMG_RGBORDER
    {
        COLOR_RGB = 0,
        COLOR_BGR,
    }

    /// <summary>Flags of an image.</summary>
    public enum IMG_FLAGS
    {
        IMGF_NONE = 0,
        IMGF_SCANNED,
        IMGF_INVERTED,
    }

    /// <summary>Ways of starting an image from lines of pixels.</summary>
    public enum START_CONV
    {
        CONV_TOP_DOWN = 0,
        CONV_BOTTOM_UP,
    }

    /// <summary>Which password of a PDF file is given.</summary>
    public enum PDF_PASSWORD_MODE
    {
        PDF_USER_PASSWORD = 0,
        PDF_OWNER_PASSWORD,
    }

    /// <summary>Restrictions of a PDF file, as flags.</summary>
    [System.Flags]
    public enum PDF_RESTRICTIONS
    {
        PDF_NO_RESTRICTION = 0,
        PDF_NO_PRINT = 1,
        PDF_NO_MODIFY = 2,
        PDF_NO_COPY = 4,
    }

    /// <summary>Encryption levels of output files.</summary>
    public enum ENCRYPT_LEVEL
    {
        kNoEncrypt = 0,
        k40bitEncrypt,
        k128bitEncrypt,
    }

    /// <summary>Ways of converting an image to black and white or to grey.</summary>
    public enum IMG_CONVERSION
    {
        CONVERSION_DEFAULT = 0,
        BINARIZATION_DEFAULT,
        BINARIZATION_THRESHOLD,
    }

    /// <summary>Resolution enhancement while converting.</summary>
    public enum IMG_RESENH
    {
        RESOLUTION_ENHANCEMENT_NONE = 0,
        RESOLUTION_ENHANCEMENT_NORMAL,
    }

    /// <summary>Flags of a colour depth conversion.</summary>
    public enum CONVIMG_FLAGS
    {
        CNV_AUTO = 0,
        CNV_NEAREST,
        CNV_DITHER,
    }

    /// <summary>Filling methods of zones.</summary>
    public enum FILLINGMETHOD
    {
        FILL_DEFAULT = 0,
        FILLING_OMNIFONT = 1,
        FILLING_DRAFTDOT9 = 2,
        FILLING_OMR = 4,
        FILLING_HAND = 5,
    }

    /// <summary>Despeckle methods.</summary>
    public enum DESPECKLE_METHOD
    {
        DESPECKLE_AUTO = 0,
        DESPECKLE_HALFTONE,
        DESPECKLE_PEPPER,
    }

    /// <summary>Flags of filling an area of an image.</summary>
    public enum FILLAREA_FLAGS
    {
        FILL_INSIDE = 0,
        FILL_OUTSIDE,
    }

    /// <summary>Flags of cropping an image.</summary>
    public enum CROP_FLAGS
    {
        CROP_DEFAULT = 0,
        CROP_WHITE,
        CROP_BLACK,
    }

    /// <summary>Directions of erosion and dilation.</summary>
    public enum ERO_DIL_TYPE
    {
        ERO_DIL_ALL = 0,
        ERO_DIL_HORIZONTAL,
        ERO_DIL_VERTICAL,
    }

    /// <summary>Results of preprocessing a page.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PREPROC_INFO
    {
        /// <summary>Rotation applied to the image.</summary>
        public IMG_ROTATE Rotation;
        /// <summary>Slope removed by deskewing.</summary>
        public int Slope;
    }

    /// <summary>Layout of a book spread: the page content and its best orientation.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CUT_INFO
    {
        /// <summary>Rectangle of the page content.</summary>
        public RECT rcPage;
        /// <summary>Rotation for the optimal orientation.</summary>
        public IMG_ROTATE Rotation;
    }
}
