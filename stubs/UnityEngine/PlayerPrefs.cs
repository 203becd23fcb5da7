// Stand-in for the Unity engine's PlayerPrefs (no engine here): kept in the JSON file named by the PLAYERPREFS setting, saved on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public partial class PlayerPrefs
    {
        internal static Dictionary<string, object> data;
        static string file;

        static string Path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json"; } }

        static Dictionary<string, object> Data()
        {
            if (data != null && file == Path) return data;
            file = Path;
            data = new Dictionary<string, object>();
            if (File.Exists(file))
                foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                    data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.TryGetInt32(out int i) ? i : (object)p.Value.GetSingle();
            return data;
        }

        static void Set(string key, object value)
        {
            Data()[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        /// <summary>
        /// Unity's PlayerPrefs also has GetFloat, SetFloat, DeleteKey, DeleteAll and Save; this
        /// stub offers only these int and string accessors.
        /// </summary>
        public static bool HasKey(string key) { return Data().ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { object v; return Data().TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Data().TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
    }
}
