// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient, which honours
// http_proxy (the README points it at the server stand-in).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        volatile bool done;
        public string text { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public bool isDone => done;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    text = System.Text.Encoding.UTF8.GetString(bytes);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }

        /// <summary>The picture's size, read from the PNG header; the stand-in keeps no pixels.</summary>
        public Texture2D texture => bytes != null && bytes.Length >= 24
            ? new Texture2D(BigEndian(16), BigEndian(20)) { name = "downloaded" }
            : new Texture2D(8, 8) { name = "downloaded" };

        int BigEndian(int at) => bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];

        public void Dispose() { }
    }
}
