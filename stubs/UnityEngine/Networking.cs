// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest.Get over HTTP or a file
// path, and Post of a form over HTTP. The request runs in the background; the player loop waits
// for it before the next frame. With no network, an HTTP request ends with a network error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every HTTP request here times out after 20 seconds, whereas a Unity request has no
        /// timeout unless one is set.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly string m_Url;
        Dictionary<string, string> m_Form;

        UnityWebRequest(string url)
        {
            m_Url = url;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler { data = new byte[0] };

        public bool isNetworkError { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => new UnityWebRequest(uri) { m_Form = formFields };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            Engine.s_Operations.Add(op);
            bool offline = Application.internetReachability == NetworkReachability.NotReachable && m_Url.StartsWith("http");
            Task.Run(async () =>
            {
                try
                {
                    if (offline)
                        throw new HttpRequestException("No network");
                    if (m_Form != null)
                    {
                        HttpResponseMessage response = await s_Client.PostAsync(m_Url, new FormUrlEncodedContent(m_Form));
                        downloadHandler.data = await response.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync();
                    }
                    else if (m_Url.StartsWith("http://") || m_Url.StartsWith("https://"))
                        downloadHandler.data = await s_Client.GetByteArrayAsync(m_Url);
                    else
                        downloadHandler.data = File.ReadAllBytes(m_Url.StartsWith("file://") ? new Uri(m_Url).LocalPath : m_Url);
                }
                catch (Exception)
                {
                    // Any failure counts as a network error here, including an HTTP error status
                    // or an unreadable file, whereas Unity reports error status codes as HTTP
                    // errors instead.
                    isNetworkError = true;
                }
                op.m_Done = true;
            });
            return op;
        }

        public void Dispose()
        {
        }
    }
}
