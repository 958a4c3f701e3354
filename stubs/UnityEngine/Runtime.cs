// Stand-in for Unity's engine (UnityEngine): time, coroutines, the log, the application, PlayerPrefs,
// Resources and JsonUtility, as the game calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.deltaTime;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;

        internal bool Ready()
        {
            if (Engine.frameCount <= frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Engine.time >= resumeAt;
                case Coroutine other when other != this: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Write("[log] " + message);
        public static void LogWarning(object message) => Engine.Write("[warning] " + message);
        public static void LogError(object message) => Engine.Write("[error] " + message);
        public static void LogException(Exception e) => Engine.Write("[exception] " + e);
    }

    public static class Application
    {
        /// <summary>From the setting UNITY_PERSISTENT_DATA_PATH (default: a folder under the user's local data); created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>There is no browser: the URL is written to the log.</summary>
        public static void OpenURL(string url) => Engine.Write("[open url] " + url);
    }

    /// <summary>Kept in one JSON file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
    }

    /// <summary>Assets from the project's Assets/Resources folder (found from the working folder or the program's, upwards),
    /// GameObjects from the prefab builders. The same path always gives the same object.</summary>
    public static class Resources
    {
        private static string root;

        internal static string Root
        {
            get
            {
                if (root != null) return root;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
                            return root = Path.Combine(d.FullName, "Assets", "Resources");
                throw new DirectoryNotFoundException("Assets/Resources not found above " + Directory.GetCurrentDirectory());
            }
        }

        private static Object FromFile(string file, string path)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            // Only the file extension decides the type, and the file is never read. A png becomes
            // a 1 by 1 Texture2D, while Unity gives the image's real size. Any other extension
            // becomes a Tile, while Unity would give a text file as a TextAsset.
            switch (Path.GetExtension(file))
            {
                case ".wav": return new AudioClip { name = name };
                case ".png": return new Texture2D(1, 1) { name = name };
                default: return new Tilemaps.Tile { name = name };
            }
        }

        private static Object LoadPath(string path)
        {
            if (Engine.Prefabs.ContainsKey(path)) return Engine.Asset(path, () => Engine.BuildPrefab(path));
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : Engine.Asset(path, () => FromFile(file, path));
        }

        /// <summary>A png asked for as a Sprite is the sprite of that texture.</summary>
        private static Object As(Object o, Type type)
        {
            if (o is Texture2D tex && type == typeof(Sprite)) return Engine.Asset("sprite:" + tex.name + tex.GetHashCode(), () => Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero));
            return type.IsInstanceOfType(o) ? o : null;
        }

        public static Object Load(string path) => LoadPath(path);
        public static Object Load(string path, Type type) => As(LoadPath(path), type);
        public static T Load<T>(string path) where T : Object => (T)As(LoadPath(path), typeof(T));

        /// <summary>Every asset of the type in the folder and its subfolders, in path order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(Root.Length + 1).Replace('\\', '/'))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => As(LoadPath(f.Substring(0, f.Length - Path.GetExtension(f).Length)), typeof(T)))
                .OfType<T>().ToArray();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json does the parsing here, so properties and dictionaries are filled too;
        /// Unity's JsonUtility fills only serializable fields and does not support dictionaries.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public class AudioClip : Object { }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// The pivot argument is ignored in this stub; Unity stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
    }
}
