// Part of the stand-in of the Unity engine: PlayerPrefs, small text values by key, kept in
// PlayerPrefs.json in Application.persistentDataPath: read when the host resets, written on
// Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store = new Store();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Load()
        {
            store = new Store();
            try
            {
                if (File.Exists(FilePath))
                    store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store();
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
                Debug.LogError("PlayerPrefs: cannot read " + FilePath + ": " + e.Message);
            }
        }

        /// <summary>
        /// The file is written by Save. Unity also writes its preferences to disk when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
        }

        public static void SetString(string key, string value)
        {
            store.strings[key] = value ?? "";
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return store.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return store.strings.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            store = new Store();
        }
    }
}
