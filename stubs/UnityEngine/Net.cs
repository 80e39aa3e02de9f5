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
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    [Obsolete("Use UnityWebRequest, a fully featured replacement which is more efficient and has additional features")]
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool finished;
        string body = "", fail;

        public WWW(string url) : this(url, null) { }

        // POST with the url-encoded form when there is one, GET otherwise.
        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    string text = await r.Content.ReadAsStringAsync();
                    if (r.IsSuccessStatusCode)
                        body = text;
                    else
                        fail = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e)
                {
                    fail = e.Message;
                }
                finished = true;
            });
        }

        public bool isDone => finished;
        public string text => finished ? body : "";
        public string error => finished ? fail : null;
    }
}
