/*
 * Opens a UniWebView with its toolbar shown, loading either the streaming-asset file named by
 * fileName or the raw htmlText string. Both load methods share CreateWebView, which reuses a
 * GameObject named WebView if the scene has one, or else creates it.
 */
using UnityEngine;

public class LocalHTMLSceneManager : MonoBehaviour {

    public string fileName;

    public string htmlText;

    public void LoadFromFile() {
        UniWebView webView = CreateWebView();

        webView.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
        webView.Load();

        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }

    public void LoadFromText() {
        UniWebView webView = CreateWebView();

        webView.LoadHTMLString(htmlText, null);

        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }

    UniWebView CreateWebView() {
        GameObject webView = GameObject.Find("WebView");
        if (webView == null) {
            webView = new GameObject("WebView");
        }

        // Every call adds a new UniWebView component, even when the WebView object already exists.
        UniWebView wv = webView.AddComponent<UniWebView>();
        wv.toolBarShow = true;
        return wv;
    }
}
