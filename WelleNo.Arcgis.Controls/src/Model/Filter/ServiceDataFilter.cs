/*
 * Labels the server-data filter and sets Info to the service kinds, one per line with a trailing
 * newline; it adds no matching rule of its own.
 */
using System;

namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class ServiceDataFilter: StorageItemFilter
    {
        public ServiceDataFilter() : base("服务器数据", null)
        {
            Info =
                "MapServer" + Environment.NewLine +
                "ImageServer" + Environment.NewLine +
                "WMS" + Environment.NewLine +
                "WCS" + Environment.NewLine +
                "WMTS" + Environment.NewLine;
        }
    }
}
