// Stand-in for Mono.Android's Android.Graphics: colors, typefaces, drawables named by resource, and
// bitmaps decoded, scaled and compressed with SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>
    /// Imitates Android graphics types, with bitmaps decoded, resized and encoded through
    /// SkiaSharp.
    /// </summary>
    public readonly struct Color : IEquatable<Color>
    {
        private readonly int argb;

        public Color(int argb) => this.argb = argb;
        public Color(int r, int g, int b, int a = 255) => argb = (a << 24) | (r << 16) | (g << 8) | b;

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);

        public int ToArgb() => argb;
        public bool Equals(Color other) => other.argb == argb;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => argb;
        public override string ToString() => "#" + argb.ToString("X8");
        public static implicit operator int(Color color) => color.argb;
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2
    }

    public sealed class Typeface : Java.Lang.Object
    {
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap bitmap) => Image = bitmap;

        internal SKBitmap Image { get; private set; }
        public int Width => Image.Width;
        public int Height => Image.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.Image.Resize(new SKImageInfo(dstWidth, dstHeight), new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var data = Image.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        public void Recycle()
        {
            Image?.Dispose();
            Image = null;
        }

        public enum CompressFormat
        {
            Jpeg,
            Png
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes an image file; with InJustDecodeBounds only its size is read. Null when it is no image.</summary>
        public static Bitmap DecodeFile(string pathName, Options opts = null)
        {
            if (!File.Exists(pathName)) return null;
            if (opts?.InJustDecodeBounds == true)
            {
                using var codec = SKCodec.Create(pathName);
                opts.OutWidth = codec?.Info.Width ?? -1;
                opts.OutHeight = codec?.Info.Height ?? -1;
                return null;
            }

            var bitmap = SKBitmap.Decode(pathName);
            if (bitmap == null) return null;
            if (opts != null)
            {
                opts.OutWidth = bitmap.Width;
                opts.OutHeight = bitmap.Height;
            }

            return new Bitmap(bitmap);
        }

        /// <summary>
        /// DecodeFile never reads InSampleSize or InPurgeable, so the full-size image is decoded,
        /// where Android decodes one subsampled by InSampleSize.
        /// </summary>
        public sealed class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public bool InPurgeable { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource, known by its name (the app's drawables are blank placeholders).</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable(string name) => Name = name;
        public string Name { get; }
        public Color? Tint { get; set; }
        public override string ToString() => Name;
    }
}
