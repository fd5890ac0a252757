// Stand-in for the Unity engine (a host program that is not here): the object tree, the calls
// Unity makes to scripts (Awake, Start, Update, OnDisable), frames, coroutines, timers and scene
// loading, with only the members the app's scripts use. Engine is the loop that a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    public virtual string name { get; set; }

    internal virtual GameObject root => null;

    public static T Instantiate<T>(T original) where T : Object {
      var map = new Dictionary<object, object>();
      var copy = Engine.Clone(original.root, map, null);
      copy.name = original.root.name + "(Clone)";
      foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform))) {
        for (var t = c.GetType(); t != typeof(Object); t = t.BaseType) {
          foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
            var v = f.GetValue(c);
            if (v is Object[] arr) {
              var a = (Object[])arr.Clone();
              for (int i = 0; i < a.Length; i++) {
                if (a[i] != null && map.TryGetValue(a[i], out var m)) a[i] = (Object)m;
              }
              f.SetValue(c, a);
            } else if (v != null && map.TryGetValue(v, out var mapped)) {
              f.SetValue(c, mapped);
            }
          }
        }
      }
      Engine.Awaken(copy);
      return (T)map[original];
    }

    /// <summary>The scripts destroy only textures; a destroyed one lets its pixels go.</summary>
    public static void Destroy(Object target) {
      // Only a texture is affected here, and only by dropping its pixels. Unity's Object.Destroy
      // removes any object, including game objects and components, after the current Update loop.
      if (target is Texture texture) texture.pixels = null;
    }

    public static void DontDestroyOnLoad(Object target) {
      target.root.kept = true;
    }

    internal Object CloneShallow() {
      return (Object)MemberwiseClone();
    }
  }

  public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    internal bool activeSelf = true;
    internal bool kept;
    internal bool destroyed;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) {
      this.name = name;
      components.Add(new Transform { gameObject = this });
      Engine.objects.Add(this);
    }

    internal override GameObject root => this;
    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Switching on runs Awake only for scripts not yet awoken, and OnEnable is never called,
    /// unlike Unity, which calls OnEnable on every activation. Switching off calls OnDisable only
    /// on scripts that were awake and active beforehand.
    /// </summary>
    public void SetActive(bool value) {
      if (value == activeSelf) return;
      var before = Engine.Tree(this).Where(g => g.activeInHierarchy).ToList();
      activeSelf = value;
      if (value) {
        Engine.Awaken(this);
      } else {
        foreach (var g in before) {
          foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Engine.Call(b, "OnDisable");
        }
      }
    }

    public T AddComponent<T>() where T : Component, new() {
      var c = new T { gameObject = this };
      components.Add(c);
      if (activeInHierarchy) Engine.Awaken(this);
      return c;
    }

    public T GetComponent<T>() {
      return components.OfType<T>().FirstOrDefault();
    }

    public T[] GetComponents<T>() {
      return components.OfType<T>().ToArray();
    }

    public T GetComponentInChildren<T>(bool includeInactive) {
      return Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public static GameObject Find(string name) {
      return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    /// <summary>Calls the named method, with the given arguments converted to its parameters, on
    /// every script of this object that has it.</summary>
    public void SendMessage(string methodName, params object[] args) {
      var received = false;
      foreach (var c in components.ToList()) {
        var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
          .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        if (m == null) continue;
        received = true;
        var ps = m.GetParameters();
        // Unity's SendMessage passes at most one value and converts nothing. Here any number of
        // arguments may match, string arguments are converted to the parameter type with
        // Convert.ChangeType, and missing optional parameters take their defaults.
        var values = ps.Select((p, i) => i < args.Length ? (args[i] is string s && p.ParameterType != typeof(string) ? Convert.ChangeType(s, p.ParameterType) : args[i]) : p.DefaultValue).ToArray();
        Engine.Invoke(c, m, values);
      }
      if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
  }

  public class Component : Object {
    public GameObject gameObject;

    public override string name { get => gameObject.name; set => gameObject.name = value; }
    internal override GameObject root => gameObject;
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() {
      return gameObject.GetComponent<T>();
    }

    public T GetComponentInChildren<T>(bool includeInactive) {
      return gameObject.GetComponentInChildren<T>(includeInactive);
    }
  }

  public class MonoBehaviour : Component {
    internal bool awoken;
    internal bool started;

    public void StartCoroutine(IEnumerator routine) {
      var r = new Engine.Routine { owner = this, body = routine };
      Engine.routines.Add(r);
      Engine.Step(r);
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate) {
      Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, next = Engine.time + time, rate = repeatRate });
    }

    public void CancelInvoke() {
      Engine.timers.RemoveAll(t => t.owner == this);
    }
  }

  public class Transform : Component {
    private Transform _parent;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Quaternion rotation = new Quaternion(0, 0, 0, 1);

    public Transform parent {
      get => _parent;
      set {
        // Reparenting leaves localPosition unchanged, whereas Unity's parent setter keeps the
        // world position and changes the local one.
        _parent?.children.Remove(this);
        _parent = value;
        value?.children.Add(this);
      }
    }
  }

  public class WaitForSeconds {
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  /// <summary>The host's loop: the objects of the loaded scenes, the clock, and one frame at a time.</summary>
  public static class Engine {
    public const float frameTime = 1f / 30;
    public static float time;
    public static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Routine> routines = new List<Routine>();
    internal static readonly List<Timer> timers = new List<Timer>();
    private static bool loading;

    internal class Routine { public MonoBehaviour owner; public IEnumerator body; public object wait; public float until; }
    internal class Timer { public MonoBehaviour owner; public string method; public float next; public float rate; }

    public static IEnumerable<GameObject> Tree(GameObject g) {
      return new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
    }

    /// <summary>Builds a scene: Awake runs once every object of it is made, as when Unity loads one.</summary>
    public static void Load(Action build) {
      loading = true;
      try { build(); } finally { loading = false; }
      foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) Awaken(g);
    }

    internal static void Awaken(GameObject g) {
      if (loading || !g.activeInHierarchy) return;
      foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList()) {
        b.awoken = true;
        Call(b, "Awake");
      }
      foreach (var c in g.transform.children.ToList()) Awaken(c.gameObject);
    }

    internal static GameObject Clone(GameObject src, Dictionary<object, object> map, Transform parent) {
      var dst = new GameObject(src.name) { activeSelf = src.activeSelf };
      map[src] = dst;
      map[src.transform] = dst.transform;
      dst.transform.parent = parent;
      dst.transform.localPosition = src.transform.localPosition;
      dst.transform.localScale = src.transform.localScale;
      dst.transform.rotation = src.transform.rotation;
      foreach (var c in src.components.Skip(1)) {
        var copy = (Component)c.CloneShallow();
        if (copy is MonoBehaviour b) b.awoken = b.started = false;
        dst.components.Add(copy);
        map[c] = copy;
      }
      foreach (var child in src.transform.children.ToList()) Clone(child.gameObject, map, dst.transform);
      return dst;
    }

    /// <summary>Drops every object but those kept with DontDestroyOnLoad, and what they ran.</summary>
    internal static void Unload() {
      // Nothing dropped here gets OnDisable or OnDestroy, unlike a Unity scene unload.
      foreach (var g in objects.Where(g => !Top(g).kept).ToList()) {
        g.destroyed = true;
        objects.Remove(g);
      }
      routines.RemoveAll(r => r.owner.gameObject.destroyed);
      timers.RemoveAll(t => t.owner.gameObject.destroyed);
    }

    private static GameObject Top(GameObject g) {
      return g.transform.parent == null ? g : Top(g.transform.parent.gameObject);
    }

    internal static void Call(MonoBehaviour b, string method) {
      var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      if (m != null) Invoke(b, m, null);
    }

    internal static void Invoke(object target, MethodInfo m, object[] args) {
      try {
        m.Invoke(target, args);
      } catch (TargetInvocationException e) {
        Debug.LogError(e.InnerException);
      }
    }

    internal static void Step(Routine r) {
      bool more;
      try {
        more = r.body.MoveNext();
      } catch (Exception e) {
        Debug.LogError(e);
        more = false;
      }
      if (!more) {
        routines.Remove(r);
        return;
      }
      r.wait = r.body.Current;
      if (r.wait is WaitForSeconds w) r.until = time + w.seconds;
    }

    /// <summary>One frame: the clock moves on, then Start and Update, timers and coroutines run.</summary>
    public static void Frame() {
      time += frameTime;
      foreach (var b in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) {
        if (!b.started) {
          b.started = true;
          Call(b, "Start");
        }
        Call(b, "Update");
      }
      foreach (var t in timers.ToList()) {
        while (timers.Contains(t) && t.next <= time) {
          t.next += t.rate;
          Call(t.owner, t.method);
        }
      }
      // Coroutines keep running even when their owner is inactive, unlike Unity, which stops a
      // game object's coroutines when it is deactivated.
      foreach (var r in routines.ToList()) {
        var ready = r.wait is WWW www ? www.isDone : r.wait is WaitForSeconds ? time >= r.until : true;
        if (ready) Step(r);
      }
    }

    /// <summary>Runs frames until every coroutine (requests, short delays) has ended.</summary>
    public static void Settle() {
      Frame();
      for (int n = 0; routines.Count > 0 && n < 100000; n++) {
        var requests = routines.Select(r => r.wait).OfType<WWW>().Where(w => !w.isDone).Select(w => w.task).ToArray();
        if (requests.Length > 0) System.Threading.Tasks.Task.WaitAny(requests, 100);
        Frame();
      }
    }
  }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
  }

  public struct Vector4 {
    public float x, y, z, w;
    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      var half = angle * Math.PI / 360;
      var s = (float)Math.Sin(half);
      return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
  }

  public static class Mathf {
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    public static int Max(int a, int b) => Math.Max(a, b);
  }

  public static class PlayerPrefs {
    /// <summary>
    /// Values live only in memory for the run, unlike Unity's PlayerPrefs, which keep them on the
    /// device between runs. A missing key gives an empty string, as Unity's GetString does by
    /// default.
    /// </summary>
    private static readonly Dictionary<string, string> saved = new Dictionary<string, string>();
    public static void SetString(string key, string value) { saved[key] = value; }
    public static string GetString(string key) => saved.TryGetValue(key, out var v) ? v : string.Empty;
  }

  public enum ScreenOrientation { Portrait, LandscapeLeft }

  public static class Screen {
    /// <summary>
    /// The screen is a fixed 1080 by 1920 unless code assigns these fields, whereas Unity reports
    /// the device's real size.
    /// </summary>
    public static int width = 1080;
    public static int height = 1920;
    public static ScreenOrientation orientation = ScreenOrientation.Portrait;
  }

  /// <summary>The device's activity indicator, kept as a flag.</summary>
  public static class Handheld {
    public static bool activityIndicator;
    public static void StartActivityIndicator() { activityIndicator = true; }
    public static void StopActivityIndicator() { activityIndicator = false; }
  }

  public static class Debug {
    public static void LogError(object message) { Console.Error.WriteLine(message); }
  }
}

namespace UnityEngine.UI {
  public class Text : MonoBehaviour {
    public string text;
  }
}

namespace UnityEngine.SceneManagement {
  public static class SceneManager {
    /// <summary>The build settings: each scene's builder by build index, filled in by the host.</summary>
    public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();

    /// <summary>
    /// The scene is loaded at once, inside this call, whereas Unity's LoadScene finishes loading in
    /// the next frame.
    /// </summary>
    public static void LoadScene(int sceneBuildIndex) {
      Engine.Unload();
      Engine.Load(scenes[sceneBuildIndex]);
    }
  }
}
