/*
 * Persists settings and progress as a flat key/value text file. StorageData holds every value as
 * an invariant-culture string and converts on read and write. StorageModule maps it to and from
 * the file and keeps the last loaded or saved instance. Callers start LoadData, wait until
 * IsWorking turns false, then read StorageData; SaveData replaces both the file and that property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace IndieEngine
{
    /// <summary>
    /// Keeps the save data in the text file
    /// &lt;ApplicationData&gt;/&lt;applicationName&gt;/save.txt (on Linux ~/.config/...), one
    /// "key=value" line per entry with \\, \n and \r escaped in values. A missing file is empty
    /// data. LoadData reads in the background (poll IsWorking); SaveData writes at once. Their
    /// bool argument is not used.
    /// </summary>
    public class StorageModule
    {
        public static StorageModule Get { get; private set; }

        public string applicationName = "OoziEarthAdventure";

        volatile bool working;

        public bool IsWorking
        {
            get { return working; }
        }

        public StorageData StorageData { get; private set; }

        public StorageModule()
        {
            Get = this;
            StorageData = new StorageData();
        }

        string FilePath
        {
            // DoNotVerify returns the folder path even when the folder does not exist yet;
            // SaveData creates it before writing.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), applicationName, "save.txt"); }
        }

        public void LoadData(bool unused)
        {
            string path = FilePath;
            // This is set before the task starts, so a caller polling IsWorking right after
            // LoadData does not see false before the read ends; the finally clears it even when
            // reading or parsing throws.
            working = true;
            Task.Run(() =>
            {
                try
                {
                    // If the read throws, StorageData keeps its previous value.
                    StorageData = File.Exists(path) ? StorageData.Parse(File.ReadAllText(path)) : new StorageData();
                }
                finally
                {
                    working = false;
                }
            });
        }

        public void SaveData(StorageData data, bool unused)
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, data.ToText());
            // The property is replaced only after the write returns, so a failed write throws to
            // the caller and leaves the old data in place.
            StorageData = data;
        }
    }

    /// <summary>
    /// A key/value bag; numbers are kept in invariant culture, bools as "1"/"0" ("true"/"false"
    /// are read too). A missing or unreadable value gives the default.
    /// </summary>
    public class StorageData
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void StoreValue(string key, int value)
        {
            values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public void StoreValue(string key, float value)
        {
            // The "R" format keeps enough digits for GetFloatValue to read back the same float.
            values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public void StoreValue(string key, bool value)
        {
            values[key] = value ? "1" : "0";
        }

        public void StoreValue(string key, string value)
        {
            // Null is stored as an empty string, so GetStringValue then returns that rather than
            // the default.
            values[key] = value ?? "";
        }

        public int GetIntValue(string key, int defaultValue)
        {
            string text;
            int value;
            return values.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public float GetFloatValue(string key, float defaultValue)
        {
            string text;
            float value;
            return values.TryGetValue(key, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetBoolValue(string key, bool defaultValue)
        {
            string text;
            if (!values.TryGetValue(key, out text))
            {
                return defaultValue;
            }
            if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Any other text, such as "yes", falls back to the default.
            return defaultValue;
        }

        public string GetStringValue(string key, string defaultValue)
        {
            string text;
            return values.TryGetValue(key, out text) ? text : defaultValue;
        }

        internal string ToText()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> entry in values)
            {
                // Backslashes are doubled before newlines are escaped; in the other order, the
                // backslashes just added would be doubled too. A literal backslash followed by n
                // is written as three characters and reads back unchanged.
                text.Append(entry.Key).Append('=').Append(entry.Value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r")).Append('\n');
            }
            return text.ToString();
        }

        internal static StorageData Parse(string text)
        {
            StorageData data = new StorageData();
            // Keys are not escaped, so a key is everything before the first '=' on its line.
            foreach (string line in text.Split('\n'))
            {
                int split = line.IndexOf('=');
                // Lines without '=' or with an empty key are skipped, including the empty piece
                // after the final newline.
                if (split <= 0)
                {
                    continue;
                }
                StringBuilder value = new StringBuilder();
                for (int i = split + 1; i < line.Length; i++)
                {
                    // A backslash followed by n or r becomes that control character, and followed
                    // by anything else becomes that character; a backslash at the very end of a
                    // line is kept as it is.
                    if (line[i] == '\\' && i + 1 < line.Length)
                    {
                        i++;
                        value.Append(line[i] == 'n' ? '\n' : line[i] == 'r' ? '\r' : line[i]);
                    }
                    else
                    {
                        value.Append(line[i]);
                    }
                }
                // A repeated key keeps the value from its last line.
                data.values[line.Substring(0, split)] = value.ToString();
            }
            return data;
        }
    }
}
