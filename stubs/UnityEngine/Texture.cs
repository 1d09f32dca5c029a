// Stand-in for the game engine's textures and sprites: Texture, Texture2D (its RGBA32 pixels kept in
// memory, rows from the bottom up as in the engine; EncodeToPNG writes a real PNG of them and LoadImage
// reads PNG data back), TextureFormat and Sprite. Uploading to a graphics card (Apply) is not rebuilt.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
    }

    public class Texture2D : Texture
    {
        const int BytesPerPixel = 4;

        int pixelWidth;
        int pixelHeight;
        byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        /// <summary>
        /// The format, mipChain and linear arguments are ignored in this stub, so every texture
        /// keeps 4 bytes per pixel and has no mip levels; Unity creates the texture in the
        /// requested format and, when mipChain is true, with a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Resize(width, height);
        }

        public override int width
        {
            get { return pixelWidth; }
        }

        public override int height
        {
            get { return pixelHeight; }
        }

        void Resize(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture has out of range width / height");
            pixelWidth = width;
            pixelHeight = height;
            pixels = new byte[width * height * BytesPerPixel];
        }

        /// <summary>Fills the texture from raw data in its format, rows from the bottom up.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < pixels.Length)
            {
                throw new InvalidOperationException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            Array.Copy(data, pixels, pixels.Length);
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            return Png.Encode(pixelWidth, pixelHeight, pixels);
        }

        /// <summary>Replaces size and pixels with a PNG image's; false (texture unchanged) if the data
        /// is not a PNG this stand-in reads (8-bit, not interlaced).</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is read here, so JPG data gives false and leaves the texture
            // unchanged, while Unity's LoadImage also reads JPG.
            int w, h;
            byte[] rgba = Png.Decode(data, out w, out h);
            if (rgba == null) return false;
            pixelWidth = w;
            pixelHeight = h;
            pixels = rgba;
            return true;
        }
    }

    public class Sprite : Object
    {
        /// <summary>The engine's way to make a sprite in code; the stand-in's sprites draw nothing, so
        /// only their identity counts.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored in this stub, so the sprite has no area or pivot of
            // its own; in Unity the rect picks the part of the texture the sprite shows and the
            // pivot sets its origin within that rect.
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }

    /// <summary>A small PNG writer and reader for 8-bit RGBA pixels kept bottom row first.</summary>
    static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        public static byte[] Encode(int width, int height, byte[] rgba)
        {
            int stride = width * 4;
            var raw = new MemoryStream();
            for (int row = height - 1; row >= 0; row--)
            {
                raw.WriteByte(0);
                raw.Write(rgba, row * stride, stride);
            }
            var output = new MemoryStream();
            output.Write(Signature, 0, Signature.Length);
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(output, "IHDR", header.ToArray());
            WriteChunk(output, "IDAT", Compress(raw.ToArray()));
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        public static byte[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < Signature.Length + 12) return null;
            for (int i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i]) return null;
            }
            int colorType = -1, bitDepth = 0, interlace = 0;
            byte[] palette = null, paletteAlpha = null;
            var idat = new MemoryStream();
            int pos = Signature.Length;
            while (pos + 12 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (length < 0 || pos + 12 + length > data.Length) return null;
                int body = pos + 8;
                if (Crc(data, pos + 4, length + 4) != (uint)ReadInt(data, body + length)) return null;
                if (type == "IHDR")
                {
                    width = ReadInt(data, body);
                    height = ReadInt(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE")
                {
                    palette = Slice(data, body, length);
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = Slice(data, body, length);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, body, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos += 12 + length;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (channels == 0 || bitDepth != 8 || interlace != 0 || width <= 0 || height <= 0) return null;
            if (colorType == 3 && palette == null) return null;
            byte[] raw;
            try
            {
                raw = Decompress(idat.ToArray());
            }
            catch (InvalidDataException)
            {
                return null;
            }
            int stride = width * channels;
            if (raw.Length < (stride + 1) * height) return null;
            byte[] lines = Unfilter(raw, stride, height, channels);
            if (lines == null) return null;
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int target = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    int s = y * stride + x * channels;
                    int t = target + x * 4;
                    switch (colorType)
                    {
                        case 0:
                            rgba[t] = rgba[t + 1] = rgba[t + 2] = lines[s];
                            rgba[t + 3] = 255;
                            break;
                        case 2:
                            rgba[t] = lines[s];
                            rgba[t + 1] = lines[s + 1];
                            rgba[t + 2] = lines[s + 2];
                            rgba[t + 3] = 255;
                            break;
                        case 3:
                            int index = lines[s];
                            if (index * 3 + 2 >= palette.Length) return null;
                            rgba[t] = palette[index * 3];
                            rgba[t + 1] = palette[index * 3 + 1];
                            rgba[t + 2] = palette[index * 3 + 2];
                            rgba[t + 3] = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
                            break;
                        case 4:
                            rgba[t] = rgba[t + 1] = rgba[t + 2] = lines[s];
                            rgba[t + 3] = lines[s + 1];
                            break;
                        default:
                            Array.Copy(lines, s, rgba, t, 4);
                            break;
                    }
                }
            }
            return rgba;
        }

        /// <summary>Undoes the per-line filters (none, sub, up, average, Paeth).</summary>
        static byte[] Unfilter(byte[] raw, int stride, int height, int bpp)
        {
            var lines = new byte[stride * height];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                int src = y * (stride + 1) + 1;
                int dst = y * stride;
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? lines[dst + i - bpp] : 0;
                    int b = y > 0 ? lines[dst - stride + i] : 0;
                    int c = i >= bpp && y > 0 ? lines[dst - stride + i - bpp] : 0;
                    int predictor;
                    switch (filter)
                    {
                        case 0: predictor = 0; break;
                        case 1: predictor = a; break;
                        case 2: predictor = b; break;
                        case 3: predictor = (a + b) / 2; break;
                        case 4: predictor = Paeth(a, b, c); break;
                        default: return null;
                    }
                    lines[dst + i] = (byte)(raw[src + i] + predictor);
                }
            }
            return lines;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        static byte[] Compress(byte[] raw)
        {
            var output = new MemoryStream();
            using (var z = new ZLibStream(output, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            return output.ToArray();
        }

        static byte[] Decompress(byte[] compressed)
        {
            var output = new MemoryStream();
            using (var z = new ZLibStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                z.CopyTo(output);
            }
            return output.ToArray();
        }

        static void WriteChunk(Stream output, string type, byte[] body)
        {
            byte[] typeAndBody = new byte[4 + body.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndBody, 0);
            Array.Copy(body, 0, typeAndBody, 4, body.Length);
            WriteInt(output, body.Length);
            output.Write(typeAndBody, 0, typeAndBody.Length);
            WriteInt(output, (int)Crc(typeAndBody, 0, typeAndBody.Length));
        }

        static void WriteInt(Stream output, int value)
        {
            output.WriteByte((byte)(value >> 24));
            output.WriteByte((byte)(value >> 16));
            output.WriteByte((byte)(value >> 8));
            output.WriteByte((byte)value);
        }

        static int ReadInt(byte[] data, int at)
        {
            return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
        }

        static byte[] Slice(byte[] data, int at, int length)
        {
            var part = new byte[length];
            Array.Copy(data, at, part, 0, length);
            return part;
        }

        static uint Crc(byte[] data, int at, int length)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = at; i < at + length; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
