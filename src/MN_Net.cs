using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Posts forms to the game server. ServerUrl (set by the host) replaces the scheme and host of
/// every URL; when it is empty the server counts as unreachable and the game runs offline.
/// </summary>
public class MN_Net : Singleton<MN_Net>
{
    public string ServerUrl;
    private int requests;

    /// <summary>
    /// The server can be reached.
    /// </summary>
    public bool _aya
    {
        get { return !string.IsNullOrEmpty(ServerUrl); }
    }

    /// <summary>
    /// A request is under way.
    /// </summary>
    public bool _ing
    {
        get { return requests > 0; }
    }

    public WWW POST(string url, Dictionary<string, string> fields)
    {
        WWWForm form = new WWWForm();
        if (fields != null)
        {
            foreach (KeyValuePair<string, string> field in fields)
                form.AddField(field.Key, field.Value);
        }

        WWW www = new WWW(ReplaceHost(url), form);
        requests++;
        StartCoroutine(WaitDone(www));
        return www;
    }

    string ReplaceHost(string url)
    {
        if (!_aya)
            return url;
        return ServerUrl.TrimEnd('/') + new System.Uri(url).PathAndQuery;
    }

    IEnumerator WaitDone(WWW www)
    {
        yield return www;
        requests--;
    }
}
