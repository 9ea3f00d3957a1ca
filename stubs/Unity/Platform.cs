// Stand-in for UnityEngine's platform services: PlayerPrefs (kept in a file), Application, SystemInfo,
// Screen, Resources (blank placeholder assets), WWW over file:// and loopback http://, WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer,
        Android,
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "ProjectM");
        public static string streamingAssetsPath = AppContext.BaseDirectory;
        public static bool isQuitting { get; private set; }
        /// <summary>
        /// Only sets the flag, whereas Unity's Application.Quit ends the player.
        /// </summary>
        public static void Quit() { isQuitting = true; }
        /// <summary>
        /// Only logs the address, where Unity opens it with the device's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        /// <summary>
        /// Writes the whole file on each set or delete, unlike Unity, which keeps changes in memory
        /// until Save is called or the player quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.Asset(path); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            var go = Engine.Asset(path);
            return Engine.CanCreate(type) ? go.GetComponent(type) : type.IsAssignableFrom(typeof(GameObject)) ? go : null;
        }
    }

    public sealed class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }

    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly System.Threading.Tasks.Task load;
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public string url { get; private set; }
        /// <summary>
        /// Jumps from 0 to 1 only on completion, where Unity reports progress during the download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            load = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    if (uri.IsFile)
                    {
                        bytes = File.ReadAllBytes(uri.LocalPath);
                    }
                    else if (uri.IsLoopback && uri.Scheme == "http")
                    {
                        var reply = form == null ? await client.GetAsync(uri) : await client.PostAsync(uri, new FormUrlEncodedContent(form.fields));
                        bytes = await reply.Content.ReadAsByteArrayAsync();
                        error = reply.IsSuccessStatusCode ? null : (int)reply.StatusCode + " " + reply.ReasonPhrase;
                    }
                    else
                    {
                        // Any other address ends in this error, unlike Unity's WWW, which fetches
                        // any http or https URL.
                        error = "only file:// and loopback http:// are reachable: " + url;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public bool isDone { get { return load.IsCompleted; } }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
    }
}
