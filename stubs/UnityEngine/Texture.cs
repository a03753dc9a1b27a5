// Stand-in for Unity's Texture, Texture2D, TextureFormat and RenderTexture (engine part): textures keep their
// pixels (row 0 at the bottom, as in Unity); Texture2D reads and writes PNG (8-bit grey, grey+alpha, RGB, RGBA,
// palette; not interlaced).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        internal int textureWidth;
        internal int textureHeight;
        internal Color32[] pixels = new Color32[0];

        public virtual int width
        {
            get { return textureWidth; }
        }

        public virtual int height
        {
            get { return textureHeight; }
        }

        internal void Allocate(int w, int h)
        {
            textureWidth = w;
            textureHeight = h;
            pixels = new Color32[w * h];
        }
    }

    public class Texture2D : Texture
    {
        static Texture2D white;

        // A 4x4 white texture, shared.
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4);
                    white.name = "UnityWhite";
                    for (int i = 0; i < white.pixels.Length; i++)
                        white.pixels[i] = new Color32(255, 255, 255, 255);
                }
                return white;
            }
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The format and mipChain arguments are ignored: every texture here holds Color32 pixels,
        /// whereas Unity allocates storage in the given format, with mip levels when mipChain is
        /// true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Allocate(width, height);
        }

        /// <summary>
        /// Coordinates outside the texture are dropped here; Unity instead wraps or clamps them
        /// according to the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < textureWidth && y < textureHeight)
                pixels[y * textureWidth + x] = color;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, while Unity follows the wrap mode,
        /// which repeats by default.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, textureWidth - 1);
            y = Mathf.Clamp(y, 0, textureHeight - 1);
            return pixels[y * textureWidth + x];
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length && i < colors.Length; i++)
                pixels[i] = colors[i];
        }

        public Color[] GetPixels()
        {
            var colors = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                colors[i] = pixels[i];
            return colors;
        }

        // Uploads to the graphics card in Unity; the pixels here are already the texture.
        public void Apply()
        {
        }

        // Copies a block of the active RenderTexture (the screen has no pixels here) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
                return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx < from.width && sy < from.height)
                        SetPixel(destX + x, destY + y, from.pixels[sy * from.width + sx]);
                }
        }

        // Replaces size and pixels with the PNG image in data; false (texture unchanged) if it cannot be read.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is decoded here; JPEG data, which Unity's LoadImage also accepts,
            // gives false.
            int w, h;
            Color32[] image;
            if (data == null || !Png.Decode(data, out w, out h, out image))
                return false;
            textureWidth = w;
            textureHeight = h;
            pixels = image;
            return true;
        }

        /// <summary>
        /// The result always has an alpha channel; Unity's EncodeToPNG writes an RGB24 texture
        /// without one.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return Png.Encode(textureWidth, textureHeight, pixels);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height);
            this.depth = depth;
        }

        internal void Fill(Color32 color)
        {
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = color;
        }
    }

    // PNG reading and writing for Texture2D (bottom-up rows in memory, top-down in the file).
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        internal static bool Decode(byte[] data, out int width, out int height, out Color32[] result)
        {
            width = height = 0;
            result = null;
            if (data.Length < 8 || !Equal(data, 0, Signature))
                return false;
            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, alphas = null;
            var compressed = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (start + length > data.Length)
                    return false;
                if (type == "IHDR")
                {
                    width = ReadInt(data, start);
                    height = ReadInt(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "PLTE")
                    palette = Slice(data, start, length);
                else if (type == "tRNS")
                    alphas = Slice(data, start, length);
                else if (type == "IDAT")
                    compressed.Write(data, start, length);
                else if (type == "IEND")
                    break;
                pos = start + length + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (width <= 0 || height <= 0 || bitDepth != 8 || interlace != 0 || channels == 0 || colorType == 3 && palette == null)
                return false;
            byte[] raw;
            try
            {
                compressed.Position = 0;
                var inflated = new MemoryStream();
                using (var z = new ZLibStream(compressed, CompressionMode.Decompress))
                    z.CopyTo(inflated);
                raw = inflated.ToArray();
            }
            catch (InvalidDataException)
            {
                return false;
            }
            int stride = width * channels;
            if (raw.Length < (stride + 1) * height)
                return false;
            var previous = new byte[stride];
            var row = new byte[stride];
            result = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, row, 0, stride);
                Unfilter(filter, row, previous, channels);
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    Color32 c;
                    if (colorType == 0)
                        c = new Color32(row[i], row[i], row[i], 255);
                    else if (colorType == 2)
                        c = new Color32(row[i], row[i + 1], row[i + 2], 255);
                    else if (colorType == 3)
                    {
                        int p = row[i] * 3;
                        c = p + 2 < palette.Length
                            ? new Color32(palette[p], palette[p + 1], palette[p + 2], alphas != null && row[i] < alphas.Length ? alphas[row[i]] : (byte)255)
                            : new Color32(0, 0, 0, 255);
                    }
                    else if (colorType == 4)
                        c = new Color32(row[i], row[i], row[i], row[i + 1]);
                    else
                        c = new Color32(row[i], row[i + 1], row[i + 2], row[i + 3]);
                    result[(height - 1 - y) * width + x] = c;
                }
                byte[] swap = previous;
                previous = row;
                row = swap;
            }
            return true;
        }

        static void Unfilter(int filter, byte[] row, byte[] previous, int bpp)
        {
            for (int i = 0; i < row.Length; i++)
            {
                int left = i >= bpp ? row[i - bpp] : 0;
                int up = previous[i];
                int upLeft = i >= bpp ? previous[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = left; break;
                    case 2: add = up; break;
                    case 3: add = (left + up) / 2; break;
                    case 4: add = Paeth(left, up, upLeft); break;
                    default: add = 0; break;
                }
                row[i] = (byte)(row[i] + add);
            }
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        // 8-bit RGBA, no filtering.
        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                    }
                }
            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            var chunk = new byte[body.Length + 12];
            WriteInt(chunk, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(body, 0, chunk, 8, body.Length);
            WriteInt(chunk, body.Length + 8, (int)Crc(chunk, 4, body.Length + 4));
            s.Write(chunk, 0, chunk.Length);
        }

        static uint Crc(byte[] data, int start, int count)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++)
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static int ReadInt(byte[] b, int i)
        {
            return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        }

        static void WriteInt(byte[] b, int i, int value)
        {
            b[i] = (byte)(value >> 24);
            b[i + 1] = (byte)(value >> 16);
            b[i + 2] = (byte)(value >> 8);
            b[i + 3] = (byte)value;
        }

        static bool Equal(byte[] data, int start, byte[] expected)
        {
            for (int i = 0; i < expected.Length; i++)
                if (data[start + i] != expected[i])
                    return false;
            return true;
        }

        static byte[] Slice(byte[] data, int start, int length)
        {
            var part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }
    }
}
