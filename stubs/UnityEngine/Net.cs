// Stand-in for the engine's WWW and WWWForm (UnityEngine): a real HTTP request on a background task.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    [Obsolete("WWW is the engine's old web request; the game still uses it.")]
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool finished;
        string body = "";

        // POST with the url-encoded form; a failed request ends with no text.
        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage r = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    if (r.IsSuccessStatusCode)
                        body = await r.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                }
                finished = true;
            });
        }

        public bool isDone => finished;
        public string text => finished ? body : "";
    }
}
