// Stand-in for the Unity engine's WWW and WWWForm (UnityEngine): an HTTP GET or form POST run in the background;
// WWW_SERVER, when set, replaces the scheme, host and port of every address.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    /// <summary>
    /// A coroutine that yields it waits until the request is done.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        string err;
        byte[] data = new byte[0];

        public WWW(string url)
            : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            string server = Environment.GetEnvironmentVariable("WWW_SERVER");
            Uri uri;
            if (!string.IsNullOrEmpty(server) && Uri.TryCreate(url, UriKind.Absolute, out uri))
                url = server.TrimEnd('/') + uri.PathAndQuery;
            Debug.Log("[WWW] " + (form == null ? "GET " : "POST ") + url);
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = form == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                    {
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                            err = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                done = true;
            });
        }

        public bool isDone { get { return done; } }

        /// <summary>
        /// Null unless the request failed or the status was not a success.
        /// </summary>
        public string error { get { return done ? err : null; } }

        public byte[] bytes { get { return data; } }

        public string text { get { return Encoding.UTF8.GetString(data); } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(data);
                return t;
            }
        }

        public override bool keepWaiting { get { return !done; } }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(data);
        }

        /// <summary>Drops the downloaded bytes.</summary>
        public void Dispose()
        {
            data = new byte[0];
        }
    }
}
