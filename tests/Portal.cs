using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Runs the app as the example does: the replacement server on a free loopback port,
/// scene 0, and typed taps.</summary>
public static class Portal {
  private static WebApplication server;

  public static void LoadApp() {
    if (server == null) {
      server = PortalServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
      server.Start();
      AppDomain.CurrentDomain.ProcessExit += (s, e) => server.StopAsync().Wait();
      Server.server = server.Urls.First() + "/client/";
      Scenes.Register();
    }
    SceneManager.LoadScene(0);
    Engine.Settle();
  }

  public static void Login(string pass = "demo1234") {
    LoadApp();
    Tap("type Id demo", "type Password " + pass, "call Main Login");
  }

  public static void Tap(params string[] lines) {
    foreach (var line in lines) {
      Program.Run(line);
      Engine.Settle();
    }
  }

  public static string Text(string name) {
    return Program.Find(name).GetComponent<UILabel>().text;
  }

  /// <summary>The text of a label inside an object, such as a list row.</summary>
  public static string Text(string row, string label) {
    return Engine.Tree(Program.Find(row)).First(g => g.name == label).GetComponent<UILabel>().text;
  }

  public static bool Shown(string name) {
    return Program.Find(name).activeInHierarchy;
  }
}
