using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WPFGUI.ImageProcess
{
    /// <summary>
    /// Decodes downloaded images (icons, PNG, GIF, JPEG, BMP) into images of a given size.
    /// </summary>
    public static class ImageHelper
    {
        #region Methods

        /// <summary>
        /// Decodes a stream from its start into a square image of the given size: of an icon file
        /// the frame that fits the size best, of other images the picture scaled to fit, centred
        /// and keeping its proportions. The kind is read from the bytes, because servers often
        /// give icons a wrong MIME type.
        /// </summary>
        /// <param name="streamSource">Image bytes</param>
        /// <param name="mimeType">MIME type the server gave</param>
        /// <param name="iSize">Width and height of the result in pixels</param>
        /// <returns>The image, or null when the bytes are no image that can be decoded</returns>
        public static Image StreamToImage(Stream streamSource, MIMEType mimeType, int iSize)
        {
            Image imageSource = null;
            try
            {
                if (streamSource.CanSeek)
                    streamSource.Position = 0;

                byte[] abHeader = new byte[4];
                int iRead = streamSource.Read(abHeader, 0, 4);
                if (streamSource.CanSeek)
                    streamSource.Position = 0;

                // Icon files start with 00 00 01 00.
                if (iRead == 4 && abHeader[0] == 0 && abHeader[1] == 0 && abHeader[2] == 1 && abHeader[3] == 0)
                {
                    using (Icon icon = new Icon(streamSource, new Size(iSize, iSize)))
                        imageSource = icon.ToBitmap();
                }
                else
                {
                    imageSource = Image.FromStream(streamSource);
                }

                if (imageSource.Width == iSize && imageSource.Height == iSize)
                    return imageSource;

                Bitmap bitmapSized = new Bitmap(iSize, iSize);
                double dScale = Math.Min((double)iSize / imageSource.Width, (double)iSize / imageSource.Height);
                int iWidth = Math.Max(1, (int)Math.Round(imageSource.Width * dScale));
                int iHeight = Math.Max(1, (int)Math.Round(imageSource.Height * dScale));
                using (Graphics graphics = Graphics.FromImage(bitmapSized))
                {
                    graphics.Clear(Color.Transparent);
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(imageSource, (iSize - iWidth) / 2, (iSize - iHeight) / 2, iWidth, iHeight);
                }
                imageSource.Dispose();
                return bitmapSized;
            }
            catch (Exception)
            {
                imageSource?.Dispose();
                return null;
            }
        }

        #endregion
    }
}
