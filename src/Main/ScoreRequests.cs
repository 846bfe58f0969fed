/*
 * Sends form-encoded POST requests to a URI and returns the reply in three ways.
 * ProcessRequest(string, string) writes the body through a chain of background callbacks and
 * reports through the RequestSuccessful and RequestFailed events. The async overloads use
 * HttpClient and either return a result or throw. The static SubmitRequest passes the response
 * stream or an error message to delegates the caller supplies. The async path scans every reply
 * with ErrorRegex and throws ScoreoidException on a match, while the event path blocks callers on
 * the static autoEvent, which is shared by all instances.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Xml.Serialization;


namespace Main
{

    internal class ScoreRequests
    {
        const string response = "XML";

        private ScoreEventHandler ce;
        private ScoreEventHandler cf;
        /// <summary>
        /// Static, so one signal serves every instance; ProcessRequest(string, string) blocks on it
        /// until GetRequestStreamCallback sets it, either after the body is written and the
        /// response requested, or on failure.
        /// </summary>
        static ManualResetEvent autoEvent = new ManualResetEvent(false);
        private byte[] postData = null;

        /// <summary>
        /// Lazily captures the first &lt;error ...&gt;...&lt;/error&gt; element with its tags
        /// included in the match value, so a reply with two error elements stops at the first
        /// closing tag; Singleline lets the dot span newlines.
        /// </summary>
        static readonly Regex ErrorRegex = new Regex(@"<error\b[^>]*>(.*?)</error>", RegexOptions.Singleline);
        /// <summary>
        /// Match.Value runs from the start of the reply through the first &lt;/scores&gt;, e.g.
        /// "a&lt;scores&gt;b&lt;/scores&gt;c" yields "a&lt;scores&gt;b&lt;/scores&gt;".
        /// </summary>
        static readonly Regex SuccessRegex = new Regex(@"(.*?)<scores>(.*?)</scores>", RegexOptions.Singleline);
        /// <summary>
        /// Succeeds whenever "ok" appears anywhere in the reply, so ProcessRequest tries it only
        /// after SuccessRegex has failed.
        /// </summary>
        static readonly Regex SuccessRegex1 = new Regex(@"(.*?)ok", RegexOptions.Singleline);

        public ScoreRequests ()
        {
        }

        /// <summary>
        /// Raised by GetResponseCallback with the full response body and a null exception.
        /// </summary>
        public event ScoreEventHandler RequestSuccessful
        {
            add // add as a subscriber
            {
                var handler = this.ce;
                ScoreEventHandler initialHandler;
                // Lock-free subscribe: CompareExchange stores the combined delegate only if ce
                // still holds the value that was read; otherwise it returns the newer value and
                // the loop recombines against it, so concurrent subscribers are not lost.
                do
                {
                    initialHandler = handler;
                    var newHandler = (ScoreEventHandler)Delegate.Combine(initialHandler, value);
                    handler = Interlocked.CompareExchange(ref this.ce, newHandler, initialHandler);
                }
                while (handler != initialHandler);
            }
            remove // remove (unsubscribe)
            {
                var handler = this.ce;
                ScoreEventHandler initialHandler;
                // Same retry loop as add; Delegate.Remove of a handler that is not subscribed
                // leaves the list unchanged.
                do
                {
                    initialHandler = handler;
                    var newHandler = (ScoreEventHandler)Delegate.Remove(initialHandler, value);
                    handler = Interlocked.CompareExchange(ref this.ce, newHandler, initialHandler);
                }
                while (handler != initialHandler);
            }
        }

        /// <summary>
        /// Raised with the exception message and the exception by the callback chain of
        /// ProcessRequest(string, string); its accessors run the same retry loop on cf.
        /// </summary>
        public event ScoreEventHandler RequestFailed
        {
            add // add as a subscriber
            {
                var handler = this.cf;
                ScoreEventHandler initialHandler;
                do
                {
                    initialHandler = handler;
                    var newHandler = (ScoreEventHandler)Delegate.Combine(initialHandler, value);
                    handler = Interlocked.CompareExchange(ref this.cf, newHandler, initialHandler);
                }
                while (handler != initialHandler);
            }
            remove // remove (unsubscribe)
            {
                var handler = this.cf;
                ScoreEventHandler initialHandler;
                do
                {
                    initialHandler = handler;
                    var newHandler = (ScoreEventHandler)Delegate.Remove(initialHandler, value);
                    handler = Interlocked.CompareExchange(ref this.cf, newHandler, initialHandler);
                }
                while (handler != initialHandler);
            }
        }

        /// <summary>
        /// Returns once the request stream has been written and the response requested, not when
        /// the response arrives; the outcome comes later through RequestSuccessful or
        /// RequestFailed, possibly on another thread.
        /// </summary>
        public void ProcessRequest(string uri, string post_data)
        {
            // Create a POST HTTP web request object.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] data = Encoding.UTF8.GetBytes(post_data);
            this.postData = data;

            //start the asynchronous operation
            request.BeginGetRequestStream(ar => GetRequestStreamCallback(ar, data), request);

            //keep the main thread from continuing while the asynchronous operation completes
            autoEvent.WaitOne();

        }

        /// <summary>
        /// Error elements surface as a ScoreoidException from ScoreoidPostAsStringAsync; otherwise
        /// a scores block wins over a bare "ok", and anything else becomes "failed". The HTTP
        /// status code is not inspected, so only the body decides the result.
        /// </summary>
        public async Task<string> ProcessRequest(string uri, Dictionary<string, string> post_data)
        {

            string str = await ScoreoidPostAsStringAsync(uri, post_data);

            Match m = SuccessRegex.Match(str);
            Match m1 = SuccessRegex1.Match(str);

            if (m.Success)
            {
                return m.Value;
            }
            else if (m1.Success)
            {
                return "ok";
            }
            else
            {
                return "failed";
            }

        }

        /// <summary>
        /// Returns the raw body without filtering, but still throws ScoreoidException when an error
        /// element is present.
        /// </summary>
        public async Task<string> ProcessRequest1(string uri, Dictionary<string, string> post_data)
        {
            return await ScoreoidPostAsStringAsync(uri, post_data);
        }

        /// <summary>
        /// T must be XmlSerializer-compatible; the reply is deserialized only after
        /// ScoreoidPostAsStreamAsync has ruled out an error element.
        /// </summary>
        private async Task<T> ScoreoidPostAsync<T>(string uri, Dictionary<string, string> post_data)
        {
            var serializer = new XmlSerializer(typeof(T));
            var s = await ScoreoidPostAsStreamAsync(uri, post_data);
            return (T)serializer.Deserialize(s);
        }

        private async Task<Stream> ScoreoidPostAsStreamAsync(string uri, Dictionary<string, string> post_data)
        {
            var handler = new HttpClientHandler();
            handler.Proxy = WebRequest.DefaultWebProxy;
            var httpClient = new HttpClient(handler);

            var response = await httpClient.PostAsync(uri, new FormUrlEncodedContent(post_data));

            // PostAsync buffers the content by default, which lets the body be read here as a
            // string and again below as a stream.
            var report = ErrorRegex.Match(await response.Content.ReadAsStringAsync());

            if (report.Success)
            {
                throw new ScoreoidException(report.Value);
            }
            return await response.Content.ReadAsStreamAsync();
        }

        private async Task<string> ScoreoidPostAsStringAsync(string uri, Dictionary<string, string> post_data)
        {
            // A new HttpClient using the system default proxy is built for each call.
            var handler = new HttpClientHandler();
            handler.Proxy = WebRequest.DefaultWebProxy;
            var httpClient = new HttpClient(handler);

            var response = await httpClient.PostAsync(uri, new FormUrlEncodedContent(post_data));

            string str = await response.Content.ReadAsStringAsync();

            var report = ErrorRegex.Match(str);

            if (report.Success)
            {
                throw new ScoreoidException(report.Value);
            }
            return str;
        }

        /// <summary>
        /// Returns immediately; success or failed is called later, normally from a callback thread.
        /// The stream passed to success is closed in the finally block right after success returns,
        /// so success must read it synchronously.
        /// </summary>
        public static void SubmitRequest(string uri, string postData, Action<Stream> success, Action<string> failed)
        {
            HttpWebRequest requestObject = (HttpWebRequest)WebRequest.Create(uri);
            requestObject.Method = "POST";

            byte[] byteData = Encoding.UTF8.GetBytes(postData);
            requestObject.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must equal the bytes written in the callback; counting encoded bytes
            // rather than characters matters for non-ASCII input.
            requestObject.ContentLength = byteData.Length;
            requestObject.KeepAlive = false;
            requestObject.ProtocolVersion = HttpVersion.Version10;

            int timeout = 30000;//30 seconds
            requestObject.Timeout = timeout;

            try
            {

                requestObject.BeginGetRequestStream(requestAsyncResult =>
                {

                    try
                    {

                        // The request and body travel through AsyncState as an object array in
                        // that order, matching the state argument passed to BeginGetRequestStream.
                        var request = (HttpWebRequest)((object[])requestAsyncResult.AsyncState)[0];
                        var data = (byte[])((object[])requestAsyncResult.AsyncState)[1];

                        Stream postStream = request.EndGetRequestStream(requestAsyncResult);
                        // write the post data
                        postStream.Write(data, 0, data.Length);
                        // close the stream
                        postStream.Close();

                        request.BeginGetResponse(ResponseState =>
                        {
                            HttpWebResponse requestResponse = null;

                            try
                            {
                                requestResponse = (HttpWebResponse)((HttpWebRequest)ResponseState.AsyncState).EndGetResponse(ResponseState);

                                // Error statuses such as 404 or 500 make EndGetResponse throw a
                                // WebException, which reaches the catch below; this check handles
                                // other non-200 replies.
                                if (requestResponse.StatusCode == HttpStatusCode.OK)
                                {
                                    success(requestResponse.GetResponseStream());
                                }
                                else {
                                    failed(requestResponse.StatusDescription);
                                }
                            }
                            catch (Exception exception)
                            {
                                failed(exception.Message);
                            }
                            finally
                            {
                                // Runs on success and failure alike, releasing the connection and
                                // closing the response together with its stream.
                                request.Abort();
                                if (requestResponse != null)
                                    requestResponse.Close();
                            }

                        }, request);

                    }
                    catch (Exception exception)
                    {
                        failed(exception.Message);
                    }
                }, new object[] { requestObject, byteData });
            }
            catch (Exception exception1)
            {
                // Catches synchronous failures from BeginGetRequestStream itself, so in this case
                // failed runs on the caller's thread.
                failed(exception1.Message);
            }

        }

        /// <summary>
        /// Second step of ProcessRequest(string, string): writes the captured body, starts
        /// GetResponseCallback and releases the waiting caller.
        /// </summary>
        private void GetRequestStreamCallback(IAsyncResult asynchronousResult, byte[] postData)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                Stream outputStream = request.EndGetRequestStream(asynchronousResult);
                // Write the post data to the request stream
                outputStream.Write(postData, 0, postData.Length);
                outputStream.Flush();
                outputStream.Close();

                //done writing data for request, get the response
                request.ContentType = "application/x-www-form-urlencoded";

                //do response
                request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);

                // Set the event, to indicate that it's okay to delete the state object. 
                autoEvent.Set();
            }
            catch (Exception e)
            {
                // Set before RequestFailed is raised, so the blocked caller is released even if a
                // subscriber throws.
                autoEvent.Set();
                if (this.cf != null)
                    this.cf(this, new ScoreEventArgs(e.Message, e));
            }
        }

        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            // Starts empty; on success it holds the whole body text.
            string str = string.Empty;

            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;

                HttpWebResponse requestResponse = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                Stream receiveStream = requestResponse.GetResponseStream();

                StreamReader readStream = new StreamReader(receiveStream);

                str = readStream.ReadToEnd();

                receiveStream.Flush();

                receiveStream.Close();
                readStream.Close();
                requestResponse.Close();
            }
            catch (Exception request)
            {
                // Any failure while reading the response, including a WebException for an error
                // status, raises RequestFailed and skips RequestSuccessful.
                if (this.cf != null)
                    this.cf(this, new ScoreEventArgs(request.Message, request));
                return;
            }

            // Raised outside the try, so an exception thrown by a RequestSuccessful subscriber is
            // not turned into RequestFailed.
            if (this.ce != null)
                this.ce(this, new ScoreEventArgs(str, null));
        }

    }

}
