// Stand-in for the Unity engine's PlayerPrefs (not the real engine): kept in a JSON file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static string loadedFile;
        static DateTime loadedStamp;
        static Dictionary<string, object> values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        /// <summary>The values of the current file, read at first use (and again if the folder setting or the file changes).</summary>
        static Dictionary<string, object> Values()
        {
            string file = FilePath;
            if (values == null || loadedFile != file || loadedStamp != File.GetLastWriteTimeUtc(file))
            {
                values = new Dictionary<string, object>();
                loadedFile = file;
                loadedStamp = File.GetLastWriteTimeUtc(file);
                if (File.Exists(file))
                {
                    foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(file)))
                    {
                        values[pair.Key] = pair.Value.Type == JTokenType.Integer ? (object)(int)pair.Value : (string)pair.Value;
                    }
                }
            }
            return values;
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values()[key] = value;
                JObject json = new JObject();
                foreach (KeyValuePair<string, object> pair in values)
                {
                    json[pair.Key] = JToken.FromObject(pair.Value);
                }
                // Each set rewrites the whole file at once. Unity keeps changes in memory and
                // writes them to disk on quit or on PlayerPrefs.Save.
                string temp = loadedFile + ".tmp";
                File.WriteAllText(temp, json.ToString());
                File.Move(temp, loadedFile, true);
                loadedStamp = File.GetLastWriteTimeUtc(loadedFile);
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                object value;
                return Values().TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Values().ContainsKey(key);
            }
        }
    }
}
