// Stand-in for the Unity engine, part two: textures, the device camera (a device that is not here)
// and the WWW web requests, which do real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public class Texture : Object {
    public int width { get; protected set; }
    public int height { get; protected set; }

    protected internal Color[] pixels;

    public Color[] GetPixels() {
      return (Color[])pixels.Clone();
    }

    /// <summary>
    /// Out-of-range coordinates index the array directly here, so they throw or read from another
    /// row, whereas Unity clamps or repeats them according to the wrap mode.
    /// </summary>
    public Color GetPixel(int x, int y) {
      return pixels[y * width + x];
    }
  }

  /// <summary>Pixels are kept row by row from the bottom, as in Unity.</summary>
  public class Texture2D : Texture {
    public Texture2D(int width, int height) {
      this.width = width;
      this.height = height;
      pixels = new Color[width * height];
    }

    public void SetPixels(Color[] colors) {
      Array.Copy(colors, pixels, pixels.Length);
    }

    public void SetPixel(int x, int y, Color color) {
      pixels[y * width + x] = color;
    }

    /// <summary>
    /// Does nothing here, whereas Unity's Apply uploads the set pixels to the graphics card. Pixels
    /// set here are readable at once.
    /// </summary>
    public void Apply() { }

    public byte[] EncodeToJPG() {
      var data = new byte[width * height * 4];
      for (int y = 0; y < height; y++) {
        for (int x = 0; x < width; x++) {
          var c = pixels[(height - 1 - y) * width + x];
          var i = (y * width + x) * 4;
          data[i] = (byte)(c.r * 255);
          data[i + 1] = (byte)(c.g * 255);
          data[i + 2] = (byte)(c.b * 255);
          data[i + 3] = (byte)(c.a * 255);
        }
      }
      var output = new MemoryStream();
      new StbImageWriteSharp.ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, output, 75);
      return output.ToArray();
    }
  }

  /// <summary>A camera stand-in: frames of the requested size whose pixels all differ, from a
  /// device turned by deviceAngle degrees.</summary>
  public class WebCamTexture : Texture {
    public static int deviceAngle;

    public int videoRotationAngle => deviceAngle;

    public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS) {
      width = requestedWidth;
      height = requestedHeight;
      pixels = new Color[width * height];
      for (int y = 0; y < height; y++) {
        for (int x = 0; x < width; x++) {
          pixels[y * width + x] = new Color((x + 1f) / width, (y + 1f) / height, 0, 1);
        }
      }
    }

    /// <summary>
    /// Play and Stop do nothing in this stub, whereas in Unity they start and stop the device
    /// camera. The frame here is fixed when it is constructed.
    /// </summary>
    public void Play() { }
    public void Stop() { }
  }

  public class WWWForm {
    private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
    private readonly MultipartFormDataContent files = new MultipartFormDataContent();

    public void AddField(string fieldName, string value) {
      fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
    }

    public void AddField(string fieldName, int i) {
      AddField(fieldName, i.ToString());
    }

    public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) {
      var part = new ByteArrayContent(contents);
      part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
      files.Add(part, fieldName, fileName);
    }

    internal HttpContent Content() {
      if (!files.Any()) return new FormUrlEncodedContent(fields);
      var all = new MultipartFormDataContent();
      foreach (var f in fields) all.Add(new StringContent(f.Value), f.Key);
      foreach (var part in files) all.Add(part);
      return all;
    }
  }

  /// <summary>A web request, posted at once; a coroutine that yields it waits until it ends.</summary>
  public class WWW {
    private static readonly HttpClient client = new HttpClient();
    internal readonly Task task;

    public string error { get; private set; }
    public string text { get; private set; }
    internal bool isDone => task.IsCompleted;

    public WWW(string url, WWWForm form) {
      task = Post(url, form.Content());
    }

    private async Task Post(string url, HttpContent content) {
      try {
        var reply = await client.PostAsync(url, content);
        text = await reply.Content.ReadAsStringAsync();
        if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
      } catch (Exception e) {
        error = e.Message;
      }
    }

    public static string UnEscapeURL(string s) {
      return WebUtility.UrlDecode(s);
    }
  }
}
