/*
 * Reads an INI file into sections of name/value pairs and answers keys written as "section:name"
 * or "section". Load parses the file whose path is held in Source. Set updates one value and
 * writes the whole in-memory content back to that file. Blank lines and lines starting with ";"
 * are skipped on reading, so they are not written back.
 */
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WelleNo.Plugin.SettingSource
{
    internal sealed class IniFileSettingSource : ISettingSource
    {
        public object Source { get; set; }
        /// <summary>
        /// Maps a section name to its name/value pairs; both levels compare names case-sensitively.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> iniSettings = new();

        public IniFileSettingSource(string iniFilePath)
        {
            if (iniFilePath == null)
            {
                throw new ArgumentNullException(nameof(iniFilePath));
            }
            this.Source = iniFilePath;
        }

        public void Load()
        {
            // Clearing first means a reload drops sections that are no longer in the file.
            this.iniSettings.Clear();
            string filePath = this.Source as string;

            // A missing file is only logged and leaves the source empty, whereas an existing file
            // with another extension throws.
            if (!File.Exists(filePath))
            {
                HostOptions.Current.Log($"[{DateTime.Now}][WelleNo.Plugin.Settings.IniFileSettingSource][Error] 文件{filePath}不存在");
                return;
            }
            if (!Path.GetExtension(filePath).EndsWith(".ini", StringComparison.OrdinalIgnoreCase))
            {
                throw new FileNotFoundException($"文件{filePath}不是ini配置文件");
            }

            string lastKey = null;
            File.ReadAllLines(filePath).Where(l => !string.IsNullOrWhiteSpace(l)).ForEach(l =>
            {
                if (l.StartsWith(";"))
                {
                    return;
                }
                // A header must span the whole line, e.g. "[db]" opens section db; a repeated
                // header adds to the section already there.
                if (l.StartsWith("[") && l.EndsWith("]"))
                {
                    lastKey = l.Substring(1, l.Length - 2);
                    if (!this.iniSettings.ContainsKey(lastKey))
                    {
                        this.iniSettings[lastKey] = new();
                    }
                    return;
                }
                // Name/value lines before the first header are ignored.
                if (!string.IsNullOrEmpty(lastKey) && this.iniSettings.TryGetValue(lastKey, out Dictionary<string, string> v))
                {
                    // Only the first '=' splits name from value, and later '=' characters stay in
                    // the value; a line without '=' throws.
                    string[] keyValues = l.Split(new[] { '=' }, 2);
                    v[keyValues[0].Trim()] = keyValues[1].Trim();
                }
            });

            HostOptions.Current.Log($"[{DateTime.Now}][WelleNo.Plugin.Settings.IniFileSettingSource][Completed] 文件{filePath}已加载");
        }

        public void Set(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            // The key needs exactly one colon, e.g. "db:host"; "db" or "a:b:c" throws, and a null
            // value is stored as an empty string.
            string[] keys = key.Split(':');

            if (keys.Length != 2) { throw new ArgumentException(nameof(key)); }

            if (!this.iniSettings.TryGetValue(keys[0], out Dictionary<string, string> values))
            {
                this.iniSettings[keys[0]] = new() { { keys[1], value ?? "" } };
            }
            else
            {
                values[keys[1]] = value ?? "";
            }

            // Each section becomes its header line followed by its name=value lines, and the
            // per-section lists are joined into one; the dictionary cannot be empty here because a
            // value was just added.
            List<string> temp = this.iniSettings.Select(p =>
            {
                List<string> list = new() { "[" + p.Key + "]" };
                list.AddRange(p.Value.Select(v => v.Key + "=" + v.Value));
                return list;
            }).Aggregate((List<string> x, List<string> y) =>
            {
                x.AddRange(y);
                return x;
            });

            string path = this.Source as string;
            // The existing file is deleted and rewritten, so its content comes only from the
            // in-memory sections.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.WriteAllLines(path, temp);
        }

        public bool TryGet(string key, out string value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            // "db" returns the whole section as name=value lines, each ending in a line break;
            // "db:host" returns one value; more than one colon returns false.
            string[] keys = key.Split(':');

            if (keys.Length == 0) return false;

            if (keys.Length > 2) { return false; }

            if (this.iniSettings.TryGetValue(keys[0], out Dictionary<string, string> values))
            {
                if (keys.Length == 1)
                {
                    StringBuilder sb = new();
                    values.ForEach(kv => _ = sb.AppendLine(kv.Key + "=" + kv.Value));
                    value = sb.ToString();
                    return true;
                }
                if (keys.Length == 2)
                {
                    return values.TryGetValue(keys[1], out value);
                }
            }
            return false;
        }
    }
}
