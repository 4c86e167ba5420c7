// Stand-in for Superla.RadianceHDR: not its code, only the members this project calls. Reads a Radiance .hdr (RGBE, flat or run-length encoded) into a Texture2D.
using System;
using System.Text;
using UnityEngine;

namespace Superla.RadianceHDR
{
    public class RadianceHDRTexture
    {
        public Texture2D texture;

        public RadianceHDRTexture(byte[] data)
        {
            // Header lines end at an empty line; the line after it gives the size, e.g. "-Y 512 +X 1024".
            int position = 0;
            while (ReadLine(data, ref position).Length > 0)
            {
            }
            string[] size = ReadLine(data, ref position).Split(' ');
            int height = int.Parse(size[1]);
            int width = int.Parse(size[3]);

            byte[] scanline = new byte[width * 4];
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                ReadScanline(data, ref position, scanline, width);
                for (int x = 0; x < width; x++)
                {
                    int e = scanline[x * 4 + 3];
                    float f = e == 0 ? 0f : (float)Math.Pow(2, e - 136);
                    // The file runs top to bottom, a texture bottom to top.
                    pixels[(height - 1 - y) * width + x] = new Color(scanline[x * 4] * f, scanline[x * 4 + 1] * f, scanline[x * 4 + 2] * f, 1f);
                }
            }

            texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.SetPixels(pixels);
            texture.Apply();
        }

        private static string ReadLine(byte[] data, ref int position)
        {
            int start = position;
            while (data[position] != '\n')
            {
                position++;
            }
            position++;
            return Encoding.ASCII.GetString(data, start, position - 1 - start).Trim();
        }

        private static void ReadScanline(byte[] data, ref int position, byte[] scanline, int width)
        {
            // New run-length encoding: 2, 2, width high, width low, then each of the four channels.
            if (width < 8 || width > 0x7fff || data[position] != 2 || data[position + 1] != 2 || (data[position + 2] & 0x80) != 0)
            {
                Array.Copy(data, position, scanline, 0, width * 4);
                position += width * 4;
                return;
            }
            position += 4;
            for (int channel = 0; channel < 4; channel++)
            {
                int x = 0;
                while (x < width)
                {
                    int count = data[position++];
                    if (count > 128)
                    {
                        count -= 128;
                        byte value = data[position++];
                        for (int i = 0; i < count; i++)
                        {
                            scanline[(x++) * 4 + channel] = value;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < count; i++)
                        {
                            scanline[(x++) * 4 + channel] = data[position++];
                        }
                    }
                }
            }
        }
    }
}
