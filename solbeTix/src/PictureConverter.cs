/*
 * Converts between .NET Image or Icon objects and the COM IPictureDisp type. It derives from
 * AxHost to reach that class's protected static conversion helpers. The private constructor leaves
 * the static methods as the only way to use it.
 */
using System;
using stdole;
using System.Windows.Forms;
using System.Drawing;

namespace BrareMex.Client.OutlookAddin
{    
    class PictureConverter : AxHost
    {
        private PictureConverter() : base(String.Empty) { }
        public static stdole.IPictureDisp ImageToPictureDisp(System.Drawing.Image image)
        {
            return (IPictureDisp) GetIPictureDispFromPicture(image);
        }
        public static stdole.IPictureDisp IconToPictureDisp(System.Drawing.Icon icon)
        {
            // Icons go through a bitmap first; the picture keeps its own copy of it.
            using (Bitmap bmp = icon.ToBitmap())
                return ImageToPictureDisp(bmp);
        }
        public static System.Drawing.Image PictureDispToImage(stdole.IPictureDisp picture)
        {
            return GetPictureFromIPicture(picture);
        }
    }   
}
