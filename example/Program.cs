// Does Unity's part and no more: loads a scene, turns each typed line into a tap or gesture, runs
// the frames that follow and prints the screen.
//   dotnet run --project example -- [--server URL] [scene]
// Lines: call OBJ METHOD [ARG...] | type OBJ TEXT | pick OBJ ITEM | drag OBJ AMOUNT | wait SECONDS
// OBJ is an object's name; NAME#K is the K-th (from 0) of a recycled row and its copies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {
  public static void Main(string[] args) {
    var scene = 0;
    for (int i = 0; i < args.Length; i++) {
      if (args[i] == "--server") Server.server = args[++i]; else scene = int.Parse(args[i]);
    }
    Scenes.Register();
    SceneManager.LoadScene(scene);
    Engine.Settle();
    Print();
    string line;
    while ((line = Console.ReadLine()) != null) {
      if (line.Trim().Length == 0) continue;
      try {
        Run(line.Trim());
      } catch (Exception e) {
        Console.WriteLine("! " + (e.InnerException ?? e).Message);
      }
      Engine.Settle();
      Print();
    }
  }

  public static void Run(string line) {
    var words = line.Split(' ', 3);
    var rest = words.Length > 2 ? words[2] : string.Empty;
    switch (words[0]) {
      case "call":
        Find(words[1]).SendMessage(rest.Split(' ')[0], rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray<object>());
        break;
      case "type":
        Find(words[1]).GetComponent<UIInput>().value = rest.Replace("\\n", "\n");
        break;
      case "pick":
        var popup = Find(words[1]).GetComponentInChildren<UIPopupList>(true);
        if (!popup.items.Contains(rest)) throw new ArgumentException("no item " + rest + " in " + string.Join(", ", popup.items));
        popup.value = rest;
        break;
      case "drag":
        // A finger drag: the panel moves and its clip region the other way, a little each frame.
        var panel = Find(words[1]).GetComponent<UIPanel>();
        var amount = float.Parse(rest, CultureInfo.InvariantCulture);
        for (float done = 0; Math.Abs(done) < Math.Abs(amount); done += Math.Sign(amount) * 50) {
          var step = Math.Sign(amount) * Math.Min(50, Math.Abs(amount - done));
          panel.transform.localPosition += new Vector3(0, step, 0);
          panel.clipOffset -= new Vector2(0, step);
          Engine.Frame();
        }
        break;
      case "wait":
        for (float t = 0; t < float.Parse(words[1], CultureInfo.InvariantCulture); t += Engine.frameTime) Engine.Frame();
        break;
      default:
        throw new ArgumentException("unknown: " + words[0]);
    }
  }

  static string BaseName(GameObject g) {
    return g.name.EndsWith("(Clone)") ? g.name.Substring(0, g.name.Length - 7) : g.name;
  }

  /// <summary>The scene's objects, each followed by its children.</summary>
  public static IEnumerable<GameObject> Objects() {
    return Engine.objects.Where(g => g.transform.parent == null).ToList().SelectMany(Engine.Tree);
  }

  /// <summary>NAME#K, or the first object of that name, active ones first.</summary>
  public static GameObject Find(string name) {
    var at = name.IndexOf('#');
    var found = at < 0
      ? Objects().Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).FirstOrDefault()
      : Objects().Where(g => BaseName(g) == name.Substring(0, at)).ElementAtOrDefault(int.Parse(name.Substring(at + 1)));
    return found ?? throw new ArgumentException("no object " + name);
  }

  /// <summary>A row of a list (a template or its copy) is named NAME#K; others go by their name.</summary>
  static string Label(GameObject g) {
    for (var t = g.transform; t != null; t = t.parent) {
      var row = t.gameObject;
      var copies = Objects().Where(o => BaseName(o) == BaseName(row)).ToList();
      if (copies.Count > 1 && copies.Any(o => o.name.EndsWith("(Clone)"))) {
        return BaseName(row) + "#" + copies.IndexOf(row) + (row == g ? string.Empty : "/" + g.name);
      }
    }
    return g.name;
  }

  public static void Print() {
    Console.WriteLine("----");
    foreach (var g in Objects().Where(g => g.activeInHierarchy)) {
      if (g.name == "Grey") Console.WriteLine("[overlay on]");
      foreach (var c in g.GetComponents<Component>()) {
        var text = c switch {
          UILabel l => l.text,
          UnityEngine.UI.Text t => t.text,
          UIInput i => "[input] " + i.value,
          UIScrollBar s => "[scroll bar] " + s.value.ToString("0.00", CultureInfo.InvariantCulture),
          UITexture x when x.mainTexture != null => "[picture] " + x.mainTexture.width + "x" + x.mainTexture.height,
          UniWebView w => "[web view" + (w.shown ? ", shown" : string.Empty) + "] " + w.url + (w.page == null ? string.Empty : "\n" + w.page),
          _ => null,
        };
        if (text != null) Console.WriteLine(Label(g) + ": " + text.Replace("\n", "\n    "));
      }
    }
    if (Handheld.activityIndicator) Console.WriteLine("[activity indicator on]");
    Console.WriteLine("[orientation] " + Screen.orientation);
  }
}
