// Part of the stand-in of the Unity engine: Texture2D (pixels in memory, row 0 at the bottom as
// in Unity), Sprite (a part of a texture) and ImageConversion (PNG written with
// StbImageWriteSharp; PNG/JPEG read with StbImageSharp).
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public sealed class Texture2D : Object
    {
        private Color[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat and mipChain are ignored here, and pixels are always kept as Color with no
        /// mip levels, unlike Unity, which stores the format asked for and builds mip levels when
        /// mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        internal void Resize(int newWidth, int newHeight)
        {
            width = Math.Max(1, newWidth);
            height = Math.Max(1, newHeight);
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("SetPixels: the array must have width * height colours.");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color32[] GetPixels32()
        {
            return Array.ConvertAll(pixels, c => (Color32)c);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("SetPixels32: the array must have width * height colours.");
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        // Uploads to the GPU in Unity; here the pixels are already where they are read from.
        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        // The stand-in draws nothing, so only the texture is kept.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var rgba = new byte[tex.width * tex.height * 4];
            Color32[] pixels = tex.GetPixels32();
            for (int y = 0; y < tex.height; y++)
            {
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = pixels[(tex.height - 1 - y) * tex.width + x];
                    int i = (y * tex.width + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        // Replaces the texture's size and pixels with the picture; false when it cannot be read.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
                return false;
            tex.Resize(image.Width, image.Height);
            var pixels = new Color32[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = (y * image.Width + x) * 4;
                    pixels[(image.Height - 1 - y) * image.Width + x] = new Color32(
                        image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            tex.SetPixels32(pixels);
            return true;
        }
    }
}
