// Stand-in of the Windows Phone platform (not the real platform): the application settings. They are kept
// in the file __ApplicationSettings of .NET's isolated store for the application, each value with its type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string SettingsFile = "__ApplicationSettings";
        static IsolatedStorageSettings m_ApplicationSettings;
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(SettingsFile))
                {
                    return;
                }
                using (var reader = new StreamReader(store.OpenFile(SettingsFile, FileMode.Open, FileAccess.Read)))
                {
                    foreach (KeyValuePair<string, JsonNode> item in JsonNode.Parse(reader.ReadToEnd()).AsObject())
                    {
                        Type type = Type.GetType((string)item.Value["Type"]);
                        m_Values[item.Key] = item.Value["Value"].Deserialize(type);
                    }
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (SettingsFile)
                {
                    if (m_ApplicationSettings == null)
                    {
                        m_ApplicationSettings = new IsolatedStorageSettings();
                    }
                    return m_ApplicationSettings;
                }
            }
        }

        public object this[string key]
        {
            get { lock (m_Values) { return m_Values[key]; } }
            set { lock (m_Values) { m_Values[key] = value; } }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            lock (m_Values)
            {
                object stored;
                if (m_Values.TryGetValue(key, out stored) && stored is T)
                {
                    value = (T)stored;
                    return true;
                }
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Only an explicit call writes the file in this stub. On the phone, the settings are also
        /// saved when the application closes.
        /// </summary>
        public void Save()
        {
            var json = new JsonObject();
            lock (m_Values)
            {
                foreach (KeyValuePair<string, object> item in m_Values)
                {
                    if (item.Value == null)
                    {
                        continue;
                    }
                    json[item.Key] = new JsonObject
                    {
                        ["Type"] = item.Value.GetType().AssemblyQualifiedName,
                        ["Value"] = JsonSerializer.SerializeToNode(item.Value, item.Value.GetType()),
                    };
                }
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile(SettingsFile, FileMode.Create, FileAccess.Write)))
            {
                writer.Write(json.ToJsonString());
            }
        }
    }
}
