/*
 * Turns the asynchronous BeginGetResponse into a blocking call with an optional timeout, returning
 * null when the timeout cuts the request off.
 */
using System;
using System.Net;
using System.Threading;

namespace WelleNo.GaltaTec.Lib.Utility
{
    public static class HttpWebRequestExtensions
    {
        /// <summary>
        /// A null timeout waits without limit. A timed-out request is aborted and yields null
        /// instead of an exception, while failures caught in the callback are rethrown on the
        /// calling thread.
        /// </summary>
        public static HttpWebResponse GetSyncResponse(this HttpWebRequest request, int? timeout)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            using (AutoResetEvent waitHandle = new AutoResetEvent(false))
            {
                HttpWebResponse response = null;
                Exception exception = null;

                // Runs on completion or abort; a RequestCanceled status, which Abort produces, is
                // treated as no response rather than as an error.
                AsyncCallback callback = ar =>
                {
                    try
                    {
                        response = (HttpWebResponse)request.EndGetResponse(ar);
                    }
                    catch (WebException ex)
                    {
                        if (ex.Status == WebExceptionStatus.RequestCanceled)
                        {
                            // Aborted by timeout
                            // No exception, response still null
                        }
                        else
                        {
                            exception = ex;
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    finally
                    {
                        // Set is guarded because the callback can run after the using block has
                        // disposed the handle, e.g. when it fires late after a timeout.
                        try
                        {
                            waitHandle.Set();
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                    }
                };

                var result = request.BeginGetResponse(callback, null);
                // When the call completed synchronously the callback has already run, so response
                // is returned as it was set.
                if (!result.CompletedSynchronously)
                {
                    if (!waitHandle.WaitOne(timeout ?? System.Threading.Timeout.Infinite))
                    {
                        try
                        {
                            // If response became non-null before Abort was called, 
                            // then we can ignore the abort and use the response.
                            if (response == null)
                            {
                                request?.Abort();
                            }
                            else
                            {
                                return response;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    return response; // already set
                }

                // Reached after the wait ends or after an abort; an exception stored by the
                // callback is rethrown, otherwise the response, possibly null, is returned.
                if (exception != null)
                {
                    throw exception;
                }

                return response;
            }
        }
    }
}
