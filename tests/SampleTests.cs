/*
 * Checks the sample scenes reached through Navigator: the countdown in scene 1 before it shows a
 * web view, and the two web views in scene 2, one loaded from a shipped file and one from text.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Portal;

public class SampleTests {
  static string CountDown() {
    return Program.Find("CountDown").GetComponent<UnityEngine.UI.Text>().text;
  }

  [Fact]
  public void TopSceneCountsDownThenShowsTheWebView() {
    LoadApp();
    // The label reads 9s after 1.01 seconds and 1s after 9.01 seconds. It reads 0s after 10.01
    // seconds, and the web view is shown by 15.01 seconds.
    Tap("call Navigator NavigateTo 1", "wait 1.01");
    Assert.Equal("Show web view in 9s", CountDown());
    Assert.False(Shown("WebView"));
    Tap("wait 8");
    Assert.Equal("Show web view in 1s", CountDown());
    Assert.False(Shown("WebView"));
    Tap("wait 1", "wait 5");
    Assert.Equal("Show web view in 0s", CountDown());
    Assert.True(Shown("WebView"));
  }

  [Fact]
  public void LocalHtmlSceneShowsTheShippedPageAndAText() {
    LoadApp();
    Tap("call Navigator NavigateTo 2", "call LocalHTMLSceneManager LoadFromFile", "call LocalHTMLSceneManager LoadFromText");
    // Loading scene 2 leaves no object named Main.
    Assert.Null(Program.Objects().FirstOrDefault(g => g.name == "Main"));
    var views = Program.Find("WebView").GetComponents<UniWebView>();
    Assert.Equal(2, views.Length);
    Assert.Equal("file:///android_asset/sample.html", views[0].url);
    Assert.Contains("<h1>Local page</h1>", views[0].page);
    Assert.Equal("<p>Hello from a text.</p>", views[1].page);
    Assert.True(views[0].shown && views[1].shown && views[0].toolBarShow);
    Assert.Equal((1080, 1920, 1), (UniWebViewHelper.screenWidth, UniWebViewHelper.screenHeight, UniWebViewHelper.screenScale));
  }
}
