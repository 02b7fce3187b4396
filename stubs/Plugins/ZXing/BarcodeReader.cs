// Stand-in for ZXing.Net's Unity binding (BarcodeReader over Color32 pixels); the decoding is ZXing.Net's own.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        // Decodes pixels laid out as the engine gives them: row by row from the bottom row.
        public Result Decode(Color32[] pixels, int width, int height)
        {
            if (pixels == null || width <= 0 || height <= 0 || pixels.Length < width * height) return null;
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width, dst = y * width * 4;
                for (int x = 0; x < width; x++, dst += 4)
                {
                    Color32 c = pixels[src + x];
                    rgba[dst] = c.r;
                    rgba[dst + 1] = c.g;
                    rgba[dst + 2] = c.b;
                    rgba[dst + 3] = c.a;
                }
            }
            return Decode(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }
}
