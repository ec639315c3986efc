// Stand-in for the Unity engine's built-in components and services: Camera, SpriteRenderer,
// Animator, AudioSource and AudioClip, AudioMixerGroup, Resources, PlayerPrefs, JsonUtility and
// SceneManager. Nothing is drawn and no sound is played: each keeps its state to be read back.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// For an orthographic camera: the screen spans orthographicSize each way up and down from
        /// the camera's centre, and aspect times that left and right.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var centre = transform.position;
            return new Vector3(
                centre.x + (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
                centre.y + (position.y / Screen.height * 2f - 1f) * orthographicSize,
                centre.z + position.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;

        /// <summary>
        /// The sprite's bounds in the world, set by the scene.
        /// </summary>
        public Bounds bounds { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => m_bools[name] = value;
        public bool GetBool(string name) => m_bools.TryGetValue(name, out var value) && value;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Reads the length from a PCM .wav file's header.
        /// </summary>
        internal static AudioClip FromWav(string file, string name)
        {
            using var reader = new BinaryReader(File.OpenRead(file));
            reader.ReadBytes(12);
            int channels = 1, sampleRate = 1, bits = 8;
            while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
                var chunk = new string(reader.ReadChars(4));
                int size = reader.ReadInt32();
                if (chunk == "fmt ")
                {
                    var format = reader.ReadBytes(size);
                    channels = BitConverter.ToInt16(format, 2);
                    sampleRate = BitConverter.ToInt32(format, 4);
                    bits = BitConverter.ToInt16(format, 14);
                }
                else if (chunk == "data")
                {
                    return new AudioClip { name = name, length = (float)size / (sampleRate * channels * (bits / 8)) };
                }
                else
                {
                    reader.ReadBytes(size);
                }
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private double m_startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// True from Play until a clip that does not loop has run its length.
        /// </summary>
        public bool isPlaying => m_playing && (loop || clip == null || Host.time - m_startTime < clip.length);

        public void Play()
        {
            m_playing = true;
            m_startTime = Host.time;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class ResourceRequest
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }
        public bool isDone => true;
    }

    /// <summary>
    /// Reads the game's data from the Resources folder copied beside the build: a TextAsset from
    /// "path.json", an AudioClip from "path.wav". A missing resource gives null.
    /// </summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(root, path);
            string name = Path.GetFileName(path);
            if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".json")) return (T)(Object)new TextAsset(File.ReadAllText(file + ".json")) { name = name };
            if (typeof(T) == typeof(AudioClip) && File.Exists(file + ".wav")) return (T)(Object)AudioClip.FromWav(file + ".wav", name);
            return null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));

        /// <summary>
        /// Every live object of the type, inactive ones too.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Host.FindObjectsOfType<T>(true);
    }

    /// <summary>
    /// Keeps its values in a JSON file, written on every change, so a second start finds what the
    /// first saved. The file is the PLAYERPREFS_FILE setting, else one in the user's data folder.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string s_filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Brivinia", "PlayerPrefs.json");
        private static Dictionary<string, string> s_values;

        public static string filePath
        {
            get => s_filePath;
            set
            {
                s_filePath = value;
                s_values = null;
            }
        }

        private static Dictionary<string, string> Values => s_values ??= File.Exists(s_filePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(s_filePath))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_filePath)));
            File.WriteAllText(s_filePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name)
        {
            this.name = name;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys every object of the scene and builds the one the start registered for that
        /// index (see Host.RegisterScene).
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Host.LoadScene(sceneBuildIndex);
    }
}
