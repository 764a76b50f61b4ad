/*
 * Turns an argument array into key/value settings by pairing each argument with the one after it,
 * optionally stripping a leading "--", "-" or "/" from keys. Load must run before TryGet finds
 * anything, and it discards values stored with Set.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelleNo.Plugin.SettingSource
{
    internal sealed class CommandLineSettingSource : ISettingSource
    {
        private readonly bool convertKey;
        public object Source { get; set; }
        private Dictionary<string, string> settings = new();

        /// <summary>
        /// The first element is dropped; a null array leaves Source null and convertKey false, so
        /// Load produces no settings.
        /// </summary>
        public CommandLineSettingSource(string[] args, bool convertKey)
        {
            if (args == null)
            {
                return;
            }
            this.convertKey = convertKey;
            this.Source = args.Skip(1).ToArray();
        }

        public void Load()
        {
            this.settings.Clear();
            if (this.Source is not string[] args)
            {
                return;
            }

            string key = null;
            // Keys sit at even positions and values at odd ones, e.g. after the first element is
            // dropped ["--port","80","-v"] becomes port=80 and v=null; a repeated key keeps its
            // last value.
            for (int i = 0; i < args.Length; i += 2)
            {
                if (this.convertKey)
                {
                    if (args[i].StartsWith("--"))
                    {
                        key = args[i].Substring(2);
                    }
                    else if (args[i].StartsWith("-"))
                    {
                        key = args[i].Substring(1);
                    }
                    else if (args[i].StartsWith("/"))
                    {
                        key = args[i].Substring(1);
                    }
                    else
                    {
                        key = args[i];
                    }
                }
                else
                {
                    key = args[i];
                }
                this.settings[key] = (i + 1 < args.Length) ? args[i + 1] : null;
            }
        }

        public void Set(string key, string value) => this.settings[key] = value;

        public bool TryGet(string key, out string value) => this.settings.TryGetValue(key, out value);
    }
}
