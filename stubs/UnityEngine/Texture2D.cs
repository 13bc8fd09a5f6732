// Stands in for the Unity engine (UnityEngine): Texture, Texture2D (pixels kept as Color32, row 0 at the bottom; PNG/JPG via StbImageSharp), Sprite, TextureFormat, SpriteMeshType.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        BGRA32 = 14
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        /// <summary>Width in pixels.</summary>
        public int width { get { return m_Width; } }

        /// <summary>Height in pixels.</summary>
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;
        private TextureFormat m_Format;

        /// <summary>A blank 2x2 texture (what the stand-in leaves in an unwired asset field).</summary>
        public Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Format = textureFormat;
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public TextureFormat format { get { return m_Format; } }

        /// <summary>The pixel at (x, y), y = 0 being the bottom row; coordinates outside are clamped to the edge.</summary>
        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        /// <summary>Uploads to the GPU in Unity; there is no GPU here, so the pixels are already where they are read from.</summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        /// <summary>Decodes PNG or JPG bytes into this texture (RGBA32, resized to the image). False, texture unchanged, when the bytes are not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null) return false;
            int w = image.Width;
            int h = image.Height;
            Color32[] pixels = new Color32[w * h];
            byte[] src = image.Data;
            for (int row = 0; row < h; row++)
            {
                // image rows run top-down; Unity's row 0 is the bottom one
                int srcRow = h - 1 - row;
                for (int x = 0; x < w; x++)
                {
                    int s = (srcRow * w + x) * 4;
                    pixels[row * w + x] = new Color32(src[s], src[s + 1], src[s + 2], src[s + 3]);
                }
            }
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            m_Format = TextureFormat.RGBA32;
            return true;
        }

        /// <summary>The texture as an RGBA PNG (top row first, as PNG has it).</summary>
        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[m_Width * m_Height * 4];
            for (int row = 0; row < m_Height; row++)
            {
                int dstRow = m_Height - 1 - row;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[row * m_Width + x];
                    int d = (dstRow * m_Width + x) * 4;
                    rgba[d] = c.r;
                    rgba[d + 1] = c.g;
                    rgba[d + 2] = c.b;
                    rgba[d + 3] = c.a;
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                ImageWriter writer = new ImageWriter();
                writer.WritePng(rgba, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>The pixels in the texture's format, row by row from the bottom (RGBA32: r,g,b,a per pixel; RGB24: r,g,b; ARGB32: a,r,g,b; BGRA32: b,g,r,a; Alpha8: a).</summary>
        public byte[] GetRawTextureData()
        {
            int n = m_Pixels.Length;
            byte[] data;
            switch (m_Format)
            {
                case TextureFormat.Alpha8:
                    data = new byte[n];
                    for (int i = 0; i < n; i++) data[i] = m_Pixels[i].a;
                    return data;
                case TextureFormat.RGB24:
                    data = new byte[n * 3];
                    for (int i = 0; i < n; i++)
                    {
                        data[i * 3] = m_Pixels[i].r;
                        data[i * 3 + 1] = m_Pixels[i].g;
                        data[i * 3 + 2] = m_Pixels[i].b;
                    }
                    return data;
                case TextureFormat.ARGB32:
                    data = new byte[n * 4];
                    for (int i = 0; i < n; i++)
                    {
                        data[i * 4] = m_Pixels[i].a;
                        data[i * 4 + 1] = m_Pixels[i].r;
                        data[i * 4 + 2] = m_Pixels[i].g;
                        data[i * 4 + 3] = m_Pixels[i].b;
                    }
                    return data;
                case TextureFormat.BGRA32:
                    data = new byte[n * 4];
                    for (int i = 0; i < n; i++)
                    {
                        data[i * 4] = m_Pixels[i].b;
                        data[i * 4 + 1] = m_Pixels[i].g;
                        data[i * 4 + 2] = m_Pixels[i].r;
                        data[i * 4 + 3] = m_Pixels[i].a;
                    }
                    return data;
                default:
                    data = new byte[n * 4];
                    for (int i = 0; i < n; i++)
                    {
                        data[i * 4] = m_Pixels[i].r;
                        data[i * 4 + 1] = m_Pixels[i].g;
                        data[i * 4 + 2] = m_Pixels[i].b;
                        data[i * 4 + 3] = m_Pixels[i].a;
                    }
                    return data;
            }
        }
    }

    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;
        private Vector4 m_Border;

        /// <summary>A blank sprite over a blank 2x2 texture (what the stand-in leaves in an unwired asset field).</summary>
        public Sprite()
        {
            m_Texture = new Texture2D(2, 2);
            m_Rect = new Rect(0f, 0f, 2f, 2f);
            m_Pivot = new Vector2(1f, 1f);
        }

        /// <summary>The texture the sprite cuts from.</summary>
        public Texture2D texture { get { return m_Texture; } }

        /// <summary>The sprite's rectangle on the texture, in pixels.</summary>
        public Rect rect { get { return m_Rect; } }

        /// <summary>The pivot in pixels from the rect's bottom-left corner (as Unity; Create takes it normalized).</summary>
        public Vector2 pivot { get { return m_Pivot; } }

        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        /// <summary>Border sizes in pixels: left, bottom, right, top.</summary>
        public Vector4 border { get { return m_Border; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight, Vector4.zero);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        }

        /// <summary>A sprite over rect of texture; pivot is normalized (0..1) over the rect. A null texture gives null, as Unity (which logs an error).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null)
            {
                Debug.LogError("Sprite.Create: the texture is null.");
                return null;
            }
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            sprite.m_Border = border;
            return sprite;
        }
    }
}
