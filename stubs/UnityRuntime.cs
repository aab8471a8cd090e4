// Stand-in for the rest of the Unity 4 engine that the game's scripts call: Time, Debug, Application,
// PlayerPrefs, WWW, and plain components (lights, renderers, materials, textures, colliders,
// particles, audio). There is no rendering and no sound: a renderer holds its materials, an audio
// source records what it plays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            // deltaTime is the step times timeScale with no upper limit; Unity caps it at
            // Time.maximumDeltaTime.
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = 0f;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        internal static int pendingRequests;

        /// <summary>The folder named by the setting PERSISTENT_DATA_PATH, else one under the user's profile.</summary>
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Loads the level at the end of the frame: the scene's objects go, but those kept across loads.</summary>
        public static void LoadLevel(string name)
        {
            Loop.levelToLoad = name;
        }

        public static void Quit()
        {
            // OnApplicationQuit goes to the scripts at once and the method then returns, so the
            // program keeps running; a Unity player closes instead.
            foreach (MonoBehaviour m in Loop.Scripts()) Loop.Invoke(m, "OnApplicationQuit", null);
            Debug.Log("Application quit");
        }
    }

    /// <summary>Saved in a file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static string loadedFrom;
        private static Dictionary<string, string> values = new Dictionary<string, string>();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values {
            get {
                string file = FilePath;
                if (loadedFrom != file) {
                    loadedFrom = file;
                    values = new Dictionary<string, string>();
                    if (File.Exists(file)) {
                        foreach (string line in File.ReadAllLines(file)) {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                    }
                }
                return values;
            }
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Keys carry no type here, so a value saved with SetString that parses as an integer
            // comes back from GetInt; Unity keeps each key's type and returns the default.
            return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
    }

    public class Light : Behaviour
    {
    }

    public class Collider : Component
    {
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
    }

    public class ParticleEmitter : Component
    {
        public bool enabled = true;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the PNG's size from its header; false when the bytes are not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // Only the PNG header's size is read and no pixels are decoded; JPEG bytes give false
            // here, whereas Unity decodes both PNG and JPEG.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
        }
    }

    /// <summary>Holds its own materials; a clone of the object gets copies of them.</summary>
    public class Renderer : Component
    {
        public Material[] materials = { new Material() };

        public Material material {
            // This returns the stored material itself; Unity's renderer.material makes a copy for
            // this renderer on first read.
            get { return materials[0]; }
            set { materials[0] = value; }
        }

        internal override void AttachClone(GameObject go)
        {
            base.AttachClone(go);
            materials = materials.Select(m => new Material(m)).ToArray();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>A device: it records what it plays.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        public byte[] data {
            get {
                return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
            }
        }
    }

    /// <summary>A real HTTP GET, or a POST with a form; file:// URLs are read from disk. Done in the background.</summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();

        public readonly string url;
        private volatile bool done;
        private byte[] data;
        private string failure;

        public WWW(string url) : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Interlocked.Increment(ref Application.pendingRequests);
            Task.Run(async () => {
                try {
                    var uri = new Uri(url);
                    if (uri.IsFile) {
                        data = File.ReadAllBytes(uri.LocalPath);
                    } else {
                        HttpResponseMessage answer;
                        if (postData == null) {
                            answer = await client.GetAsync(uri);
                        } else {
                            var content = new ByteArrayContent(postData);
                            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                            answer = await client.PostAsync(uri, content);
                        }
                        data = await answer.Content.ReadAsByteArrayAsync();
                        if (!answer.IsSuccessStatusCode) failure = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                    }
                } catch (Exception e) {
                    failure = e.Message;
                } finally {
                    done = true;
                    Interlocked.Decrement(ref Application.pendingRequests);
                }
            });
        }

        public bool isDone { get { return done; } }

        public string error { get { return done ? failure : null; } }

        /// <summary>
        /// Before the request is done this is an empty array; Unity's WWW throws when bytes or text
        /// are read too early.
        /// </summary>
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture {
            get {
                var t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }
    }
}
