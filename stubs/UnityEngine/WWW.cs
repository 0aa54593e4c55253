// Stand-in for the Unity engine's WWW, WWWForm and Texture2D, which the game's host provides.
// It is not Unity: WWW fetches an http(s) or file URL at construction (POST when a form is
// given) so that the library's CallWWW runs outside the engine; Texture2D draws nothing.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
    }

    public class Texture2D
    {
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;

        public bool isDone { get { return done; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
        public string error { get; private set; }
        public Texture2D texture { get { return data == null ? null : new Texture2D(); } }

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    Uri uri = new Uri(url);
                    if (uri.IsFile)
                    {
                        data = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
                    }
                    else
                    {
                        HttpResponseMessage response = form == null
                            ? await client.GetAsync(uri, cancel.Token)
                            : await client.PostAsync(uri, new ByteArrayContent(new byte[0]), cancel.Token);
                        data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        if (!response.IsSuccessStatusCode)
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                done = true;
            });
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
