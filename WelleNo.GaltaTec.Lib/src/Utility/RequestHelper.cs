/*
 * Downloads tile images over HTTP through the blocking GetSyncResponse extension, using a shared
 * timeout and optional shared credentials.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace WelleNo.GaltaTec.Lib.Utility
{
    internal static class RequestHelper
    {
        /// <summary>
        /// Sets a default timeout of 1000 ms, used until a caller assigns Timeout; GetBitmap in
        /// GoogleLayer sets it to 800.
        /// </summary>
        static RequestHelper()
        {
            Timeout = 1000;
        }

        /// <summary>
        /// A null response, meaning the request timed out, and any non-image content type are both
        /// reported as WebException; once a response is obtained it is closed in every case.
        /// </summary>
        public static byte[] FetchImage(HttpWebRequest webRequest)
        {
            var response = webRequest.GetSyncResponse(RequestHelper.Timeout);

            if (response == null)
            {
                throw new WebException("An error occurred while fetching tile", null);
            }

            try
            {
                if (!response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                {
                    throw new WebException("An error occurred while fetching tile", null);
                }

                using (Stream responseStream = response.GetResponseStream())
                {
                    return ReadFully(responseStream);
                }
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// Copies the stream in 1024-byte chunks until Read returns 0, so an empty stream yields an
        /// empty array.
        /// </summary>
        public static byte[] ReadFully(Stream stream)
        {
            byte[] buffer = new byte[1024];
            using (MemoryStream ms = new MemoryStream())
            {
                while (true)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return ms.ToArray();
                    ms.Write(buffer, 0, read);
                }
            }
        }

        /// <summary>
        /// Uses the shared Credentials when set, otherwise the process's default credentials.
        /// </summary>
        public static byte[] FetchImage(Uri uri)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            if (Credentials != null)
            {
                webRequest.Credentials = Credentials;
            }
            else
            {
                webRequest.UseDefaultCredentials = true;
            }

            return FetchImage(webRequest);
        }

        /// <summary>
        /// Get/Set the timeout in miliseconds for WebRequest.GetStream method.
        /// </summary>
        public static int Timeout
        {
            get;
            set;
        }

        public static ICredentials Credentials
        {
            get;
            set;
        }
    }
}
