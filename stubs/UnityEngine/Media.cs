// Stands in for Unity's media assets: textures (real pixels, PNG/JPG via Stb), sprites, meshes, materials, renderers, audio as state, and WWW over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Img = StbImageSharp;
using ImgW = StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels; // bottom row first, as Unity stores them

        public Texture2D(int width, int height) { Resize(width, height); }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            Array.Fill(pixels, Color.white);
            return true;
        }
        public void Apply() { } // Unity uploads to the GPU here; the pixels are already current

        public bool LoadImage(byte[] data)
        {
            Img.ImageResult image;
            try { image = Img.ImageResult.FromMemory(data, Img.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(image.Width, image.Height);
            byte[] d = image.Data;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(d[i], d[i + 1], d[i + 2], d[i + 3]);
                }
            return true;
        }

        // RGBA bytes with the top row first, as the encoders expect.
        byte[] TopDownBytes()
        {
            byte[] d = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    d[i] = c.r; d[i + 1] = c.g; d[i + 2] = c.b; d[i + 3] = c.a;
                }
            return d;
        }
        public byte[] EncodeToPNG()
        {
            MemoryStream s = new MemoryStream();
            new ImgW.ImageWriter().WritePng(TopDownBytes(), width, height, ImgW.ColorComponents.RedGreenBlueAlpha, s);
            return s.ToArray();
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            MemoryStream s = new MemoryStream();
            new ImgW.ImageWriter().WriteJpg(TopDownBytes(), width, height, ImgW.ColorComponents.RedGreenBlueAlpha, s, quality);
            return s.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is dropped in this stub, whereas Unity stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    // Like Unity, the arrays are copied on get and set; as the mesh's own arrays are never changed
    // in place, a clone (Instantiate) may share them.
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];
        Vector2[] uvs = new Vector2[0];

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        // Only channel 0 (uv) is kept.
        public void GetUVs(int channel, List<Vector2> list) { list.Clear(); list.AddRange(uvs); }
        public void SetUVs(int channel, List<Vector2> list) { uvs = list.ToArray(); }
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>
        /// Unity's AudioClip.Create takes a sample count, channels and frequency and derives the
        /// length from them; this stub takes the length in seconds directly and holds no sample
        /// data.
        /// </summary>
        public static AudioClip Create(string name, float length = 1f) { return new AudioClip { name = name, length = length }; }
    }

    // Nothing is heard: sources keep what was played, and play for the clip's length in unscaled time.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public List<AudioClip> oneShots = new List<AudioClip>();
        public static List<AudioClip> clipsPlayedAtPoint = new List<AudioClip>();
        float playStart = -1f;

        internal override Component CloneComponent()
        {
            AudioSource copy = (AudioSource)base.CloneComponent();
            copy.oneShots = new List<AudioClip>();
            copy.playStart = -1f;
            return copy;
        }

        public bool isPlaying { get { return playStart >= 0 && clip != null && (loop || Time.unscaledTime - playStart < clip.length); } }
        public void Play() { playStart = Time.unscaledTime; }
        public void Stop() { playStart = -1f; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { clipsPlayedAtPoint.Add(clip); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        // Set (e.g. "http://127.0.0.1:8123") to serve NAME.s3.amazonaws.com/path from {bucketEndpoint}/NAME/path.
        public static string bucketEndpoint = Environment.GetEnvironmentVariable("BUCKET_ENDPOINT");
        const string BucketHost = ".s3.amazonaws.com";

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;

        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public override bool keepWaiting { get { return !done; } }

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                Uri u = new Uri(url);
                string target = string.IsNullOrEmpty(bucketEndpoint) || !u.Host.EndsWith(BucketHost) ? url
                    : bucketEndpoint.TrimEnd('/') + "/" + u.Host.Substring(0, u.Host.Length - BucketHost.Length) + u.PathAndQuery;
                using HttpResponseMessage response = await client.GetAsync(target, cancel.Token);
                bytes = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; bytes = new byte[0]; }
            done = true;
        }

        public void Dispose() { cancel.Cancel(); }
    }
}
