// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Texture2D.EncodeToPNG, a real PNG (8-bit RGBA) of the texture's pixels.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static uint[] crcTable;

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            Color[] pixels = tex.GetPixels();
            var image = new MemoryStream();
            using (var z = new ZLibStream(image, CompressionLevel.Optimal, true))
            {
                var line = new byte[1 + w * 4];
                for (int y = h - 1; y >= 0; y--) // PNG rows run top to bottom, Unity's bottom to top
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color c = pixels[y * w + x];
                        line[1 + x * 4] = ToByte(c.r);
                        line[2 + x * 4] = ToByte(c.g);
                        line[3 + x * 4] = ToByte(c.b);
                        line[4 + x * 4] = ToByte(c.a);
                    }
                    z.Write(line, 0, line.Length);
                }
            }
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)w);
            WriteBigEndian(header, 4, (uint)h);
            header[8] = 8; // bit depth
            header[9] = 6; // RGBA
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", image.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float v) => (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);

        private static void WriteBigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var word = new byte[4];
            WriteBigEndian(word, 0, (uint)data.Length);
            s.Write(word, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            s.Write(typeAndData, 0, typeAndData.Length);
            WriteBigEndian(word, 0, Crc(typeAndData));
            s.Write(word, 0, 4);
        }

        private static uint Crc(byte[] data)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
