/*
 * Reads settings from a JSON file by loading Newtonsoft.Json from the application base directory
 * at run time, parsing the file with JObject.Parse through reflection, and walking the parsed tree
 * with dynamic calls. Load must run before TryGet or Set. Until a load succeeds the cached object
 * stays null, so TryGet returns false and Set throws. Keys are colon-separated paths: "Db:Conn"
 * reads the "Conn" child of the top-level "Db" member. Set changes one value in memory and
 * rewrites the whole file.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Reflection;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin.SettingSource
{
    internal sealed class JsonFileSettingSource : ISettingSource
    {
        /// <summary>
        /// Held as dynamic so member access binds at run time, without a compile-time reference to
        /// the Newtonsoft types.
        /// </summary>
        private dynamic jobject;

        public object Source { get; set; }

        public JsonFileSettingSource(string jsonFile)
        {
            if (jsonFile == null)
                throw new ArgumentNullException(nameof(jsonFile));
            this.Source = jsonFile;
        }

        public void Load()
        {
            // Cleared first so a failed reload leaves no data from an earlier load.
            jobject = null;
            string jsonFile = Source as string;
            if (!File.Exists(jsonFile))
            {
                HostOptions.Current.Log($"[{DateTime.Now}][WelleNo.Plugin.Settings.JsonFileSettingSource][Error] 文件{jsonFile}不存在");
                return;
            }
            string text = File.ReadAllText(jsonFile)?.Trim();
            // Rejects empty text, and text that neither starts with "{" nor ends with "}". Text
            // that matches just one of the two passes this check and is left to Parse.
            if (string.IsNullOrEmpty(text) || (!text.StartsWith("{") && !text.EndsWith("}")))
            {
                throw new InvalidOperationException(jsonFile + "文件内容不是json对象");
            }
            string dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Newtonsoft.Json.dll");
            // A missing DLL is only logged here and leaves the object null, whereas Set throws for
            // the same case.
            if (File.Exists(dll))
            {
                Type jobjectType = Assembly.LoadFrom(dll).GetType("Newtonsoft.Json.Linq.JObject");
                this.jobject = jobjectType.GetMethod("Parse", new Type[] { typeof(string) }).Invoke(null, new object[] { text });
                HostOptions.Current.Log($"[{DateTime.Now}][WelleNo.Plugin.Settings.JsonFileSettingSource][Completed] 文件{jsonFile}已加载");
            }
            else
            {
                HostOptions.Current.Log($"[{DateTime.Now}][WelleNo.Plugin.Settings.JsonFileSettingSource][Error] 无法加载json数据，因为dll文件{dll}不存在");
            }
        }

        public void Set(string key, string value)
        {
            string jsonFile = Source as string;
            if (!File.Exists(jsonFile))
            {
                throw new FileNotFoundException("文件" + jsonFile + "不存在");
            }
            string dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Newtonsoft.Json.dll");
            if (!File.Exists(dll))
            {
                throw new FileNotFoundException("文件" + dll + "不存在");
            }
            if (jobject == null)
            {
                throw new InvalidOperationException(jsonFile + "文件内容不是json对象");
            }

            // Unlike TryGet, no step is checked for null. A missing member makes the next index or
            // the Value assignment fail at run time.
            string[] keyPath = key.Split(':');
            dynamic jvalue = jobject[keyPath[0]];
            for (int i = 1; i < keyPath.Length; i++)
            {
                jvalue = jvalue[keyPath[i]];
            }
            jvalue.Value = value;

            // The file is rewritten in UTF-8, using the tree's ToString formatting.
            if (File.Exists(jsonFile))
                File.Delete(jsonFile);
            System.IO.File.WriteAllText(jsonFile, jobject.ToString(), Encoding.UTF8);
        }

        public bool TryGet(string key, out string value)
        {
            value = null;
            if (jobject == null)
                return false;
            if (key == null)
                return false;

            string[] keyPath = key.Split(':');
            dynamic jvalue = jobject[keyPath[0]];
            if (jvalue == null)
                return false;
            for (int i = 1; i < keyPath.Length; i++)
            {
                jvalue = jvalue[keyPath[i]];
                if (jvalue == null)
                    return false;
            }

            // Leaf values expose Value and return its text. Objects and arrays have no such
            // property, so they return their JSON text instead.
            bool noValueProperty = jvalue.GetType().GetProperty("Value") == null;
            value = noValueProperty ? jvalue.ToString() : jvalue.Value.ToString();
            return true;
        }
    }

}
