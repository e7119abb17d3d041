// Stand-in for UnityEngine's graphics, physics and audio components. Nothing is drawn or played: each keeps
// its state (texture, mesh, bounds, collider size, volume, playing) so that the game's code and the host can
// read it. Texture2D decodes and encodes pictures through StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D flips rows on decode and encode to keep its pixels bottom-up; Renderer and Camera
    /// compute from the transform alone.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        /// RGBA, rows from the bottom up as Unity keeps them.
        private byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// Replaces the size and pixels with those of a PNG or JPG; false when the bytes aren't a picture.
        public bool LoadImage(byte[] data)
        {
            try
            {
                var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = img.Width;
                height = img.Height;
                pixels = Flip(img.Data, width, height);
                return true;
            }
            catch (Exception)
            {
                width = height = 8;
                pixels = new byte[8 * 8 * 4];
                return false;
            }
        }

        private static byte[] Flip(byte[] src, int w, int h)
        {
            var dst = new byte[src.Length];
            for (int y = 0; y < h; y++) Array.Copy(src, y * w * 4, dst, (h - 1 - y) * w * 4, w * 4);
            return dst;
        }

        public Color GetPixel(int x, int y)
        {
            int i = (Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)) * 4;
            return new Color(pixels[i] / 255f, pixels[i + 1] / 255f, pixels[i + 2] / 255f, pixels[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color c)
        {
            int i = (y * width + x) * 4;
            pixels[i] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255);
            pixels[i + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255);
            pixels[i + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255);
            pixels[i + 3] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255);
        }

        /// <summary>
        /// Empty here: SetPixel already writes the array that GetPixel and EncodeToJPG read,
        /// whereas Unity uploads pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(Flip(pixels, width, height), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }

    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new Shader, where Unity returns null for a name it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Texture mainTexture;
        /// <summary>
        /// The shader is dropped here; a Unity Material keeps it.
        /// </summary>
        public Material(Shader shader) { }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        /// <summary>
        /// Gives the shared material itself, unlike Unity, which copies it on first read.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }

        /// World bounds of the mesh on this object (a point at the position when there is none).
        public Bounds bounds
        {
            get
            {
                Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 c = transform.TransformPoint(m.bounds.center);
                Vector3 s = transform.lossyScale;
                // Size ignores rotation, whereas Unity's world bounds enclose the rotated box.
                return new Bounds(c, new Vector3(Math.Abs(m.bounds.size.x * s.x), Math.Abs(m.bounds.size.y * s.y), Math.Abs(m.bounds.size.z * s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// Orthographic: the screen's middle is the camera's position, its height 2 * orthographicSize.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / pixelHeight;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * unit, c.y + (p.y - pixelHeight / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / pixelHeight;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + pixelWidth / 2f, (p.y - c.y) / unit + pixelHeight / 2f, p.z - c.z);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public float spatialBlend;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when a clip that
        /// doesn't loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}
