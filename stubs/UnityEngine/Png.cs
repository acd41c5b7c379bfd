// Part of the Texture2D stand-in: the PNG encoding behind EncodeToPNG and LoadImage (8-bit RGB or
// RGBA, not interlaced), with zlib from the runtime.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static byte[] Encode(int width, int height, Color[] pixels)
        {
            var raw = new MemoryStream();
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            var output = new MemoryStream();
            output.Write(Signature, 0, Signature.Length);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(output, "IHDR", header);
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        internal static Color[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature))
            {
                return null;
            }
            var idat = new MemoryStream();
            int colorType = 0, depth = 0;
            for (var pos = 8; pos + 8 <= data.Length;)
            {
                var length = ReadInt(data, pos);
                var type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR")
                {
                    width = ReadInt(data, pos + 8);
                    height = ReadInt(data, pos + 12);
                    depth = data[pos + 16];
                    // The interlace byte after the colour type is never read, so an
                    // Adam7-interlaced file is unfiltered as if its data were plain top-to-bottom
                    // rows; Unity's LoadImage reads interlaced files as well.
                    colorType = data[pos + 17];
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, pos + 8, length);
                }
                pos += length + 12;
            }
            var channels = colorType == 6 ? 4 : colorType == 2 ? 3 : 0;
            // Only 8-bit RGB and RGBA images decode here. Any other bit depth or colour type gives
            // null, whereas Unity's LoadImage also reads greyscale, palette and 16-bit PNG files.
            if (depth != 8 || channels == 0)
            {
                return null;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                z.CopyTo(raw);
            }
            var bytes = raw.ToArray();
            var stride = width * channels;
            var previous = new byte[stride];
            var pixels = new Color[width * height];
            for (var row = 0; row < height; row++)
            {
                var filter = bytes[row * (stride + 1)];
                var line = new byte[stride];
                Array.Copy(bytes, row * (stride + 1) + 1, line, 0, stride);
                for (var i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0, b = previous[i], c = i >= channels ? previous[i - channels] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    var add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2
                        : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    line[i] = (byte)(line[i] + add);
                }
                for (var x = 0; x < width; x++)
                {
                    var o = x * channels;
                    pixels[(height - 1 - row) * width + x] = new Color32(line[o], line[o + 1], line[o + 2], channels == 4 ? line[o + 3] : (byte)255);
                }
                previous = line;
            }
            return pixels;
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            var head = new byte[8];
            WriteInt(head, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            output.Write(head, 0, 8);
            output.Write(body, 0, body.Length);
            var crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(body, 0, body.Length, crc) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            output.Write(tail, 0, 4);
        }

        private static uint Crc(byte[] buffer, int offset, int count, uint crc)
        {
            for (var i = offset; i < offset + count; i++)
            {
                crc ^= buffer[i];
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static int ReadInt(byte[] buffer, int offset)
        {
            return buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3];
        }
    }
}
