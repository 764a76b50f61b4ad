/*
 * Fluent helpers that attach setting sources to an ISetting and read typed values from it. File
 * and command-line sources are created and loaded at once before being appended to Sources, so a
 * failing Load leaves Sources unchanged. Reads go through ISetting.TryGet and parse the returned
 * string into the requested type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelleNo.Plugin.SettingSource;

namespace WelleNo.Plugin
{
    public static class ISettingExtension
    {
        public static ISetting Add(this ISetting setting, ISettingSource source)
        {
            // Unlike the other helpers, a null setting is not an error here: nothing is added and
            // null is returned.
            if (setting != null)
            {
                setting.Sources.Add(source);
            }

            return setting;
        }

        public static ISetting AddIniFile(this ISetting setting, string iniFile)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            if (iniFile == null)
            {
                throw new ArgumentNullException(nameof(iniFile));
            }

            // A path that Uri cannot parse adds no source and raises no error. Relative names are
            // resolved against the application base directory, so "app.ini" becomes BaseDirectory
            // plus "app.ini" whatever the current directory is.
            if (Uri.TryCreate(iniFile, UriKind.RelativeOrAbsolute, out var uri))
            {
                IniFileSettingSource source;
                if (uri.IsAbsoluteUri)
                {
                    source = new IniFileSettingSource(iniFile);
                }
                else
                {
                    source = new IniFileSettingSource(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniFile));
                }
                source.Load();
                setting.Sources.Add(source);
            }
            return setting;
        }


        public static ISetting AddJsonFile(this ISetting setting, string jsonFile)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            if (jsonFile == null)
            {
                throw new ArgumentNullException(nameof(jsonFile));
            }

            // Same path resolution as AddIniFile.
            if (Uri.TryCreate(jsonFile, UriKind.RelativeOrAbsolute, out var uri))
            {
                JsonFileSettingSource source;
                if (uri.IsAbsoluteUri)
                {
                    source = new JsonFileSettingSource(jsonFile);
                }
                else
                {
                    source = new JsonFileSettingSource(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, jsonFile));
                }
                source.Load();
                setting.Sources.Add(source);
            }
            return setting;
        }

        public static ISetting AddCommandLine(this ISetting setting, string[] args, bool convertKey = true)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            // convertKey is passed through unchanged, and args is not checked here.
            var source = new CommandLineSettingSource(args, convertKey);
            source.Load();
            setting.Sources.Add(source);
            return setting;
        }

        public static ISetting AddInMemoryCollection(this ISetting setting, IDictionary<string, string> keyValues)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }
            // This source is added without calling Load, unlike the file and command-line sources.
            setting.Sources.Add(new MemoryCollectionSettingSource(keyValues));
            return setting;
        }

        public static string Get(this ISetting setting, string key)
        {
            // For a missing key this returns whatever ISetting.TryGet left in its out value.
            setting.TryGet(key, out var value);
            return value;
        }

        public static T Get<T>(this ISetting setting, string key)
        {
            // A missing key yields default(T); parse failures from TryGet<T> propagate to the
            // caller.
            TryGet(setting, key, out T value);
            return value;
        }

        public static bool TryGet<T>(this ISetting setting, string key, out T value)
        {
            // value is reset first, so a false return always leaves default(T).
            value = default;
            if (!setting.TryGet(key, out var strValue))
            {
                return false;
            }
            // Each branch boxes the parsed value as exactly T, so the (T) unboxing cast succeeds.
            // Parsing uses the current culture and bad text throws: "42" as int gives 42, but
            // "300" as byte throws OverflowException.
            object obj = strValue;
            if (typeof(T) == typeof(string))
            {
                value = (T)obj;
            }
            else if (typeof(int) == typeof(T))
            {
                obj = int.Parse(strValue);
                value = (T)obj;
            }
            else if (typeof(double) == typeof(T))
            {
                obj = double.Parse(strValue);
                value = (T)obj;
            }
            else if (typeof(long) == typeof(T))
            {
                obj = long.Parse(strValue);
                value = (T)obj;
            }
            else if (typeof(bool) == typeof(T))
            {
                obj = bool.Parse(strValue);
                value = (T)obj;
            }
            else if (typeof(byte) == typeof(T))
            {
                obj = byte.Parse(strValue);
                value = (T)obj;
            }
            else if (typeof(decimal) == typeof(T))
            {
                obj = decimal.Parse(strValue);
                value = (T)obj;
            }
            else if (typeof(float) == typeof(T))
            {
                obj = float.Parse(strValue);
                value = (T)obj;
            }
            else if (typeof(T).IsEnum)
            {
                // Enum.Parse accepts a member name (case-sensitive) or a numeric string.
                obj = Enum.Parse(typeof(T), strValue);
                value = (T)obj;
            }

            // Any other T, such as DateTime or int?, matches no branch and returns true with value
            // still default(T).
            return true;
        }
    }
}
