// Stand-in for the GIS server clients of ESRI.ArcGIS.GISClient (ArcGIS Server, WMS, WMTS, WCS): there
// is no server client in the stand-in, so opening a connection fails.
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.GISClient
{
    public interface IAGSServerObjectName
    {
        string Name { get; set; }
        string Type { get; set; }
        string URL { get; set; }
    }

    public interface IAGSEnumServerObjectName
    {
        void Reset();
        IAGSServerObjectName Next();
    }

    public interface IAGSServerConnection
    {
        IAGSEnumServerObjectName ServerObjectNames { get; }
    }

    public interface IAGSServerConnectionFactory
    {
        IAGSServerConnection Open(IPropertySet connectionProperties, int hWnd);
    }

    public interface IWMSConnectionName : IName { }
    public interface IWCSConnectionName : IName { }

    public interface IWMSConnection { IName FullName { get; } }
    public interface IWCSConnection { IName FullName { get; } }
    public interface IWMTSConnection { IName FullName { get; } }

    public interface IWMSConnectionFactory { IWMSConnection Open(IPropertySet connectionProperties, int flags, object callback); }
    public interface IWCSConnectionFactory { IWCSConnection Open(IPropertySet connectionProperties, int flags, object callback); }
    public interface IWMTSConnectionFactory { IWMTSConnection Open(IPropertySet connectionProperties, int flags, object callback); }

    internal static class NoClient
    {
        /// <summary>
        /// Every Open here throws this whatever the flags or callback, where the ArcObjects
        /// factories connect to the server and return its connection; the message names only the
        /// URL property.
        /// </summary>
        public static COMException Error(IPropertySet p) =>
            new COMException("No GIS server client is available in the stand-in: " + p?.GetProperty("URL"));
    }

    public class AGSServerConnectionFactory : IAGSServerConnectionFactory
    {
        public IAGSServerConnection Open(IPropertySet connectionProperties, int hWnd) => throw NoClient.Error(connectionProperties);
    }
    public class AGSServerConnectionFactoryClass : AGSServerConnectionFactory { }

    public class WMSConnectionFactory : IWMSConnectionFactory
    {
        public IWMSConnection Open(IPropertySet connectionProperties, int flags, object callback) => throw NoClient.Error(connectionProperties);
    }
    public class WMSConnectionFactoryClass : WMSConnectionFactory { }

    public class WCSConnectionFactory : IWCSConnectionFactory
    {
        public IWCSConnection Open(IPropertySet connectionProperties, int flags, object callback) => throw NoClient.Error(connectionProperties);
    }
    public class WCSConnectionFactoryClass : WCSConnectionFactory { }

    public class WMTSConnectionFactory : IWMTSConnectionFactory
    {
        public IWMTSConnection Open(IPropertySet connectionProperties, int flags, object callback) => throw NoClient.Error(connectionProperties);
    }
    public class WMTSConnectionFactoryClass : WMTSConnectionFactory { }
}
