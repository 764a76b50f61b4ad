/*
 * Registers property-grid data sources for a model type and reads them back by key. The key is the
 * property name, or the DataSourceKey on the property's PropertyGrid attribute when it has one. A
 * later configuration call on the same type can remove an entry.
 */
using System;
using WelleNo.Controls;
using WelleNo.Controls.Models;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Controls
{
    public class PropertyGridOptionsTests
    {
        public class Station
        {
            [PropertyGrid("类型", "StationTypes")]
            public string Kind { get; set; }

            public string Area { get; set; }
        }

        /// <summary>
        /// Lambdas cannot capture out parameters, so Build's callback writes into locals, which are
        /// copied out after Build returns.
        /// </summary>
        private static object Lookup(string key, out PropertyGridControlType controlType, out Func<object, object> formatter)
        {
            object result = null;
            PropertyGridControlType type = default;
            Func<object, object> format = null;
            PropertyGridOptions.Build(o => result = o.GetDataSource<Station>(key, out type, out format));
            controlType = type;
            formatter = format;
            return result;
        }

        [Fact]
        public void RegistersDataSourcesPerTypeAndKey()
        {
            IPluginCollection plugins = null;
            // ConfigPlugin hands back the default builder's plugin collection, and the data
            // sources are registered on it.
            AppHost.CreateDefaultBuilder().ConfigPlugin(p => plugins = p);
            plugins.AddPropertyGridConfig<Station>(o =>
            {
                // Kind carries the attribute key "StationTypes", so this entry is looked up under
                // that key rather than under "Kind".
                o.AddDataSource(p => p.Kind, () => new[] { "河流", "湖泊" }, PropertyGridControlType.SingleSelectComboBox);
                // Area has no attribute, so its key is the property name, and its formatter
                // appends "!" ("x" becomes "x!").
                o.AddDataSource(p => p.Area, () => "A", PropertyGridControlType.Default, v => v + "!");
            });

            // A DataSourceKey on the property's attribute names the entry instead of the property.
            Assert.Equal(new[] { "河流", "湖泊" }, Lookup("StationTypes", out var controlType, out _));
            Assert.Equal(PropertyGridControlType.SingleSelectComboBox, controlType);
            Assert.Null(Lookup("Kind", out _, out _));
            Assert.Equal("A", Lookup("Area", out _, out var formatter));
            Assert.Equal("x!", formatter("x"));

            // Removal goes through the same AddPropertyGridConfig entry point. Afterwards the
            // lookup yields null and the default control type.
            plugins.AddPropertyGridConfig<Station>(o => o.RemoveDataSource<Station>("Area"));
            Assert.Null(Lookup("Area", out controlType, out _));
            Assert.Equal(PropertyGridControlType.Default, controlType);
        }
    }
}
