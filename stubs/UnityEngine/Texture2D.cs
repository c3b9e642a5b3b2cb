// Stand-in for UnityEngine.Texture2D, TextureFormat and ImageConversion's EncodeToPNG/LoadImage (the Unity engine
// cannot be had here): the texture keeps its pixels (row 0 at the bottom, as in Unity); ReadPixels copies the blank
// active render texture (transparent black); EncodeToPNG writes a real 8-bit RGBA PNG and LoadImage reads 8-bit
// non-interlaced PNGs back.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        private static readonly byte[] _signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The format and mip chain arguments are ignored and pixels are always kept as Color32,
        /// whereas Unity stores the texture in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
            _pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            _pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// The active render texture holds nothing drawn, so the area read becomes transparent black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    if (destX + x < _width && destY + y < _height)
                    {
                        _pixels[(destY + y) * _width + destX + x] = new Color32(0, 0, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing, whereas Unity uploads the set pixels to the graphics device here; in this
        /// stub, reads and writes already share the one pixel array.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = _height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < _width; x++)
                {
                    Color32 c = _pixels[y * _width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.WriteTo(zlib);
            }

            var header = new byte[13];
            WriteUInt(header, 0, (uint)_width);
            WriteUInt(header, 4, (uint)_height);
            header[8] = 8;
            header[9] = 6;

            var png = new MemoryStream();
            png.Write(_signature, 0, _signature.Length);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Replaces the size and pixels with the PNG's; false (texture unchanged) when the data is no PNG it reads.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also decodes JPG data, whereas here anything without the PNG
            // signature gives false.
            if (data.Length < 8 || !System.MemoryExtensions.SequenceEqual(new System.ReadOnlySpan<byte>(data, 0, 8), _signature))
            {
                return false;
            }
            int width = 0, height = 0, channels = 0;
            var idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = (int)ReadUInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (type == "IHDR")
                {
                    width = (int)ReadUInt(data, start);
                    height = (int)ReadUInt(data, start + 4);
                    // Palette images (type 3), bit depths other than 8 and interlaced images all
                    // end with 0 channels and are refused here, though Unity reads them.
                    channels = data[start + 9] switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
                    if (data[start + 8] != 8 || data[start + 12] != 0)
                    {
                        channels = 0;
                    }
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                pos = start + length + 4;
            }
            if (channels == 0)
            {
                return false;
            }

            int stride = width * channels;
            var rows = new byte[height * (stride + 1)];
            idat.Position = 0;
            using (var zlib = new ZLibStream(idat, CompressionMode.Decompress))
            {
                zlib.ReadExactly(rows, 0, rows.Length);
            }

            var pixels = new Color32[width * height];
            var previous = new byte[stride];
            var line = new byte[stride];
            for (int row = 0; row < height; row++)
            {
                int filter = rows[row * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0;
                    int b = previous[i];
                    int c = i >= channels ? previous[i - channels] : 0;
                    int predictor = filter switch
                    {
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => 0
                    };
                    line[i] = (byte)(rows[row * (stride + 1) + 1 + i] + predictor);
                }
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    pixels[y * width + x] = channels switch
                    {
                        1 => new Color32(line[i], line[i], line[i], 255),
                        2 => new Color32(line[i], line[i], line[i], line[i + 1]),
                        3 => new Color32(line[i], line[i + 1], line[i + 2], 255),
                        _ => new Color32(line[i], line[i + 1], line[i + 2], line[i + 3])
                    };
                }
                (previous, line) = (line, previous);
            }

            _width = width;
            _height = height;
            _pixels = pixels;
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = System.Math.Abs(p - a), pb = System.Math.Abs(p - b), pc = System.Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static void WriteChunk(Stream png, string type, byte[] content)
        {
            var chunk = new byte[content.Length + 12];
            WriteUInt(chunk, 0, (uint)content.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            content.CopyTo(chunk, 8);
            WriteUInt(chunk, content.Length + 8, Crc(chunk, 4, content.Length + 4));
            png.Write(chunk, 0, chunk.Length);
        }

        private static uint Crc(byte[] bytes, int offset, int count)
        {
            if (_crcTable == null)
            {
                _crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    _crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
            {
                crc = _crcTable[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteUInt(byte[] bytes, int offset, uint value)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        private static uint ReadUInt(byte[] bytes, int offset)
        {
            return (uint)(bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3]);
        }
    }
}
