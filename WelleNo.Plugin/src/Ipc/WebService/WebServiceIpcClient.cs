/*
 * Calls SOAP web service methods over HTTP and turns the XML reply into a typed result for the IPC
 * base class. SendRequestAsync first finds the service's target namespace, using the constructor
 * value, then a shared cache, then the service's WSDL. It then serializes each argument with
 * XmlSerializer, wraps the arguments in a SOAP 1.1 or 1.2 envelope and posts it. Finally it reads
 * the reply and converts it either by parsing the text of simple types or by rebuilding an element
 * named after the result type and deserializing that.
 */
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace WelleNo.Plugin.Ipc.WebService
{
    /// <summary>
    /// Each call is built from the request's method name, argument names and argument values, and
    /// the reply is read into the TResult requested by the caller.
    /// </summary>
    internal class WebServiceIpcClient<T> : IpcClient<T> where T : class
    {
        private readonly string api;
        private readonly string version;
        private readonly string soapRoot;
        private readonly string contentType;
        private string nameSpace;
        /// <summary>
        /// Only the exact string "1.2" selects SOAP 1.2; any other value, null included, selects
        /// the SOAP 1.1 prefix and content type. A null nameSpace makes the first call look the
        /// namespace up.
        /// </summary>
        public WebServiceIpcClient(string api, string version, string nameSpace) : base(0)
        {
            this.api = api;
            this.version = version;
            this.nameSpace = nameSpace;
            if (version == "1.2")
            {
                soapRoot = "soap12";
                contentType = "application/soap+xml; charset=utf-8";
            }
            else
            {
                soapRoot = "soap";
                contentType = "text/xml; charset=utf-8";
            }
        }
        /// <summary>
        /// Static fields in a generic class exist once per closed type, so this cache is shared by
        /// all clients with the same T and is keyed by the service address.
        /// </summary>
        private static readonly Dictionary<string, string> apiNamespaces = new Dictionary<string, string>();

        protected override async Task<IpcRespond> SendRequestAsync<TResult>(IpcRequest request)
        {
            //获取webservice命名空间
            if (nameSpace == null && !apiNamespaces.TryGetValue(api, out nameSpace))
            {
                using (HttpClient client = new HttpClient())
                {
                    try
                    {
                        var respon = await client.GetAsync(api + "?wsdl");
                        if (respon.IsSuccessStatusCode)
                        {
                            var content = await respon.Content.ReadAsStringAsync();
                            HostOptions.Current.Log(api + "?wsdl地址返回：" + content);
                            // The lazy match takes the first targetNamespace attribute in the WSDL
                            // text.
                            var regex = Regex.Match(content, "targetNamespace=\"[\\s\\S]*?\"");
                            if (regex.Success)
                            {
                                // "targetNamespace=" is 16 characters, so the substring keeps the
                                // quoted value and Replace removes the quotes, e.g.
                                // targetNamespace="urn:demo" gives urn:demo.
                                nameSpace = regex.Value.Substring(16).Replace("\"", "");
                                apiNamespaces[api] = nameSpace;
                                HostOptions.Current.Log(api + "?wsdl命名空间解析得到：" + nameSpace);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup is only logged, so the null check below raises the
                        // error.
                        HostOptions.Current.Log("无法解析webservice地址命名空间" + api + "?wsdl：" + ex.Message);
                    }
                }
            }
            if (nameSpace == null)
            {
                throw new InvalidOperationException("Webservice命名空间未设置");
            }

            var builder = new StringBuilder();
            for (int i = 0; i < request.MethodArgs.Length; i++)
            {
                // Calling GetType on a null argument throws before anything is sent. For an
                // object, its serialized child elements go inside the argument-name element and
                // the type's own root element is dropped; for a simple value, only the escaped
                // text is written.
                var arg = XElement.Parse(XmlSerialize(request.MethodArgs[i], request.MethodArgs[i].GetType()));
                builder.Append("<" + request.MethodArgNames[i] + ">");
                if (arg.HasElements)
                {
                    arg.Elements().ForEach(x =>
                    {
                        builder.Append(x.ToString());
                    });
                }
                else
                {
                    builder.Append(SecurityElement.Escape(arg.Value));
                }
                builder.Append("</" + request.MethodArgNames[i] + ">");
            }
            string param =
            $@"<?xml version=""1.0"" encoding=""utf-8""?>
                                <{soapRoot}:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:soap12=""http://www.w3.org/2003/05/soap-envelope"">
                                 <{soapRoot}:Body>
                                    <{request.MethodName} xmlns=""{nameSpace}"">
                                        {builder.ToString()}
                                    </{request.MethodName}>
                                </{soapRoot}:Body>
                            </{soapRoot}:Envelope>";
            // The builder is emptied here because it is reused to rebuild complex results.
            builder.Clear();

            HostOptions.Current.Log(api + "参数：" + Environment.NewLine + param);

            byte[] bs = Encoding.UTF8.GetBytes(param);

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(api);
            webRequest.Method = "POST";
            webRequest.ContentType = contentType;
            webRequest.ContentLength = bs.Length;
            // Namespace and method name are joined with no separator, so "urn:demo/" and "Add"
            // give "urn:demo/Add".
            webRequest.Headers.Add("SOAPAction", nameSpace + request.MethodName);

            try
            {
                using (Stream reqStream = await webRequest.GetRequestStreamAsync())
                {
                    await reqStream.WriteAsync(bs, 0, bs.Length);
                }
            }
            catch (Exception ex)
            {
                // Only failures while sending the envelope are wrapped with its text. Errors
                // raised while getting the response propagate as thrown by HttpWebRequest.
                throw new InvalidOperationException("Webservice调用失败：" + ex.Message + Environment.NewLine + "调用参数：" + param);
            }

            using (WebResponse response = await webRequest.GetResponseAsync())
            {
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string res = await sr.ReadToEndAsync();
                HostOptions.Current.Log(api + "返回值：" + Environment.NewLine + res);

                // The raw reply stays in Tag, even when converting it fails below.
                IpcRespond ipcRespond = new IpcRespond
                {
                    Status = 0,
                    Tag = res
                };

                try
                {
                    var x = XElement.Parse(res);
                    Type resType = typeof(TResult);

                    if (resType == typeof(string))
                    {
                        // Value joins all text under the whole envelope, so simple results assume
                        // the reply carries no other text; e.g. a reply whose only text is a
                        // result of 5 gives "5", which int.Parse turns into 5.
                        ipcRespond.Data = x.Value;
                    }
                    else if (resType == typeof(int) || resType == typeof(int?))
                    {
                        ipcRespond.Data = int.Parse(x.Value);
                    }
                    else if (resType == typeof(bool) || resType == typeof(bool?))
                    {
                        ipcRespond.Data = bool.Parse(x.Value);
                    }
                    else if (resType == typeof(double) || resType == typeof(double?))
                    {
                        // double, DateTime and float parsing use the current culture's formats.
                        ipcRespond.Data = double.Parse(x.Value);
                    }
                    else if (resType == typeof(DateTime) || resType == typeof(DateTime?))
                    {
                        ipcRespond.Data = DateTime.Parse(x.Value);
                    }
                    else if (resType == typeof(float) || resType == typeof(float?))
                    {
                        ipcRespond.Data = float.Parse(x.Value);
                    }
                    else if (resType == typeof(long) || resType == typeof(long?))
                    {
                        ipcRespond.Data = long.Parse(x.Value);
                    }
                    else if (resType == typeof(byte) || resType == typeof(byte?))
                    {
                        ipcRespond.Data = byte.Parse(x.Value);
                    }
                    else
                    {
                        builder.Append("<" + typeof(TResult).Name + ">");
                        // Walks down three levels, taking the first child element at each, and
                        // copies the children of the last one into an element named after the
                        // result type. In a reply without a SOAP header, these levels are Body,
                        // the response element and the result element.
                        x.Elements().First().Elements().First().Elements().First().Elements().ForEach(p =>
                        {
                            builder.Append(p.ToString());
                        });
                        builder.Append("</" + typeof(TResult).Name + ">");
                        string xmlstr = builder.ToString();
                        // Removing the service's default namespace declaration lets elements that
                        // carried it deserialize into a type that declares no namespace.
                        xmlstr = xmlstr.Replace("xmlns=\"" + nameSpace + "\"", "");
                        ipcRespond.Data = XmlDeserialize(xmlstr, resType);
                    }
                }
                catch (Exception ex)
                {
                    // A reply that can't be read as the result type is an error, not an empty result.
                    ipcRespond.Status = IpcStatus.Exception;
                    ipcRespond.Data = ex.Message;
                }
                return ipcRespond;
            }
        }
        /// <summary>
        /// Produces the full XmlSerializer output for the runtime type, declaration included,
        /// decoded from UTF-8 so XElement.Parse can read it.
        /// </summary>
        private static string XmlSerialize(object obj, Type t)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(t);
                xmlSerializer.Serialize(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
        /// <summary>
        /// Encodes the text as UTF-8 and lets XmlSerializer read it; the root element name must
        /// match what the type expects, which is why the result was wrapped in an element named
        /// after TResult.
        /// </summary>
        public static object XmlDeserialize(string xml, Type t)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(t);
                object obj = xmlSerializer.Deserialize(ms);
                return obj;
            }
        }
    }
}
