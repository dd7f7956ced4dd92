// Part of the engine stand-in's Texture2D: a small PNG writer (8-bit RGBA, no filtering, zlib through
// System.IO.Compression) and a reader for non-interlaced 8-bit greyscale, RGB, palette and RGBA PNGs.
// Pixel rows are given bottom row first, as the engine's textures keep them.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngCodec
    {
        static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_CrcTable;

        static uint Crc(byte[] type, byte[] data)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in type) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] t = Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(t, data));
        }

        static byte ToByte(float f) { return (byte)Math.Round(Math.Min(Math.Max(f, 0f), 1f) * 255f); }

        internal static byte[] Encode(int width, int height, Color[] pixels)
        {
            using (MemoryStream file = new MemoryStream())
            {
                file.Write(s_Signature, 0, 8);
                MemoryStream header = new MemoryStream();
                WriteUInt(header, (uint)width);
                WriteUInt(header, (uint)height);
                header.WriteByte(8);   // bit depth
                header.WriteByte(6);   // RGBA
                header.WriteByte(0); header.WriteByte(0); header.WriteByte(0);
                WriteChunk(file, "IHDR", header.ToArray());

                MemoryStream packed = new MemoryStream();
                using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
                {
                    byte[] row = new byte[1 + width * 4];
                    for (int y = height - 1; y >= 0; y--)
                    {
                        row[0] = 0;
                        for (int x = 0; x < width; x++)
                        {
                            Color c = pixels[y * width + x];
                            int o = 1 + x * 4;
                            row[o] = ToByte(c.r); row[o + 1] = ToByte(c.g); row[o + 2] = ToByte(c.b); row[o + 3] = ToByte(c.a);
                        }
                        z.Write(row, 0, row.Length);
                    }
                }
                WriteChunk(file, "IDAT", packed.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
                return file.ToArray();
            }
        }

        static int ReadInt(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

        internal static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            try { return Decode(data, out width, out height, out pixels); }
            catch (Exception) { return false; }
        }

        static bool Decode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (data[i] != s_Signature[i]) return false;
            int colorType = -1, depth = 0, interlace = 0;
            byte[] palette = null, alphas = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int len = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (len < 0 || body + len > data.Length) return false;
                if (type == "IHDR")
                {
                    width = ReadInt(data, body);
                    height = ReadInt(data, body + 4);
                    depth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE") { palette = new byte[len]; Array.Copy(data, body, palette, 0, len); }
                else if (type == "tRNS") { alphas = new byte[len]; Array.Copy(data, body, alphas, 0, len); }
                else if (type == "IDAT") idat.Write(data, body, len);
                else if (type == "IEND") break;
                pos = body + len + 4;
            }
            if (width <= 0 || height <= 0 || depth != 8 || interlace != 0) return false;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; if (palette == null) return false; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            int stride = width * channels;
            byte[] raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0;
                while (read < raw.Length)
                {
                    int n = z.Read(raw, read, raw.Length - read);
                    if (n <= 0) return false;
                    read += n;
                }
            }
            byte[] prev = new byte[stride];
            byte[] cur = new byte[stride];
            pixels = new Color[width * height];
            for (int row = 0; row < height; row++)
            {
                int o = row * (stride + 1);
                byte filter = raw[o];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0;
                    int b = prev[i];
                    int c = i >= channels ? prev[i - channels] : 0;
                    int x = raw[o + 1 + i];
                    switch (filter)
                    {
                        case 0: break;
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) >> 1; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                        default: return false;
                    }
                    cur[i] = (byte)x;
                }
                int y = height - 1 - row;
                for (int px = 0; px < width; px++)
                {
                    int s = px * channels;
                    byte r, g, bl, al = 255;
                    switch (colorType)
                    {
                        case 0: r = g = bl = cur[s]; break;
                        case 4: r = g = bl = cur[s]; al = cur[s + 1]; break;
                        case 2: r = cur[s]; g = cur[s + 1]; bl = cur[s + 2]; break;
                        case 3:
                            int idx = cur[s];
                            if (idx * 3 + 2 >= palette.Length) return false;
                            r = palette[idx * 3]; g = palette[idx * 3 + 1]; bl = palette[idx * 3 + 2];
                            if (alphas != null && idx < alphas.Length) al = alphas[idx];
                            break;
                        default: r = cur[s]; g = cur[s + 1]; bl = cur[s + 2]; al = cur[s + 3]; break;
                    }
                    pixels[y * width + px] = new Color(r / 255f, g / 255f, bl / 255f, al / 255f);
                }
                byte[] t = prev; prev = cur; cur = t;
            }
            return true;
        }
    }
}
