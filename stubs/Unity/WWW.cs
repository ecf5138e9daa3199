// Stand-in for Unity: WWWForm and WWW, posting the form over HTTP. The setting WWW_SERVER (e.g. http://127.0.0.1:8080)
// replaces the scheme and host of every URL; without it the URL goes out as written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// The fields url-encoded.
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); } }
    }

    /// Done when constructed: text is the answer (empty on a failed connection), error null on 2xx.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string text { get; private set; }
        public string error { get; private set; }

        public WWW(string url, byte[] postData)
        {
            var server = Environment.GetEnvironmentVariable("WWW_SERVER");
            if (!string.IsNullOrEmpty(server))
            {
                url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            var content = new ByteArrayContent(postData);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            try
            {
                using (var response = client.PostAsync(url, content).GetAwaiter().GetResult())
                {
                    text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
            {
                text = string.Empty;
                error = e.Message;
            }
        }
    }
}
