// Stand-in for Unity's camera, rendering, sound and animation, written for this game's calls. It
// draws nothing and plays nothing: materials, animators, audio sources and render settings keep
// their state; textures hold pixels (Blit copies them, PNG goes through BigGustave).
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    /// <summary>A perspective camera at its position looking along +z.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public Color backgroundColor { get; set; }

        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        static float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            // The camera's rotation is ignored and rays always point along +z. Unity turns the ray
            // by the camera's rotation.
            return new Ray(transform.position, new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1));
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var d = w - transform.position;
            // The camera's rotation is ignored here as well. Unity uses the camera's full view
            // transform.
            return new Vector3((d.x / (d.z * TanHalf * Aspect) + 1) / 2, (d.y / (d.z * TanHalf) + 1) / 2, d.z);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value; }

        T Get<T>(string name) => m_Values.TryGetValue(name, out var v) && v is T t ? t : default;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);
    }

    public class Renderer : Component
    {
        Material m_Instance;
        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get => m_Instance ??= sharedMaterial != null ? new Material(sharedMaterial) : new Material();
            set => m_Instance = value;
        }

        internal override void OnCloned() { sharedMaterial = m_Instance ?? sharedMaterial; m_Instance = null; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and the pivot are dropped. In Unity they choose the part of the texture the
        /// sprite shows and the sprite's origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4, RGB24 = 3 }

    /// <summary>Pixels as RGBA bytes, row 0 at the bottom as in Unity.</summary>
    public class Texture : Object
    {
        internal byte[] m_Pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new byte[width * height * 4];
        }

        internal void CopyPixels(Texture src, int sx, int sy, int w, int h, int dx, int dy)
        {
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int tx = dx + x, ty = dy + y, fx = sx + x, fy = sy + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height || fx < 0 || fy < 0 || fx >= src.width || fy >= src.height) continue;
                    Buffer.BlockCopy(src.m_Pixels, (fy * src.width + fx) * 4, m_Pixels, (ty * width + tx) * 4, 4);
                }
        }
    }

    public class Texture2D : Texture
    {
        readonly bool m_Alpha;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        /// <summary>
        /// No mipmaps are made, whatever mipChain says. The format only decides whether EncodeToPNG
        /// writes alpha.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { m_Alpha = format != TextureFormat.RGB24; }

        public void SetPixel(int x, int y, Color c)
        {
            // Coordinates outside the texture index past the pixel array or into another row.
            // Unity clamps or repeats them according to the wrap mode.
            int i = (y * width + x) * 4;
            m_Pixels[i] = (byte)(Mathf.Clamp01(c.r) * 255 + 0.5f);
            m_Pixels[i + 1] = (byte)(Mathf.Clamp01(c.g) * 255 + 0.5f);
            m_Pixels[i + 2] = (byte)(Mathf.Clamp01(c.b) * 255 + 0.5f);
            m_Pixels[i + 3] = (byte)(Mathf.Clamp01(c.a) * 255 + 0.5f);
        }

        public Color GetPixel(int x, int y)
        {
            int i = (y * width + x) * 4;
            return new Color(m_Pixels[i] / 255f, m_Pixels[i + 1] / 255f, m_Pixels[i + 2] / 255f, m_Pixels[i + 3] / 255f);
        }

        /// <summary>Copies from RenderTexture.active.</summary>
        public void ReadPixels(Rect source, int destX, int destY) =>
            CopyPixels(RenderTexture.active, (int)source.x, (int)source.y, (int)source.width, (int)source.height, destX, destY);

        /// <summary>
        /// This does nothing here, because reads already see the pixel array. In Unity it uploads
        /// the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, m_Alpha);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    builder.SetPixel(new Pixel(m_Pixels[i], m_Pixels[i + 1], m_Pixels[i + 2], m_Alpha ? m_Pixels[i + 3] : (byte)255, false), x, height - 1 - y);
                }
            return builder.Save();
        }

        internal static Texture2D FromPng(byte[] bytes)
        {
            var png = Png.Open(bytes);
            var tex = new Texture2D(png.Width, png.Height);
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    var p = png.GetPixel(x, png.Height - 1 - y);
                    int i = (y * png.Width + x) * 4;
                    tex.m_Pixels[i] = p.R; tex.m_Pixels[i + 1] = p.G; tex.m_Pixels[i + 2] = p.B; tex.m_Pixels[i + 3] = p.A;
                }
            return tex;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        /// <summary>
        /// This does nothing here; in Unity the texture goes back to a pool for reuse.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source pixels, scaled to the target; no shader runs.</summary>
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);

        /// <summary>
        /// The material is ignored here. In Unity, the material's shader processes the pixels.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (source == null || dest == null || ReferenceEquals(source, dest)) return;
            if (source.width == dest.width && source.height == dest.height)
            {
                Buffer.BlockCopy(source.m_Pixels, 0, dest.m_Pixels, 0, dest.m_Pixels.Length);
                return;
            }
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    Buffer.BlockCopy(source.m_Pixels, ((y * source.height / dest.height) * source.width + x * source.width / dest.width) * 4,
                        dest.m_Pixels, (y * dest.width + x) * 4, 4);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        /// <summary>The state last asked for by Play.</summary>
        public string currentState { get; private set; }
        public void Play(string stateName) => currentState = stateName;
        /// <summary>
        /// The value is stored but never changes currentState. In Unity, parameters drive the state
        /// machine's transitions.
        /// </summary>
        public void SetInteger(string name, int value) => m_Ints[name] = value;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// This stays true until Stop is called. In Unity it turns false when a clip that is not
        /// looping finishes.
        /// </summary>
        public bool isPlaying => m_Playing && clip != null;
        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
    }

    /// <summary>Reads a file:// URL at once.</summary>
    public class WWW : IDisposable
    {
        public string error { get; }
        public bool isDone => true;
        public Texture2D texture { get; }

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            while (path.StartsWith("//")) path = path.Substring(1);
            try { texture = Texture2D.FromPng(File.ReadAllBytes(path)); }
            catch (Exception e) { error = e.Message; }
        }

        public void Dispose() { }
    }
}
