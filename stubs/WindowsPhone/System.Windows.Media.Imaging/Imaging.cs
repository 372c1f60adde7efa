// Stand-in of the Windows Phone platform (not the real platform): bitmaps. Images are decoded, scaled and
// JPEG-encoded by SkiaSharp; pixels are kept as the phone keeps them, premultiplied ARGB in one int each.
using System;
using System.IO;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        None = 0,
        DelayCreation = 2,
        IgnoreImageCache = 8,
        BackgroundCreation = 16,
    }

    public abstract class BitmapSource : DependencyObject
    {
        internal int[] m_Pixels = new int[0];
        internal int m_Width;
        internal int m_Height;

        public int PixelWidth
        {
            get { return m_Width; }
        }

        public int PixelHeight
        {
            get { return m_Height; }
        }

        internal void SetPixels(SKBitmap bitmap)
        {
            using (SKBitmap bgra = bitmap.Copy(SKColorType.Bgra8888))
            {
                m_Width = bgra.Width;
                m_Height = bgra.Height;
                m_Pixels = new int[m_Width * m_Height];
                Buffer.BlockCopy(bgra.Bytes, 0, m_Pixels, 0, m_Pixels.Length * 4);
            }
        }

        internal SKBitmap ToSKBitmap()
        {
            var bitmap = new SKBitmap(new SKImageInfo(m_Width, m_Height, SKColorType.Bgra8888, SKAlphaType.Premul));
            // The constructor is unchanged from the original.
            byte[] bytes = new byte[m_Pixels.Length * 4];
            Buffer.BlockCopy(m_Pixels, 0, bytes, 0, bytes.Length);
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bitmap.GetPixels(), bytes.Length);
            return bitmap;
        }
    }

    public class BitmapImage : BitmapSource
    {
        /// <summary>
        /// Ignored here: SetSource always decodes at once on the calling thread. On the phone,
        /// DelayCreation puts the decoding off until it is needed, and BackgroundCreation moves it
        /// to a background thread.
        /// </summary>
        public BitmapCreateOptions CreateOptions { get; set; }

        public void SetSource(Stream streamSource)
        {
            // as on the phone, the image is read from the stream's current position
            using (SKBitmap bitmap = SKBitmap.Decode(streamSource))
            {
                if (bitmap == null)
                {
                    throw new NotSupportedException("The stream is not an image.");
                }
                SetPixels(bitmap);
            }
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            m_Width = source.PixelWidth;
            m_Height = source.PixelHeight;
            m_Pixels = (int[])source.m_Pixels.Clone();
        }

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            m_Width = pixelWidth;
            m_Height = pixelHeight;
            m_Pixels = new int[pixelWidth * pixelHeight];
        }

        public int[] Pixels
        {
            get { return m_Pixels; }
        }
    }

    public static class Extensions
    {
        // Scales the bitmap to targetWidth x targetHeight and writes it to the stream as a JPEG.
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (SKBitmap source = bitmap.ToSKBitmap())
            using (SKBitmap scaled = source.Resize(new SKImageInfo(targetWidth, targetHeight, SKColorType.Bgra8888, SKAlphaType.Premul), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear)))
            using (SKData data = scaled.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                data.SaveTo(targetStream);
            }
        }
    }
}
