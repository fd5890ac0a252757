// Stand-in for the UniWebView plug-in's web view (a renderer that is not here): loading gets the
// page, over HTTP or from the app's streaming-assets folder, and keeps its text; Show marks it shown.
using System;
using System.IO;
using System.Net.Http;
using UnityEngine;

public enum UniWebViewTransitionEdge { None }

public class UniWebView : MonoBehaviour {
  private static readonly HttpClient client = new HttpClient();
  private const string assetPrefix = "file:///android_asset/";

  public string url;
  public bool toolBarShow;
  public string page;
  public bool shown;

  public void Load() {
    try {
      page = url.StartsWith(assetPrefix)
        ? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", url.Substring(assetPrefix.Length)))
        : client.GetStringAsync(url).GetAwaiter().GetResult();
    } catch (Exception e) {
      page = e.Message;
    }
  }

  public void Load(string url) {
    this.url = url;
    Load();
  }

  public void LoadHTMLString(string htmlString, string baseUrl) {
    url = baseUrl;
    page = htmlString;
  }

  public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction) {
    shown = true;
    finishAction?.Invoke();
  }
}
