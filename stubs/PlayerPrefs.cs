// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): kept in PlayerPrefs.json under
// Application.persistentDataPath, so they survive a restart.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static JObject prefs;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static JObject Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
                }
                return prefs;
            }
        }

        /// <summary>
        /// Runs after every SetString, SetInt and DeleteKey, so each change reaches disk at once,
        /// where Unity keeps changes in memory until PlayerPrefs.Save or quitting.
        /// </summary>
        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, Prefs.ToString());
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            JToken v = Prefs[key];
            return v != null && v.Type == JTokenType.String ? (string)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            JToken v = Prefs[key];
            return v != null && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Write();
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Write();
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Write();
        }
    }
}
