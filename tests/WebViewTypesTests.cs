/*
 * Checks how UniWebViewMessage splits a URL into scheme, path and unescaped arguments, how it
 * reports a string without a scheme, and how UniWebViewEdgeInsets compares by value and against
 * null.
 */
using System;
using System.IO;
using Xunit;

public class WebViewTypesTests {
  [Fact]
  public void MessageSplitsSchemePathAndUnescapedArgs() {
    var m = new UniWebViewMessage("uniwebview://move/to/?x=1&name=a%20b+c&flag&x=2");
    Assert.Equal("uniwebview", m.scheme);
    Assert.Equal("move/to", m.path);
    // A repeated key keeps its last value, and an argument without "=" is dropped.
    Assert.Equal("2", m.args["x"]);
    // Both "%20" and "+" decode to a space.
    Assert.Equal("a b c", m.args["name"]);
    Assert.False(m.args.ContainsKey("flag"));
    m = new UniWebViewMessage("uniwebview://open?url=https://example.com/a");
    // Only the first "://" separates the scheme, so the one inside the url value stays intact.
    Assert.Equal(("open", "https://example.com/a"), (m.path, m.args["url"]));
  }

  [Fact]
  public void MessageWithoutSchemeLogsAnErrorAndStaysEmpty() {
    var log = new StringWriter();
    var old = Console.Error;
    // The error is captured by redirecting Console.Error, which is restored before the log is
    // checked.
    Console.SetError(log);
    try {
      var m = new UniWebViewMessage("no-scheme/here?a=1");
      Assert.Null(m.scheme);
      Assert.Null(m.path);
      Assert.Null(m.args);
      Assert.Equal("no-scheme/here?a=1", m.rawMessage);
    } finally {
      Console.SetError(old);
    }
    Assert.Contains("Bad url scheme", log.ToString());
  }

  [Fact]
  public void EdgeInsetsCompareByValueAndWithNull() {
    var a = new UniWebViewEdgeInsets(1, 2, 3, 4);
    var b = new UniWebViewEdgeInsets(1, 2, 3, 4);
    var c = new UniWebViewEdgeInsets(4, 3, 2, 1);
    UniWebViewEdgeInsets none = null;
    Assert.True(a == b);
    Assert.False(a != b);
    Assert.Equal(a.GetHashCode(), b.GetHashCode());
    Assert.True(a != c);
    Assert.False(a.Equals(c));
    // Comparing against null on either side gives false, not an exception.
    Assert.False(a == null);
    Assert.True(a != null);
    Assert.True(none == null);
    Assert.False(null == a);
  }
}
