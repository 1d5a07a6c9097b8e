// Stand-in for Unity's assets: Resources.Load over the Resources folder next to the program, TextAsset,
// Texture/Texture2D (decoded by StbImageSharp), Sprite, Material, AudioClip, AudioSource, and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StbImageSharp;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Only these extensions are found, so any other file, such as .bytes text or .ogg audio
        /// that Unity imports, loads as null.
        /// </summary>
        static readonly (string ext, Type type)[] Kinds =
        {
            (".json", typeof(TextAsset)), (".txt", typeof(TextAsset)),
            (".prefab", typeof(GameObject)), (".png", typeof(Texture2D)), (".jpg", typeof(Texture2D)),
            (".png", typeof(Sprite)), (".jpg", typeof(Sprite)), (".mat", typeof(Material)), (".wav", typeof(AudioClip)),
        };
        static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // Unity returns the same asset object for every load of a path; a missing path gives null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Find(path, out string dir);
            if (file == null) return null;
            foreach (var k in Kinds)
            {
                if (!systemTypeInstance.IsAssignableFrom(k.type)) continue;
                string f = Directory.EnumerateFiles(dir).FirstOrDefault(x =>
                    string.Equals(Path.GetFileName(x), file + k.ext, StringComparison.OrdinalIgnoreCase));
                if (f != null) return Get(f, k.type);
            }
            return null;
        }

        // The folder (matched case-insensitively) that holds the asset, and the asset's base name.
        static string Find(string path, out string dir)
        {
            dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string part = parts[i];
                dir = Directory.EnumerateDirectories(dir).FirstOrDefault(d =>
                    string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return Directory.Exists(dir) ? parts[parts.Length - 1] : null;
        }

        static Object Get(string file, Type type)
        {
            string key = file.ToLowerInvariant() + "|" + type.Name;
            if (Cache.TryGetValue(key, out Object o) && o != null) return o;
            string name = Path.GetFileNameWithoutExtension(file);
            // A .mat file gives an empty Material and its content is never read, unlike Unity,
            // which loads the material's shader and properties.
            if (type == typeof(TextAsset)) o = new TextAsset(File.ReadAllBytes(file));
            else if (type == typeof(GameObject)) o = Layout.BuildAsset(File.ReadAllText(file));
            else if (type == typeof(Texture2D))
            {
                Texture2D t = new Texture2D(1, 1);
                t.LoadImage(File.ReadAllBytes(file));
                o = t;
            }
            else if (type == typeof(Sprite))
            {
                Texture2D t = (Texture2D)Get(file, typeof(Texture2D));
                o = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Material)) o = new Material();
            else o = new AudioClip(File.ReadAllBytes(file));
            o.name = name;
            Cache[key] = o;
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // PNG or JPEG only, as Unity: true and the image's size; anything else leaves the texture and gives false.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4) return false;
            bool png = data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            bool jpg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpg) return false;
            try
            {
                // The pixels are decoded only to take the image's size and are then dropped,
                // unlike Unity, which loads them into the texture.
                ImageResult img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = img.Width;
                height = img.Height;
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is ignored here, unlike Unity, where the sprite keeps it as its
            // pivot.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Material : Object { }

    public class AudioClip : Object
    {
        // Length in seconds from a PCM WAV header (fmt and data chunks); 0 for anything else.
        internal AudioClip(byte[] wav)
        {
            int rate = 0, blockAlign = 0;
            for (int p = 12; wav.Length >= 12 && p + 8 <= wav.Length;)
            {
                string id = Encoding.ASCII.GetString(wav, p, 4);
                int size = BitConverter.ToInt32(wav, p + 4);
                if (id == "fmt " && p + 24 <= wav.Length)
                {
                    rate = BitConverter.ToInt32(wav, p + 12);
                    blockAlign = BitConverter.ToInt16(wav, p + 20);
                }
                else if (id == "data" && rate > 0 && blockAlign > 0)
                {
                    length = (float)Math.Min(size, wav.Length - p - 8) / blockAlign / rate;
                    break;
                }
                if (size < 0) break;
                p += 8 + size + (size & 1);
            }
        }
        /// <summary>
        /// Only the length is known; the clip holds no samples, channels or frequency, unlike
        /// Unity's AudioClip.
        /// </summary>
        public float length { get; }
    }

    // Keeps what is playing: a clip plays from Play until Stop or, unless it loops, until its length has passed
    // in unscaled time (the frame of Play itself counts as playing).
    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        bool _playing;
        float _start;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get
            {
                if (_playing && !loop && (_clip == null || Time.realtimeSinceStartup - _start > _clip.length)) _playing = false;
                return _playing;
            }
        }

        /// <summary>
        /// Play only records the start time; no sound is produced and volume has no effect, unlike
        /// Unity.
        /// </summary>
        public void Play()
        {
            _playing = _clip != null;
            _start = Time.realtimeSinceStartup;
        }

        public void Stop() { _playing = false; }
    }

    // Unity's JsonUtility rules: fields only (public or [SerializeField], not [NonSerialized]), nested types only if
    // [Serializable] (or engine structs such as Vector3), lists and arrays of those; no engine object references.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.None,
        };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, Settings); }
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, Settings); }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Element(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }
        static bool Element(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t); }

        class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
                        && Serializable(f.FieldType))
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new NullAsEmpty(p.ValueProvider, ((FieldInfo)member).FieldType);
                return p;
            }
        }

        // Unity writes a null string as "", a null list/array as [] and a null [Serializable] object with its defaults.
        class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider _inner;
            readonly Type _type;
            public NullAsEmpty(IValueProvider inner, Type type) { _inner = inner; _type = type; }
            public void SetValue(object target, object value) { _inner.SetValue(target, value); }
            public object GetValue(object target)
            {
                object v = _inner.GetValue(target);
                if (v != null) return v;
                if (_type == typeof(string)) return "";
                if (_type.IsArray) return Array.CreateInstance(_type.GetElementType(), 0);
                return Activator.CreateInstance(_type, true);
            }
        }
    }
}
