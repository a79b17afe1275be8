/*
 * Creates a native WebViewObject at startup, hidden and with a 130-pixel top margin. When Url
 * starts with "http" it loads it directly; otherwise it copies the page and its matching .jpg and
 * .js files from StreamingAssets to persistent storage and loads that copy. Two sets of buttons,
 * main and Info, share the same back, forward and close actions. Update handles Escape and mirrors
 * load progress into both labels while visible, and SetVisible loads UrlToOpen before showing.
 * Awake keeps one INSTANCE and destroys extra components.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class WebView : MonoBehaviour
{
    public static WebView INSTANCE;

    #region Variables

    public string Url;
    public Image BackgroundImage;
    public Button GoForward;
    public Button GoBack;
    public Button Close;
    public Text Progress;
    public Button GoForwardInfo;
    public Button GoBackInfo;
    public Button CloseInfo;
    public Text ProgressInfo;
    public GameObject BackgroundInfo;
    WebViewObject webViewObject;

    #endregion



    #region Functions

    private IEnumerator Start()
    {
        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        // cb receives messages sent from page scripts, err receives errors and ld fires on load;
        // cb and err also show their message in status when it is set.
        webViewObject.Init(
            cb: (msg) =>
            {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
                if (status != null)
                {
                    status.text = msg;
                    status.GetComponent<Animation>().Play();
                }
            },
            transparent: false,
            ua: "",
            err: (msg) =>
            {
                Debug.Log(string.Format("CallOnError[{0}]", msg));
                if (status != null)
                {
                    status.text = msg;
                    status.GetComponent<Animation>().Play();
                }
            },
            ld: (msg) =>
            {
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                // After each load the page reports its user agent back through Unity.call, which
                // arrives in the cb callback.
                webViewObject.EvaluateJS("Unity.call('ua=' + navigator.userAgent)");
            },
            enableWKWebView: true);
        webViewObject.SetMargins(0, 130, 0, 0);
        webViewObject.SetVisibility(false);

        if (this.Url.StartsWith("http"))
        {
            // Spaces are encoded as %20 before loading.
            webViewObject.LoadURL(this.Url.Replace(" ", "%20"));
        }
        else
        {
            // Sibling names come from replacing ".html" in Url: "page/index.html" yields
            // "page/index.jpg" and "page/index.js". If Url has no ".html", all three names equal
            // Url.
            var exts = new string[]{
                    ".jpg",
                    ".js",
                    ".html"  // should be last
                };
            foreach (var ext in exts)
            {
                var url = this.Url.Replace(".html", ext);
                var src = System.IO.Path.Combine(Application.streamingAssetsPath, url);
                var dst = System.IO.Path.Combine(Application.persistentDataPath, url);
                byte[] result = null;
                if (src.Contains("://"))
                {  // for Android
                    var www = new WWW(src);
                    yield return www;
                    result = www.bytes;
                }
                else
                {
                    result = System.IO.File.ReadAllBytes(src);
                }
                // Any earlier copy at the destination is overwritten on each start.
                System.IO.File.WriteAllBytes(dst, result);
                if (ext == ".html")
                {
                    webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
                    break;
                }
            }
        }



        GoForward.onClick.AddListener(() => webViewObject.GoForward());
        GoBack.onClick.AddListener(() => webViewObject.GoBack());
        Close.onClick.AddListener(() => CloseViwer());
        GoForwardInfo.onClick.AddListener(() => webViewObject.GoForward());
        GoBackInfo.onClick.AddListener(() => webViewObject.GoBack());
        CloseInfo.onClick.AddListener(() => CloseViwer());




    }


    private void Awake()
    {
        // Destroy(this) removes only this component; its GameObject stays.
        if (INSTANCE)
            Destroy(this);
        else
            INSTANCE = this;
    }



    void OnGUI()
    {
    }

    /// <summary>
    /// Hides the view and both backgrounds without unloading the page.
    /// </summary>
    private void CloseViwer()
    {
        webViewObject.SetVisibility(false);
        BackgroundImage.gameObject.SetActive(false);
        BackgroundInfo.gameObject.SetActive(false);
    }



    void Update()
    {
        if (webViewObject != null)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape goes back only while the view is visible; with no history it closes the
                // view and backgrounds whether visible or not.
                if (webViewObject.CanGoBack())
                {
                    if (webViewObject.GetVisibility())
                        webViewObject.GoBack();
                }
                else
                {
                    BackgroundImage.gameObject.SetActive(false);
                    BackgroundInfo.gameObject.SetActive(false);
                    webViewObject.SetVisibility(false);
                }
            }

            if (webViewObject.GetVisibility())
            {
                // Progress is polled every frame while the view is visible.
                Progress.text = webViewObject.Progress().ToString() + "%";
                ProgressInfo.text = webViewObject.Progress().ToString() + "%";

            }
        }
    }

    public void SetVisible(bool visible)
    {
        if (visible)
        {
            // UrlToOpen is loaded again on every show.
            webViewObject.LoadURL(this.UrlToOpen);
        }
        webViewObject.SetVisibility(visible);
    }
    #endregion



    #region Properties

    public string UrlToOpen
    {
        get;set;
    }

    /// <summary>
    /// Set from outside; the callbacks skip the display when it is null.
    /// </summary>
    public GUIText status { get; set; }
    #endregion
}
