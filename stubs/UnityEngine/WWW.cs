// Stand-in of Unity's WWW: in the background, a GET (or a POST with the given headers) over HTTP,
// or the read of a file:// URL; isDone tells when it has ended.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            task = Task.Run(() => Load(url, postData, headers));
        }

        async Task Load(string url, byte[] postData, Hashtable headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    text = await File.ReadAllTextAsync(new Uri(url).LocalPath, cancel.Token);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    foreach (DictionaryEntry header in headers)
                        if (!request.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value))
                            request.Content.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
                }
                HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
                text = await response.Content.ReadAsStringAsync(cancel.Token);
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
