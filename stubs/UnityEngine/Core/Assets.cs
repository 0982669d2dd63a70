// Stand-in for UnityEngine Resources, TextAsset, Texture, Texture2D, TextureFormat, Sprite, Material, ScriptableObject and the legacy WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>GameObjects come from Engine.RegisterPrefab; TextAssets from files under [output]/Resources ("a/b" reads a/b.txt, a/b.json, ...);
    /// AudioClip, Sprite, Texture2D and Material are blank placeholders named after the path.</summary>
    public class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Engine.NormalizePath(path);
            Type type = systemTypeInstance;
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Engine.GetPrefab(path);
                if (prefab != null)
                {
                    return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
                }
                if (type != typeof(Object))
                {
                    return null;
                }
            }
            if (s_Cache.TryGetValue((path, type), out Object cached))
            {
                return cached;
            }
            string name = Path.GetFileName(path);
            Object asset = null;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                byte[] bytes = ReadFile(path);
                asset = bytes == null ? null : new TextAsset(bytes) { name = name };
            }
            else if (type == typeof(AudioClip))
            {
                // For AudioClip, Sprite, Texture2D, Texture and Material a placeholder is made
                // whatever the path, so those loads never give null; Unity returns null when no
                // asset is at the path.
                asset = new AudioClip(name);
            }
            else if (type == typeof(Sprite))
            {
                var texture = new Texture2D(1, 1) { name = name };
                asset = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 100f);
                asset.name = name;
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = new Texture2D(1, 1) { name = name };
            }
            else if (type == typeof(Material))
            {
                asset = new Material { name = name };
            }
            if (asset != null)
            {
                s_Cache[(path, type)] = asset;
            }
            return asset;
        }

        private static byte[] ReadFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string ext in new[] { ".txt", ".json", ".bytes" })
            {
                if (File.Exists(full + ext))
                {
                    return File.ReadAllBytes(full + ext);
                }
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta"))
                {
                    return File.ReadAllBytes(file);
                }
            }
            return null;
        }

        /// <summary>Loaded at once; isDone (and the yield) completes on the next frame.</summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { m_Asset = Load(path) };

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { m_Asset = Load<T>(path) };

        /// <summary>
        /// This frees nothing and every cached asset stays, whereas Unity unloads assets that
        /// nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
            m_Name = "";
        }

        public TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
            m_Name = "";
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes => m_Bytes;

        public override string ToString() => text;
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        ETC_RGB4 = 34
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public virtual int height
        {
            get => m_Height;
            set => m_Height = value;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Name = "";
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
            format = textureFormat;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        // Reads the size from PNG or JPEG data; other data gives Unity's 8x8 "?" image.
        public bool LoadImage(byte[] data)
        {
            int w = 8;
            int h = 8;
            bool ok = false;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                ok = true;
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF)
                    {
                        break;
                    }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        ok = true;
                        break;
                    }
                    i += 2 + len;
                }
            }
            // Only the size changes: no pixels are decoded and format keeps its value, while Unity
            // fills the texture with the image and may change its format.
            m_Width = w;
            m_Height = h;
            return ok;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Sprite()
        {
            m_Name = "";
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        }
    }

    public class Material : Object
    {
        public Material()
        {
            m_Name = "";
        }

        public Material(Material source)
        {
            // Only the name is copied and color starts again at white, whereas Unity's copy takes
            // every property of the source material.
            m_Name = source?.name ?? "";
        }

        public Color color { get; set; } = Color.white;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    /// <summary>A GET through the loopback proxy named by http_proxy, on a background task; without it, fails at once with "offline".
    /// The result is taken on the frame after the request was made (waiting for the answer then), so runs are repeatable.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly Dictionary<string, HttpClient> s_Clients = new Dictionary<string, HttpClient>();
        private readonly Task m_Task;
        private readonly int m_Frame;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;

        public WWW(string url)
        {
            this.url = url;
            m_Frame = Engine.s_FrameCount;
            string proxy = Application.Proxy;
            if (string.IsNullOrEmpty(proxy))
            {
                m_Error = "offline";
                return;
            }
            HttpClient client;
            lock (s_Clients)
            {
                if (!s_Clients.TryGetValue(proxy, out client))
                {
                    var handler = new HttpClientHandler { Proxy = new WebProxy(proxy), UseProxy = true };
                    s_Clients[proxy] = client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(20) };
                }
            }
            m_Task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    {
                        m_Bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    m_Error = e is TaskCanceledException ? "Request timeout" : e.Message;
                }
            });
        }

        public string url { get; }

        public bool isDone
        {
            get
            {
                if (m_Task == null)
                {
                    return true;
                }
                if (Engine.s_FrameCount == m_Frame)
                {
                    return m_Task.IsCompleted;
                }
                m_Task.Wait();
                return true;
            }
        }

        public override bool keepWaiting => m_Task != null && (Engine.s_FrameCount == m_Frame || !isDone);

        public string error
        {
            get
            {
                Finish();
                return m_Error;
            }
        }

        public byte[] bytes
        {
            get
            {
                Finish();
                return m_Bytes;
            }
        }

        public string text
        {
            get
            {
                Finish();
                return Encoding.UTF8.GetString(m_Bytes);
            }
        }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);

        /// <summary>
        /// This does nothing, so a running request is not cancelled, whereas Unity's Dispose aborts
        /// the download.
        /// </summary>
        public void Dispose()
        {
        }

        private void Finish() => m_Task?.Wait();
    }
}
