/*
 * Finds layout configurations for the plugin host from ConfigPath, or from the program folder when
 * it is empty. A single file gives one configuration and a missing path gives none. A folder gives
 * one configuration for each top-level xml file whose root element is PluginConfig. Every
 * configuration is built with the same plugin provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 配置发现器：查找ConfigPath目录下（不含子目录）根节点为PluginConfig的xml布局文件，每个文件对应一个配置
    /// </summary>
    public class ConfigDiscoverer : IConfigDiscoverer
    {
        public ConfigDiscoverer(IPluginProvider pluginProvider)
        {
            this.PluginProvider = pluginProvider;
        }

        /// <summary>
        /// 配置文件路径（目录或单个文件），为空时为程序目录
        /// </summary>
        public string ConfigPath { get; set; }

        /// <summary>
        /// 插件提供程序
        /// </summary>
        public IPluginProvider PluginProvider { get; }

        /// <summary>
        /// 查找
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IConfiguration> Find()
        {
            // A whitespace-only ConfigPath also falls back to the program folder.
            var path = string.IsNullOrWhiteSpace(ConfigPath) ? AppDomain.CurrentDomain.BaseDirectory : ConfigPath;
            // A single file is used as it is, without the PluginConfig root check.
            if (File.Exists(path))
                return new[] { GetConfiguration(path) };
            if (!Directory.Exists(path))
                return Enumerable.Empty<IConfiguration>();
            // The case-insensitive sort gives a stable name order, e.g. a.xml before B.xml; ToList
            // reads the files now, once, instead of on every enumeration.
            return Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly)
                .OrderBy(p => p, StringComparer.OrdinalIgnoreCase)
                .Where(IsPluginConfigFile)
                .Select(GetConfiguration)
                .ToList();
        }

        /// <summary>
        /// 创建读取单个配置文件的配置
        /// </summary>
        protected virtual IConfiguration GetConfiguration(string configFile) => new Configuration(configFile, this.PluginProvider);

        private static bool IsPluginConfigFile(string file)
        {
            try
            {
                using (var reader = XmlReader.Create(file))
                {
                    // MoveToContent skips the declaration, comments and whitespace to reach the
                    // root element; only its local name is compared, so a namespace prefix does
                    // not matter.
                    return reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "PluginConfig";
                }
            }
            catch (Exception)
            {
                // An unreadable or malformed file is skipped instead of failing the whole search.
                return false;
            }
        }
    }
}
