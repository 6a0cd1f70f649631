using System;
using System.Collections.Generic;
using System.IO;

namespace QuaviNor.Data
{
    /// <summary>
    /// A named set of keys and values. Writes change the copy in memory; StoreProfile saves it to
    /// a file under ApplicationData and RestoreProfile reads back what is stored. The name, the
    /// number and the instance pick the file, so each instance has a profile of its own. Safe to
    /// use from several threads.
    /// </summary>
    public class Profile
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly string path;

        public Profile(string name, int number, int instance)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);
            path = Path.Combine(folder, string.Format("{0}.{1}.{2}.ini", name, number, instance));
        }

        public void RestoreProfile()
        {
            lock (sync)
            {
                values.Clear();
                if (!File.Exists(path)) return;
                foreach (string line in File.ReadAllLines(path))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0) values[line.Substring(0, equals)] = line.Substring(equals + 1);
                }
            }
        }

        public void StoreProfile()
        {
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> pair in values)
                    lines.Add(pair.Key + "=" + pair.Value.Replace("\r", " ").Replace("\n", " "));
                string temporary = path + "." + Guid.NewGuid().ToString("N");
                File.WriteAllLines(temporary, lines.ToArray());
                if (File.Exists(path)) File.Replace(temporary, path, null);
                else File.Move(temporary, path);
            }
        }

        private string Get(string key)
        {
            lock (sync)
            {
                string value;
                return values.TryGetValue(key, out value) ? value : null;
            }
        }

        private void Set(string key, string value)
        {
            lock (sync) { values[key] = value ?? ""; }
        }

        public int GetProfileInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(Get(key), out value) ? value : defaultValue;
        }

        public void WriteProfileInt(string key, int value)
        {
            Set(key, value.ToString());
        }

        public string GetProfileString(string key)
        {
            return GetProfileString(key, "");
        }

        public string GetProfileString(string key, string defaultValue)
        {
            return Get(key) ?? defaultValue;
        }

        public void WriteProfileString(string key, string value)
        {
            Set(key, value);
        }

        public bool GetProfileBool(string key)
        {
            return GetProfileBool(key, false);
        }

        public bool GetProfileBool(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(Get(key), out value) ? value : defaultValue;
        }

        public void WriteProfileBool(string key, bool value)
        {
            Set(key, value.ToString());
        }
    }
}
