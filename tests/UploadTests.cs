/*
 * Starts a local ASP.NET endpoint, points Server.server at it, and checks what Server.Query posts:
 * the form fields, the token, a file count, and image files that must decode as real images of the
 * sizes of the textures that were sent. The endpoint handler records the form and a "name filename
 * WxH" line for each file, then replies with JSON whose saved value is the number of files it
 * received.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using Xunit;
using static Portal;

public class UploadTests {
  [Fact]
  public void QueryPostsTheFieldsAndRealJpegs() {
    Login();
    IFormCollection form = null;
    List<string> files = null;
    var listener = WebApplication.CreateBuilder().Build();
    // Port 0 asks the system for any free port.
    listener.Urls.Add("http://127.0.0.1:0");
    listener.MapPost("/client/report.php", (HttpRequest r) => {
      form = r.Form;
      files = r.Form.Files.Select(f => {
        // Decoding every upload makes the test fail if a file is not a real image, and it supplies
        // the width and height that are compared later.
        var image = StbImageSharp.ImageResult.FromStream(f.OpenReadStream());
        return f.Name + " " + f.FileName + " " + image.Width + "x" + image.Height;
      }).ToList();
      return Results.Text("{\"saved\":\"" + r.Form.Files.Count + "\"}");
    });
    listener.Start();
    var url = Server.server;
    // The old address is kept in url and put back in finally, so a failed assert does not leave
    // Server pointing at this endpoint.
    Server.server = listener.Urls.First() + "/client/";
    try {
      var data = new Dictionary<string, string> { ["JobID"] = "5001", ["Note"] = null };
      var pics = new[] { new Texture2D(40, 30), new Texture2D(20, 50) };
      var keyed = new List<KeyValuePair<string, Texture2D>> { new("7", new Texture2D(16, 8)) };
      string saved = null;
      Server.Query("report", data, new Texture2D(64, 32), pics, keyed, res => saved = res["saved"]);
      Engine.Settle();
      Assert.Equal("4", saved);
      Assert.Equal(MyInfo.token, form["token"]);
      Assert.Equal(("5001", "", "4"), (form["JobID"].ToString(), form["Note"].ToString(), form["fileCount"].ToString()));
      // Expected order is the signature, then pics numbered from 1, then keyed textures named "b"
      // plus their key, so 1 + 2 + 1 gives 4 files.
      Assert.Equal(new[] { "sig sig.jpg 64x32", "files[] 1.jpg 40x30", "files[] 2.jpg 20x50", "files[] b7.jpg 16x8" }, files);
      Assert.False(Shown("Grey"));

      // Without the keyed list, only the signature and two pics are sent, so both counts drop to
      // 3.
      Server.Query("report", data, new Texture2D(64, 32), pics, res => saved = res["saved"]);
      Engine.Settle();
      Assert.Equal(("3", "3"), (saved, form["fileCount"].ToString()));
    } finally {
      Server.server = url;
      listener.StopAsync().Wait();
    }
  }
}
