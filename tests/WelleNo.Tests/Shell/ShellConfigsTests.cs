/*
 * Checks the shipped configuration folder against the parts' code: layout handlers, data contexts
 * and control types must resolve to built types, every resource key the code or configs read must
 * be filled in both language dictionaries, every sectioned setting key read must be filled in
 * appsettings.json, and running Startup over these configs must stop before registering
 * IAppProtection. Type checks read the built assemblies as metadata through TypeIndex and
 * TypeNames without loading them; source checks run regular expressions over the parts' .cs files
 * through SourceMatches.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using WelleNo.Plugin;
using WelleNo.Plugin.Protection;
using Xunit;

namespace WelleNo.Tests.Shell
{
    /// <summary>
    /// The shipped WelleNo.Shell/Configs as the host reads them. Types are looked up in the metadata of
    /// the built parts, because the screens derive from WPF types that Mono cannot load.
    /// </summary>
    public class ShellConfigsTests
    {
        /// <summary>
        /// Root is the folder holding WelleNo.sln; the parts are its WelleNo.* subfolders.
        /// </summary>
        private static readonly string Root = Path.GetDirectoryName(Business.BusinessDb.RepoFile("WelleNo.sln"));
        private static readonly string ConfigsFolder = Path.Combine(Root, "WelleNo.Shell", "Configs");

        [Fact]
        public void ShippedLayout_EveryHandlerDataContextAndControlTypeResolves()
        {
            // The file the host's discoverer finds, walked in the format Configuration reads (the
            // PluginConfig item types derive from WPF types, which Mono cannot load).
            var files = new ConfigDiscoverer(null) { ConfigPath = ConfigsFolder }.Find().ToList();
            // The discoverer must find exactly one layout among the shipped configs.
            Assert.Single(files);
            var layout = XElement.Load(files[0].ConfigPath);
            // A control type that a registered IControlBuilder can create counts as resolved
            // without a built type.
            var builders = new HashSet<string>(DefaultProvider(out _).Gets<IControlBuilder>().Select(b => b.CanCreateControlType));
            var types = new TypeIndex(AppDomain.CurrentDomain.BaseDirectory);
            // Every element with an Id is checked; ToDictionary throws on a repeated Id, so ids
            // must be unique.
            var items = layout.Descendants().Where(e => e.Attribute("Id") != null).ToList();
            var byId = items.ToDictionary(e => (string)e.Attribute("Id"));
            var errors = new List<string>();

            foreach (var item in items)
            {
                var id = (string)item.Attribute("Id");
                var dataContext = (string)item.Attribute("DataContext");
                // The nearest non-empty DataContext on the element or its ancestors governs its
                // handlers; the text after the last '#' is the type, so "a#b.C" gives "b.C" and a
                // value without '#' is taken whole.
                var contextType = item.AncestorsAndSelf().Select(a => (string)a.Attribute("DataContext")).FirstOrDefault(d => !string.IsNullOrEmpty(d))?.Split('#').Last();
                var controlType = (string)item.Attribute("ControlType");
                // AncestorsAndSelf starts with the element, so here contextType is its own
                // DataContext; it must be built and have ".View" in its name, which the test takes
                // as a view model AddMvvm registers. Built reports a missing type itself, and the
                // && then skips the name check.
                if (!string.IsNullOrEmpty(dataContext) && types.Built(contextType, errors, id) && !contextType.Contains(".View"))
                    errors.Add($"{id}: DataContext {dataContext} is no view model AddMvvm registers");
                // A control type passes when a builder handles it, or when it is a built type with
                // .View or .Page in its name; a missing type is reported once, by Built.
                if (!string.IsNullOrEmpty(controlType) && !builders.Contains(controlType) && types.Built(controlType, errors, id)
                    && !Regex.IsMatch(controlType, @"\.(View|Page)"))
                    errors.Add($"{id}: ControlType {controlType} has no builder and no registered type");
                foreach (var ev in item.Element("ControlEvents")?.Elements() ?? Enumerable.Empty<XElement>())
                {
                    string name = (string)ev.Attribute("Event"), handler = (string)ev.Attribute("Handler");
                    // A name such as "Other.Click" means the Click event of the element with Id
                    // Other; a plain event name is not checked here.
                    if (name.Contains("."))
                    {
                        // Another element's event: that element, its event, and the handler on this DataContext.
                        var source = name.Split('.');
                        var sourceType = byId.TryGetValue(source[0], out var e) ? (string)e.Attribute("ControlType") : null;
                        // && binds tighter than ||: a missing element or one without ControlType
                        // is reported without calling Built; otherwise a built type whose chain
                        // declares no such event is reported.
                        if (sourceType == null || types.Built(sourceType, errors, id) && !types.HasEvent(sourceType, source[1]))
                            errors.Add($"{id}: no element {source[0]} with event {source[1]}");
                    }
                    // A handler containing '#' names a window or user control type before its last
                    // '#'; any other handler must be a method or command property on the governing
                    // DataContext, and a missing DataContext is reported.
                    if (handler.Contains("#"))
                    {
                        var window = handler.Substring(0, handler.LastIndexOf('#'));
                        // The window must be built, be named with .View or .Page, and derive
                        // through the metadata chain from Window or UserControl.
                        if (types.Built(window, errors, id) && !(Regex.IsMatch(window, @"\.(View|Page)") && types.DerivesFrom(window, "System.Windows.Window", "System.Windows.Controls.UserControl")))
                            errors.Add($"{id}: {handler} is no window or user control AddMvvm registers");
                    }
                    else if (contextType == null || types.Built(contextType, errors, id) && !types.HasHandler(contextType, handler))
                        errors.Add($"{id}: {contextType} has no command or method {handler}");
                }
            }

            // Every element id the code looks up stands in the layout.
            foreach (var id in SourceMatches(@"ControlItem\)\s*(?:p\.Tag\))?\.Id\s*==\s*""([^""]+)""|ChangeRightPanel\(""([^""]+)""\)", ".cs"))
                if (!byId.ContainsKey(id))
                    errors.Add($"the code looks up element {id}, which the layout lacks");

            // The layout must list plugin assemblies; all collected errors are reported together
            // in one failure message.
            Assert.NotEmpty(layout.Element("PluginAssemblys").Elements());
            Assert.True(errors.Count == 0, string.Join(Environment.NewLine, errors));
        }

        [Fact]
        public void ShippedDictionaries_HoldEveryKeyTheCodeReads()
        {
            // Each alternative has its own group and SourceMatches takes whichever matched:
            // literal GetString and FindResource keys, and the quoted argument that closes an
            // ExcelDynamicHeader call.
            var keys = new HashSet<string>(SourceMatches(@"GetString\(\s*""([^""]+)""\s*\)|FindResource\(""([^""]+)""\)|ExcelDynamicHeader\([^)]*""([^""]+)""\)", ".cs"));
            // PluginConfig.xml adds names written as {{DynamicResource Name}};
            // DataSourceCollection.xml adds each group's header.
            keys.UnionWith(Regex.Matches(File.ReadAllText(Path.Combine(ConfigsFolder, "PluginConfig.xml")), @"\{\{DynamicResource (\w+)\}\}").Cast<Match>().Select(m => m.Groups[1].Value));
            keys.UnionWith(XDocument.Load(Path.Combine(ConfigsFolder, "DataSourceCollection.xml")).Root.Elements("group").Select(g => (string)g.Attribute("header")));
            // A key known to be read guards against the patterns quietly matching nothing.
            Assert.Contains("TableMissingString", keys);

            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            foreach (var language in new[] { "zh-CN", "en" })
            {
                // Entries with blank text are dropped, so a key present but left empty counts as
                // missing; comparing with an empty array makes a failure list every missing key
                // prefixed by its language.
                var dictionary = XDocument.Load(Path.Combine(ConfigsFolder, language + ".xaml")).Root.Elements()
                    .Where(e => !string.IsNullOrWhiteSpace(e.Value)).Select(e => (string)e.Attribute(x + "Key"));
                Assert.Equal(new string[0], keys.Except(dictionary).Select(k => language + ": " + k));
            }
        }

        [Fact]
        public void ShippedSettings_HoldEveryKeyStartupAndTheExtensionsRead()
        {
            var setting = DefaultProvider(out _).Get<ISetting>().AddJsonFile(Path.Combine(ConfigsFolder, "appsettings.json"));
            // Sectioned keys the parts read (Startup, the about button, the ELK logger); the about texts
            // are read per language, "Zh" or "En".
            var keys = SourceMatches(@"\.Get(?:<\w+>)?\(\$?""([A-Za-z]+:[A-Za-z:{}]+)""\)", ".cs")
                .SelectMany(k => k.Contains("{") ? new[] { Regex.Replace(k, @"\{\w+\}", "Zh"), Regex.Replace(k, @"\{\w+\}", "En") } : new[] { k }).Distinct().ToList();
            // Interpolated keys get each {placeholder} replaced by Zh and by En, so
            // "App:About:Version:{x}" yields both keys; this one guards that expansion.
            Assert.Contains("App:About:Version:En", keys);
            // A key fails when it is absent or its value is empty.
            Assert.Equal(new string[0], keys.Where(k => !setting.TryGet<string>(k, out var v) || string.IsNullOrEmpty(v)));
            Assert.False(setting.Get<bool>("ELK:IsEnabled"));
            // UseLocalization switches to the dictionary named by the language code.
            Assert.True(File.Exists(Path.Combine(ConfigsFolder, setting.Get("App:Language") + ".xaml")));
        }

        [Fact]
        public void HostBuilder_WithShippedConfigs_RunsStartupUntilWpfOrTheLicence()
        {
            // Build loads the assemblies the layout lists and runs their Startup class through UseConfig.
            Assert.Contains("WelleNo.GaltaTec.Lib.dll", XElement.Load(Path.Combine(ConfigsFolder, "PluginConfig.xml")).Element("PluginAssemblys").Elements().Select(e => (string)e.Attribute("Name")));
            var startup = typeof(WelleNo.GaltaTec.Lib.Startup);

            // Startup reads Configs\appsettings.json under the application folder (here a file of that
            // name where '\' is no separator).
            var settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs\\appsettings.json");
            // Where '\' is no separator GetDirectoryName gives the application folder itself, so
            // only on Windows does this create Configs.
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            File.Copy(Path.Combine(ConfigsFolder, "appsettings.json"), settings, true);
            try
            {
                var provider = DefaultProvider(out var builder);
                builder.ConfigPath = ConfigsFolder;
                // ConfigPlugins stops at its first step that needs WPF, or at the ArcGIS licence the
                // stand-in refuses; either way before the key-file check is registered.
                Assert.ThrowsAny<Exception>(() => builder.UseConfig(startup));
                // Startup must have loaded the copied settings before stopping, yet registered no
                // IAppProtection.
                Assert.DoesNotContain(provider.PluginDescriptors, p => p.InterfaceType == typeof(IAppProtection));
                Assert.Equal("zh-CN", provider.Get<ISetting>().Get("App:Language"));
            }
            finally
            {
                // The copy is removed even when an assert fails, so later runs start without it.
                File.Delete(settings);
            }
        }

        /// <summary>The provider over the registrations every host starts with (AddDefaultConfig).</summary>
        private static IPluginProvider DefaultProvider(out AppHostBuilder builder)
        {
            // The collection is captured through the ConfigPlugin callback and the provider is
            // built over it without calling Build.
            IPluginCollection plugins = null;
            builder = new AppHostBuilder();
            builder.ConfigPlugin(p => plugins = p);
            return new PluginProvider(plugins);
        }

        /// <summary>The first group of every match in the parts' source files.</summary>
        private static IEnumerable<string> SourceMatches(string pattern, string extension) =>
            PartSources(extension).SelectMany(text => Regex.Matches(text, pattern).Cast<Match>())
                .Select(m => m.Groups.Cast<Group>().Skip(1).First(g => g.Success).Value);

        /// <summary>
        /// Reads every file with the extension under each WelleNo.* folder of the repository,
        /// skipping paths that pass through an obj folder.
        /// </summary>
        private static IEnumerable<string> PartSources(string extension) =>
            Directory.GetDirectories(Root, "WelleNo.*").SelectMany(folder => Directory.GetFiles(folder, "*" + extension, SearchOption.AllDirectories))
                .Where(f => !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar)).Select(File.ReadAllText);

        /// <summary>
        /// Type definitions of the parts and stand-ins in the test folder, read as metadata.
        /// </summary>
        private sealed class TypeIndex
        {
            /// <summary>
            /// Keyed by namespace plus name without the arity suffix, so "List`1" in namespace N
            /// becomes "N.List"; a later assembly declaring the same name replaces the earlier
            /// entry.
            /// </summary>
            private readonly Dictionary<string, (MetadataReader Reader, TypeDefinition Type)> types = new Dictionary<string, (MetadataReader, TypeDefinition)>();

            public TypeIndex(string folder)
            {
                // Only WelleNo and DevExpress assemblies are indexed, so framework bases such as
                // System.Windows.Window are never in the index and chains reach them by name only.
                foreach (var dll in Directory.GetFiles(folder, "*.dll").Where(f => Path.GetFileName(f).StartsWith("WelleNo.") || Path.GetFileName(f).StartsWith("DevExpress.")))
                {
                    var reader = new PEReader(File.OpenRead(dll)).GetMetadataReader();
                    foreach (var handle in reader.TypeDefinitions)
                    {
                        var type = reader.GetTypeDefinition(handle);
                        // Nested types are left out; only top-level types get a key.
                        if (type.GetDeclaringType().IsNil)
                            types[reader.GetString(type.Namespace) + "." + reader.GetString(type.Name).Split('`')[0]] = (reader, type);
                    }
                }
            }

            /// <summary>True when the type is compiled into the parts here; otherwise an error.</summary>
            public bool Built(string typeName, List<string> errors, string id)
            {
                // Returning false lets the callers' && chains skip member checks on a type that
                // was just reported.
                if (types.ContainsKey(typeName))
                    return true;
                errors.Add($"{id}: {typeName} is declared nowhere");
                return false;
            }

            /// <summary>
            /// The chain includes the first base outside the index, so a view deriving directly
            /// from System.Windows.Window yields that name last and matches here.
            /// </summary>
            public bool DerivesFrom(string typeName, params string[] bases) => Chain(typeName).Any(bases.Contains);

            /// <summary>
            /// Only indexed types of the chain are searched, so events declared on framework bases
            /// are not found.
            /// </summary>
            public bool HasEvent(string typeName, string name) =>
                Chain(typeName).Where(types.ContainsKey).Select(t => types[t]).Any(t => t.Type.GetEvents().Any(e => t.Reader.StringComparer.Equals(t.Reader.GetEventDefinition(e).Name, name)));

            /// <summary>A method, or a property whose type is a command, as DataContextEventBinding binds them.</summary>
            public bool HasHandler(string typeName, string name) =>
                Chain(typeName).Where(types.ContainsKey).Select(t => types[t]).Any(t =>
                    t.Type.GetMethods().Any(m => t.Reader.StringComparer.Equals(t.Reader.GetMethodDefinition(m).Name, name))
                    || t.Type.GetProperties().Select(t.Reader.GetPropertyDefinition).Any(p => t.Reader.StringComparer.Equals(p.Name, name)
                        && p.DecodeSignature(new TypeNames(), null).ReturnType.EndsWith("Command")));

            /// <summary>The type and its base types, by full name, as far as the metadata reaches.</summary>
            private IEnumerable<string> Chain(string typeName)
            {
                while (typeName != null)
                {
                    yield return typeName;
                    // The walk ends after yielding a type outside the index or one with no base
                    // type.
                    if (!types.TryGetValue(typeName, out var t) || t.Type.BaseType.IsNil)
                        yield break;
                    // A generic base resolves through TypeNames to its definition's name, so
                    // Base<T> continues as Base.
                    typeName = TypeNames.Of(t.Reader, t.Type.BaseType);
                }
            }
        }

        /// <summary>Turns signature types into full names (generic instances into their definition's name).</summary>
        private sealed class TypeNames : ISignatureTypeProvider<string, object>
        {
            /// <summary>
            /// Definitions and references give namespace plus name without arity; any other handle
            /// is decoded as a type specification.
            /// </summary>
            public static string Of(MetadataReader reader, EntityHandle handle)
            {
                switch (handle.Kind)
                {
                    case HandleKind.TypeDefinition:
                        var d = reader.GetTypeDefinition((TypeDefinitionHandle)handle);
                        return reader.GetString(d.Namespace) + "." + reader.GetString(d.Name).Split('`')[0];
                    case HandleKind.TypeReference:
                        var r = reader.GetTypeReference((TypeReferenceHandle)handle);
                        return reader.GetString(r.Namespace) + "." + reader.GetString(r.Name).Split('`')[0];
                    default:
                        return reader.GetTypeSpecification((TypeSpecificationHandle)handle).DecodeSignature(new TypeNames(), null);
                }
            }

            public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => Of(reader, handle);
            public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) => Of(reader, handle);
            public string GetTypeFromSpecification(MetadataReader reader, object context, TypeSpecificationHandle handle, byte rawTypeKind) => Of(reader, handle);
            /// <summary>
            /// A generic instance keeps only its definition's name, so chain and command checks
            /// match the open name.
            /// </summary>
            public string GetGenericInstantiation(string genericType, ImmutableArray<string> typeArguments) => genericType;
            public string GetPrimitiveType(PrimitiveTypeCode typeCode) => typeCode.ToString();
            public string GetSZArrayType(string elementType) => elementType + "[]";
            public string GetArrayType(string elementType, ArrayShape shape) => elementType + "[]";
            public string GetByReferenceType(string elementType) => elementType;
            public string GetPointerType(string elementType) => elementType;
            public string GetPinnedType(string elementType) => elementType;
            public string GetModifiedType(string modifier, string unmodifiedType, bool isRequired) => unmodifiedType;
            /// <summary>
            /// Generic parameters become !index and !!index, names that never match an indexed
            /// type.
            /// </summary>
            public string GetGenericTypeParameter(object context, int index) => "!" + index;
            public string GetGenericMethodParameter(object context, int index) => "!!" + index;
            public string GetFunctionPointerType(MethodSignature<string> signature) => "method";
        }
    }
}
