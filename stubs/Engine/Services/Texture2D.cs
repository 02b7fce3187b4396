// Stand-in for the Unity engine's Texture2D (not the real engine): RGBA pixels decoded with StbImageSharp, saved as PNG.
using System;
using System.IO;
using System.IO.Compression;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        int w;
        int h;
        /// <summary>RGBA, 4 bytes a pixel, rows from the top.</summary>
        byte[] rgba;

        /// <summary>A blank asset: one white pixel.</summary>
        protected Texture2D()
            : this(1, 1, new byte[] { 255, 255, 255, 255 })
        {
        }

        internal Texture2D(int width, int height, byte[] rgbaPixels)
        {
            w = width;
            h = height;
            rgba = rgbaPixels;
        }

        /// <summary>A texture from PNG/JPG/... file bytes, or null when they are not an image.</summary>
        internal static Texture2D Decode(byte[] imageBytes, string name)
        {
            if (imageBytes == null || imageBytes.Length == 0)
            {
                return null;
            }
            try
            {
                // Rows stay top first, as the decoder gives them, unlike Unity, whose Texture2D
                // keeps pixel rows bottom first.
                ImageResult image = ImageResult.FromMemory(imageBytes, ColorComponents.RedGreenBlueAlpha);
                Texture2D texture = new Texture2D(image.Width, image.Height, image.Data);
                texture.name = name ?? string.Empty;
                return texture;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public int width
        {
            get { return w; }
        }

        public int height
        {
            get { return h; }
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA, no filtering).</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < h; y++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(rgba, y * w * 4, w * 4);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)w);
            BigEndian(header, 4, (uint)h);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            BigEndian(chunk, 8 + data.Length, Crc(chunk, 4, data.Length + 4));
            png.Write(chunk, 0, chunk.Length);
        }

        static void BigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static uint Crc(byte[] buffer, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= buffer[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
