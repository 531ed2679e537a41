/*
 * Base class for queue-backed requesters. Subclasses supply the data type, the work check and
 * RequestData, while this class performs WebClient downloads with retries. GetWebData tries up to
 * MaxAttempts times and stops early on a non-empty response or on an error whose message marks it
 * as fatal. It returns an empty string when nothing arrived. GetWebFile swallows web, security and
 * fatal errors and rethrows all others.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Security;
using System.Xml.Linq;

namespace HeadCounter.Armourer.Requesters
{
    public abstract class WebRequester
    {
        private const int MaxAttempts = 5;
        public abstract RequesterDataType GetDataType();
        public abstract bool HasWork();
        public abstract XElement RequestData(BackgroundWorker worker);

        /// <summary>
        /// Each client decodes as UTF-8, uses the system default proxy and sends a fixed browser
        /// user-agent.
        /// </summary>
        private WebClient CreateWebClient()
        {
            var client = new WebClient
            {
                Encoding = System.Text.Encoding.UTF8,
                Proxy = WebRequest.DefaultWebProxy
            };

            client.Headers.Add("user-agent", "Mozilla/5.0 (Windows; U; Windows NT 6.0; en-US; rv:1.8.1.4) Gecko/20070515 Firefox/2.0.0.4");
            return client;
        }

        /// <summary>
        /// Classification is by message text. A proxy-authentication failure whose message contains
        /// 407, a 403, a timeout or a failed DNS lookup all count as fatal.
        /// </summary>
        private bool IsFatalError(Exception ex)
        {
            if (ex.Message.Contains("407") ||
                ex.Message.Contains("403") ||
                ex.Message.Contains("timed out") ||
                ex.Message.Contains("The remote name could not be resolved"))
            {
                return true;
            }
            return false;
        }

        protected string GetWebData(Uri uri)
        {
            var data = "";
            var webclient = CreateWebClient();
            var keepTrying = true;
        	// The outer loop runs exactly once, because keepTrying is cleared after the attempt
        	// loop.
        	while(keepTrying)
        	{
	            // For example, five empty responses in a row end the loop with data still empty.
	            for (var count = 0; keepTrying && count < MaxAttempts; ++count)
	            {
	                try
	                {
	                    data = webclient.DownloadString(uri);
	                    if (!string.IsNullOrEmpty(data))
	                    {
                            keepTrying = false;
	                    }
	                }
	                catch(Exception ex)
	                {
	                    // Non-fatal exceptions simply move on to the next attempt.
	                    if (IsFatalError(ex))
	                    {
	                        keepTrying = false;
	                        break;
	                    }
	                }
	            }
	            keepTrying = false;
			}
            webclient.Dispose();
            return data;
        }

        protected void GetWebFile(string address, string fileName)
        {
            try
            {
                using (var client = CreateWebClient())
                {
                    client.DownloadFile(address, fileName);
                }
            }
            catch (WebException)
            {
            }
            catch (SecurityException)
            {
            }
            catch(Exception ex)
            {
                // A fatal error outside the two caught types is ignored. Any other error
                // propagates to Itemiser.GetItem, which rethrows it as SystemException.
                if(IsFatalError(ex)) return;
                throw;
            }
        }
    }
}
