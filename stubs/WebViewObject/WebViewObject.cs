// Stand-in for outside code: WebViewObject, the component of the web view plug-in. The real native web view
// cannot be had here: no page is shown or fetched and no JavaScript runs. It keeps the history of loaded
// URLs and its visibility; a load completes at once (progress 100) and calls the loaded callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onLoaded;
    readonly List<string> history = new List<string>();
    int current = -1;
    bool visibility;
    int progress;

    /// <summary>Keeps the loaded callback; cb (messages from JavaScript) and err (load errors) are never
    /// called here, as no script runs and no page is fetched.</summary>
    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> ld = null, bool enableWKWebView = false)
    {
        onLoaded = ld;
    }

    /// <summary>No view is drawn here, so there is nothing to place.</summary>
    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
        visibility = v;
    }

    public bool GetVisibility()
    {
        return visibility;
    }

    /// <summary>Drops the pages ahead of the current one, adds the URL and loads it.</summary>
    public void LoadURL(string url)
    {
        if (string.IsNullOrEmpty(url)) return;
        history.RemoveRange(current + 1, history.Count - current - 1);
        history.Add(url);
        current = history.Count - 1;
        Loaded();
    }

    /// <summary>No JavaScript engine here: the script is not run and nothing calls back.</summary>
    public void EvaluateJS(string js)
    {
    }

    public bool CanGoBack()
    {
        return current > 0;
    }

    public void GoBack()
    {
        if (!CanGoBack()) return;
        current--;
        Loaded();
    }

    public void GoForward()
    {
        if (current >= history.Count - 1) return;
        current++;
        Loaded();
    }

    public int Progress()
    {
        return progress;
    }

    void Loaded()
    {
        progress = 100;
        onLoaded?.Invoke(history[current]);
    }
}
