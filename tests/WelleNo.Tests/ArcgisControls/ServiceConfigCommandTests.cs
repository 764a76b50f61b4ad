using System;
using System.Collections.Generic;
using System.IO;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.Model.Command;
using System.Xml.Serialization;
using Xunit;

namespace WelleNo.Tests.ArcgisControls
{
    public class ServiceConfigCommandTests
    {
        /// <summary>
        /// The service and SDE connection lists are read back from the XML the commands write, with
        /// their "key value" connection text. SerializeToXml itself names a WPF message box, so under
        /// Mono the file is written by the same XmlSerializer.
        /// </summary>
        [Fact]
        public void ConnectionListLoadsFromXml()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welleno-" + Guid.NewGuid().ToString("N"));
            var path = Path.Combine(dir, "ServiceDataReader.xml");
            try
            {
                var date = new DateTime(2024, 5, 6, 7, 8, 9);
                var items = new List<StorageItem>
                {
                    new StorageItem { Name = "http://127.0.0.1/arcgis", Source = "layer roads\nserviceName base\nisLan True\n", SourceType = "MapServer", ModifyDate = date },
                    new StorageItem { Name = "wmts", Source = "layer http://127.0.0.1/wmts", SourceType = "WMTS", ModifyDate = date },
                };
                Directory.CreateDirectory(dir);
                using (var writer = new StreamWriter(path))
                    new XmlSerializer(typeof(List<StorageItem>)).Serialize(writer, items);
                var read = ServiceConfigCommand.XmlDeSerialize<List<StorageItem>>(path);

                Assert.Equal(2, read.Count);
                Assert.Equal("http://127.0.0.1/arcgis", read[0].Name);
                Assert.Equal("layer roads\nserviceName base\nisLan True\n", read[0].Source);
                Assert.Equal("MapServer", read[0].SourceType);
                Assert.Equal(date, read[1].ModifyDate);
                Assert.Equal("WMTS", read[1].SourceType);
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
