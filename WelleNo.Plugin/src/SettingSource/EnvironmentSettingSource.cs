/*
 * Snapshots the process environment variables into a dictionary when Load runs; later environment
 * changes are not seen until Load runs again.
 */
using System.Collections;
using System.Collections.Generic;

namespace WelleNo.Plugin.SettingSource
{
    internal sealed class EnvironmentSettingSource : ISettingSource
    {
        public object Source { get; set; }

        public void Load()
        {
            IDictionary envVariables = System.Environment.GetEnvironmentVariables();
            var tempDictionary = new Dictionary<string, string>();
            foreach (DictionaryEntry variable in envVariables)
            {
                tempDictionary[variable.Key.ToString()] = variable.Value?.ToString();
            }
            this.Source = tempDictionary;
        }

        /// <summary>
        /// Set and TryGet cast Source to the dictionary Load creates, so Load must run first; Set
        /// changes only the snapshot, not the process environment.
        /// </summary>
        public void Set(string key, string value) => (this.Source as Dictionary<string, string>)[key] = value;

        public bool TryGet(string key, out string value) => (this.Source as Dictionary<string, string>).TryGetValue(key, out value);
    }
}
