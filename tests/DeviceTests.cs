/*
 * Drives the device-facing parts of the app through typed taps: the text input panel, the confirm
 * dialog, screen orientation and ReportCam, which turns a camera frame upright. Each test loads
 * scene 0 first. The camera tests set the static WebCamTexture.deviceAngle, which the stub camera
 * reports as its rotation angle, so the value carries over between tests and the last test sets it
 * back to 0.
 */
using System;
using UnityEngine;
using Xunit;
using static Portal;

public class DeviceTests {
  [Fact]
  public void TextFieldsTakeTheTypedText() {
    LoadApp();
    Tap("call RemarksField OnClick");
    Assert.Equal("備註", Text("TextTitle"));
    Tap("type TextField 門鎖壞了", "call TextInput cfm");
    Assert.Equal("門鎖壞了", Text("RemarksText"));
    Tap("pick SoapField 其他...");
    Assert.True(Shown("TextPanel"));
    Assert.Equal("洗手液種類", Text("TextTitle"));
    Tap("type TextField 無香味", "call TextInput cfm");
    Assert.Equal("無香味", Text("SoapField"));
    Tap("pick SoapField 泡沫洗手液");
    Assert.False(Shown("TextPanel"));
  }

  [Fact]
  public void ConfirmDialogAnswersAfterClosing() {
    LoadApp();
    var answers = "";
    // Records each answer together with whether DialogPanel is still shown. The expected string
    // means cfm answers True, cxl answers False, and the panel is already hidden when either
    // callback runs.
    Action<bool> callback = ok => answers += ok + "," + Shown("DialogPanel") + ";";
    DialogBox.instance.Setup("確定？", callback);
    Assert.Equal("確定？", Text("DialogText"));
    Tap("call DialogBox cfm");
    DialogBox.instance.Setup("確定？", callback);
    Tap("call DialogBox cxl");
    Assert.Equal("True,False;False,False;", answers);
  }

  [Fact]
  public void OrientationFollowsTheSelection() {
    LoadApp();
    Tap("call Orientation OnSelect true");
    Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    Tap("call Orientation OnSelect false");
    Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
  }

  /// <summary>
  /// Written by the GetPic callback that Take registers, and read by the accept, reject and cancel
  /// test.
  /// </summary>
  static CamResult result;

  static Texture2D Take(int angle) {
    WebCamTexture.deviceAngle = angle;
    ReportCam.Instance.GetPic(r => result = r);
    Tap("call ReportCam Take");
    return (Texture2D)Program.Find("ResultPic").GetComponent<UITexture>().mainTexture;
  }

  [Theory]
  [InlineData(0)]
  [InlineData(90)]
  [InlineData(-270)]
  [InlineData(180)]
  [InlineData(270)]
  [InlineData(-90)]
  public void ReportCamTurnsThePictureUpright(int angle) {
    LoadApp();
    var frame = new WebCamTexture(720, 1280, 20);
    int w = frame.width, h = frame.height;
    var pic = Take(angle);
    // In C#, -270 % 180 is -90, so the negative quarter turns count as turned too. A 720 by 1280
    // frame then gives a 1280 by 720 picture.
    var turned = angle % 180 != 0;
    Assert.Equal(turned ? (h, w) : (w, h), (pic.width, pic.height));
    for (int x = 0; x < pic.width; x++) {
      for (int y = 0; y < pic.height; y++) {
        // For 90 degrees, picture pixel 0,0 must be frame pixel 719,0. For 270 it must be 0,1279,
        // and for 180 it must be 719,1279.
        var expected = angle == 0 ? frame.GetPixel(x, y)
          : angle == 180 ? frame.GetPixel(w - 1 - x, h - 1 - y)
          : angle == 90 || angle == -270 ? frame.GetPixel(w - 1 - y, x)
          : frame.GetPixel(y, h - 1 - x);
        if (!expected.Equals(pic.GetPixel(x, y))) Assert.Fail($"pixel {x},{y} at {angle} degrees");
      }
    }
    Assert.True(Shown("ResultPanel") && !Shown("CamPanel"));
  }

  [Fact]
  public void ReportCamAcceptsRejectsAndCancels() {
    LoadApp();
    var pic = Take(45);
    Assert.Equal((2, 2), (pic.width, pic.height));
    Tap("call ReportCam RejectPic");
    Assert.True(Shown("CamPanel") && !Shown("ResultPanel"));
    // Cleared so that the success check below comes from AcceptPic and not from an earlier
    // callback.
    result = default;
    pic = Take(0);
    Tap("call ReportCam AcceptPic");
    Assert.True(result.success);
    Assert.Same(pic, result.pic);
    Assert.False(Shown("ResultPanel"));
    ReportCam.Instance.GetPic(r => result = r);
    Tap("call ReportCam Cancel");
    Assert.False(result.success);
    Assert.Null(result.pic);
    Assert.False(Shown("CamPanel"));
    WebCamTexture.deviceAngle = 0;
  }
}
