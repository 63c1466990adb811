// Stand-in for Android.Graphics.Bitmap and BitmapFactory: decodes a PNG file (what the phone's camera sees) into
// ARGB pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        private readonly int[] pixels;

        internal Bitmap(int width, int height, int[] pixels)
        {
            Width = width;
            Height = height;
            this.pixels = pixels;
        }

        public int Width { get; }
        public int Height { get; }

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            // No bounds are checked beyond Array.Copy, so a bad rectangle throws ArgumentException
            // here; Android throws IllegalArgumentException or ArrayIndexOutOfBoundsException.
            for (var row = 0; row < height; row++)
                Array.Copy(this.pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>The decoded image, or null when the file is missing or not a PNG it can read.</summary>
        public static Bitmap DecodeFile(string pathName)
        {
            try
            {
                // Only an IOException gives null; other failures, such as a denied file or bad
                // compressed data, propagate, whereas Android's decodeFile returns null for them.
                using var stream = File.OpenRead(pathName);
                return DecodeStream(stream);
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>Decodes a non-interlaced PNG of any colour type and bit depth; null for anything else.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            // Only PNG is read and interlaced ones give null; Android's BitmapFactory also decodes
            // JPEG, WebP, GIF and interlaced PNG.
            var reader = new BinaryReader(stream);
            if (reader.ReadUInt64() != 0x0A1A0A0D474E5089UL)
                return null;
            int width = 0, height = 0, depth = 0, colorType = 0;
            byte[] palette = null, transparency = null;
            var data = new MemoryStream();
            while (true)
            {
                var length = ReadInt(reader);
                var type = new string(reader.ReadChars(4));
                var chunk = reader.ReadBytes(length);
                reader.ReadInt32();
                if (type == "IHDR")
                {
                    width = BigEndian(chunk, 0);
                    height = BigEndian(chunk, 4);
                    depth = chunk[8];
                    colorType = chunk[9];
                    if (chunk[12] != 0)
                        return null;
                }
                else if (type == "PLTE")
                    palette = chunk;
                else if (type == "tRNS")
                    transparency = chunk;
                else if (type == "IDAT")
                    data.Write(chunk);
                else if (type == "IEND")
                    break;
            }

            var channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (channels == 0)
                return null;
            var bitsPerPixel = channels * depth;
            var rowBytes = (width * bitsPerPixel + 7) / 8;
            var bpp = Math.Max(1, bitsPerPixel / 8);
            data.Position = 0;
            using var inflater = new ZLibStream(data, CompressionMode.Decompress);
            var previous = new byte[rowBytes];
            var row = new byte[rowBytes];
            var pixels = new int[width * height];
            for (var y = 0; y < height; y++)
            {
                var filter = inflater.ReadByte();
                inflater.ReadExactly(row);
                for (var i = 0; i < rowBytes; i++)
                {
                    int a = i >= bpp ? row[i - bpp] : 0, b = previous[i], c = i >= bpp ? previous[i - bpp] : 0;
                    row[i] += (byte)(filter switch
                    {
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => 0,
                    });
                }
                for (var x = 0; x < width; x++)
                    pixels[y * width + x] = Pixel(row, x, depth, colorType, channels, palette, transparency);
                (previous, row) = (row, previous);
            }
            return new Bitmap(width, height, pixels);
        }

        private static int Pixel(byte[] row, int x, int depth, int colorType, int channels, byte[] palette, byte[] transparency)
        {
            int Sample(int channel)
            {
                var index = x * channels + channel;
                if (depth == 16)
                    return row[index * 2];
                if (depth == 8)
                    return row[index];
                var bit = index * depth;
                var value = (row[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
                return colorType == 3 ? value : value * 255 / ((1 << depth) - 1);
            }

            int r, g, b, alpha = 255;
            switch (colorType)
            {
                case 3:
                    var entry = Sample(0);
                    (r, g, b) = (palette[entry * 3], palette[entry * 3 + 1], palette[entry * 3 + 2]);
                    if (transparency != null && entry < transparency.Length)
                        alpha = transparency[entry];
                    break;
                // A tRNS chunk is applied here only to palette images; for grey and RGB images
                // Android also makes the colour it names transparent.
                case 0:
                case 4:
                    r = g = b = Sample(0);
                    if (colorType == 4)
                        alpha = Sample(1);
                    break;
                default:
                    (r, g, b) = (Sample(0), Sample(1), Sample(2));
                    if (colorType == 6)
                        alpha = Sample(3);
                    break;
            }
            return alpha << 24 | r << 16 | g << 8 | b;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static int ReadInt(BinaryReader reader) => BigEndian(reader.ReadBytes(4), 0);

        private static int BigEndian(byte[] bytes, int offset)
            => bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
    }
}
