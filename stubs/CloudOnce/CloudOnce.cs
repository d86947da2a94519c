// Stand-in for the CloudOnce cloud-save plug-in (plain, not the vendor's code). Sign-in is local: Initialize signs a
// local player in at once and raises OnInitializeComplete. Cloud values live in DataManager's local store, kept in
// `cloud_local.json` under Application.persistentDataPath (written by SaveToDisk, read at first use and again when
// that path changes). The "cloud" is the file `cloud_remote.json` there: Storage.Save writes the local copy, then
// copies the local values into the cloud; Storage.Load copies values that differ back into the local store, raising
// OnNewCloudValues with their keys. Not signed in: Save writes the local copy only; Save and Load report false.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using CloudOnce.Internal;

namespace CloudOnce
{
    public static class Cloud
    {
        public static event UnityAction OnInitializeComplete;
        public static event UnityAction<bool> OnCloudLoadComplete;
        public static event UnityAction<bool> OnCloudSaveComplete;
        public static event UnityAction<string[]> OnNewCloudValues;
        public static event UnityAction<Texture2D> OnPlayerImageDownloaded;

        static bool signedIn;
        static string signedInPath;

        // Signed in on this device (a new persistentDataPath is a new device, signed out).
        public static bool IsSignedIn
        {
            get { return signedIn && signedInPath == Application.persistentDataPath; }
            internal set { signedIn = value; signedInPath = Application.persistentDataPath; }
        }

        public static void Initialize(bool activateCloudSave, bool autoSignIn)
        {
            if (autoSignIn) IsSignedIn = true;
            Debug.Log("Cloud.Initialize: signed in = " + IsSignedIn);
            if (OnInitializeComplete != null) OnInitializeComplete();
        }

        public static class Storage
        {
            public static void Save()
            {
                bool ok = IsSignedIn;
                DataManager.SaveToDisk();
                if (ok) DataManager.Write(DataManager.RemotePath, DataManager.Values);
                Debug.Log("Cloud.Storage.Save: " + ok);
                if (OnCloudSaveComplete != null) OnCloudSaveComplete(ok);
            }

            public static void Load()
            {
                if (!IsSignedIn)
                {
                    if (OnCloudLoadComplete != null) OnCloudLoadComplete(false);
                    return;
                }
                Dictionary<string, string> local = DataManager.Values;
                List<string> changed = new List<string>();
                foreach (KeyValuePair<string, string> kv in DataManager.Read(DataManager.RemotePath))
                {
                    string old;
                    if (local.TryGetValue(kv.Key, out old) && old == kv.Value) continue;
                    local[kv.Key] = kv.Value;
                    changed.Add(kv.Key);
                }
                Debug.Log("Cloud.Storage.Load: " + changed.Count + " new values");
                if (changed.Count > 0)
                {
                    DataManager.SaveToDisk();
                    if (OnNewCloudValues != null) OnNewCloudValues(changed.ToArray());
                }
                if (OnCloudLoadComplete != null) OnCloudLoadComplete(true);
            }
        }
    }
}

namespace CloudOnce.Internal
{
    public static class DataManager
    {
        static Dictionary<string, string> values;
        static string loadedPath;

        static string LocalPath { get { return Path.Combine(Application.persistentDataPath, "cloud_local.json"); } }
        internal static string RemotePath { get { return Path.Combine(Application.persistentDataPath, "cloud_remote.json"); } }

        // The local store of all cloud values (as text), read from disk at first use and when the data path changes.
        internal static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedPath != Application.persistentDataPath)
                {
                    loadedPath = Application.persistentDataPath;
                    values = Read(LocalPath);
                }
                return values;
            }
        }

        public static void SaveToDisk() { Write(LocalPath, Values); }

        internal static Dictionary<string, string> Read(string path)
        {
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
        }

        internal static void Write(string path, Dictionary<string, string> data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(data));
        }
    }
}

namespace CloudOnce.Internal.Providers
{
    public class GooglePlayGamesCloudProvider
    {
        public static readonly GooglePlayGamesCloudProvider Instance = new GooglePlayGamesCloudProvider();

        public void SignOut()
        {
            Debug.Log("GooglePlayGamesCloudProvider.SignOut");
            Cloud.IsSignedIn = false;
        }
    }
}

namespace CloudOnce.CloudPrefs
{
    // A cloud value: Value reads and writes DataManager's local store under its key (the default when absent).
    public abstract class CloudPref<T>
    {
        public readonly string key;
        public readonly T defaultValue;
        protected CloudPref(string key, T defaultValue) { this.key = key; this.defaultValue = defaultValue; }

        public T Value
        {
            get
            {
                string text;
                return DataManager.Values.TryGetValue(key, out text) ? Parse(text) : defaultValue;
            }
            set { DataManager.Values[key] = Format(value); }
        }

        protected abstract T Parse(string text);
        protected virtual string Format(T value) { return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }
    }

    public sealed class CloudString : CloudPref<string>
    {
        public CloudString(string key, string defaultValue = "") : base(key, defaultValue) { }
        protected override string Parse(string text) { return text; }
        protected override string Format(string value) { return value ?? string.Empty; }
    }

    public sealed class CloudInt : CloudPref<int>
    {
        public CloudInt(string key, int defaultValue = 0) : base(key, defaultValue) { }
        protected override int Parse(string text) { return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }
    }

    public sealed class CloudBool : CloudPref<bool>
    {
        public CloudBool(string key, bool defaultValue = false) : base(key, defaultValue) { }
        protected override bool Parse(string text) { return bool.Parse(text); }
    }
}
