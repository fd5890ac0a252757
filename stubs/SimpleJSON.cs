// Small working replacement of the SimpleJSON library (outside code that is not here): parsing and
// writing JSON; a key or index that is not there reads as a node that is == null.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON {
  /// <summary>The base node is also what a missing key or index reads as.</summary>
  public class JSONNode {
    internal static readonly JSONNode missing = new JSONNode();

    /// <summary>
    /// Reading a missing key gives the shared missing node, and any write to that node is dropped.
    /// SimpleJSON's lazy node for a missing key adds the key to its parent once it is assigned, so
    /// a chained write such as node["a"]["b"] = x stores something there but nothing here.
    /// </summary>
    public virtual JSONNode this[string key] { get => missing; set { } }
    public virtual JSONNode this[int index] => missing;
    public virtual int Count => 0;
    public virtual string Value => null;

    public int AsInt => int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : (int)AsFloat;
    public float AsFloat => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0;

    public override string ToString() => string.Empty;

    public static implicit operator string(JSONNode d) => d?.Value;
    public static implicit operator JSONNode(string s) => new JSONData(s, true);
    public static bool operator ==(JSONNode a, object b) => b is null ? a is null || a.GetType() == typeof(JSONNode) : ReferenceEquals(a, b);
    public static bool operator !=(JSONNode a, object b) => !(a == b);

    public static JSONNode Parse(string aJSON) {
      int i = 0;
      return ParseValue(aJSON, ref i);
    }

    private static void SkipSpace(string s, ref int i) {
      while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
    }

    private static JSONNode ParseValue(string s, ref int i) {
      SkipSpace(s, ref i);
      if (s[i] == '{') {
        var o = new JSONClass();
        for (i++, SkipSpace(s, ref i); s[i] != '}'; SkipSpace(s, ref i)) {
          SkipSpace(s, ref i);
          var key = ParseString(s, ref i);
          SkipSpace(s, ref i);
          i++;
          o[key] = ParseValue(s, ref i);
          SkipSpace(s, ref i);
          if (s[i] == ',') i++;
        }
        i++;
        return o;
      }
      if (s[i] == '[') {
        var a = new JSONArray();
        for (i++, SkipSpace(s, ref i); s[i] != ']'; SkipSpace(s, ref i)) {
          a.list.Add(ParseValue(s, ref i));
          SkipSpace(s, ref i);
          if (s[i] == ',') i++;
        }
        i++;
        return a;
      }
      if (s[i] == '"') return new JSONData(ParseString(s, ref i), true);
      int start = i;
      while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
      return new JSONData(s.Substring(start, i - start), false);
    }

    private static string ParseString(string s, ref int i) {
      var sb = new StringBuilder();
      for (i++; s[i] != '"'; i++) {
        if (s[i] != '\\') {
          sb.Append(s[i]);
          continue;
        }
        var c = s[++i];
        if (c == 'u') {
          sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber));
          i += 4;
        } else {
          sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c == 'b' ? '\b' : c == 'f' ? '\f' : c);
        }
      }
      i++;
      return sb.ToString();
    }

    internal static string Quote(string s) {
      var sb = new StringBuilder("\"");
      foreach (var c in s) {
        sb.Append(c == '"' ? "\\\"" : c == '\\' ? "\\\\" : c == '\n' ? "\\n" : c == '\r' ? "\\r" : c == '\t' ? "\\t" : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
      }
      return sb.Append('"').ToString();
    }
  }

  /// <summary>A string, or a number, true, false or null kept as its text.</summary>
  public class JSONData : JSONNode {
    private readonly string value;
    private readonly bool quoted;

    public JSONData(string value, bool quoted) {
      this.value = value;
      this.quoted = quoted;
    }

    public override string Value => value;
    public override string ToString() => quoted ? Quote(value) : value;
  }

  public class JSONArray : JSONNode {
    internal readonly List<JSONNode> list = new List<JSONNode>();

    public override JSONNode this[int index] => index >= 0 && index < list.Count ? list[index] : missing;
    public override int Count => list.Count;
    public override string Value => string.Empty;
    public override string ToString() => "[" + string.Join(",", list) + "]";
  }

  /// <summary>An object; its keys keep their order, so it reads by position too.</summary>
  public class JSONClass : JSONNode {
    private readonly List<KeyValuePair<string, JSONNode>> pairs = new List<KeyValuePair<string, JSONNode>>();

    public override JSONNode this[string key] {
      get => pairs.FirstOrDefault(p => p.Key == key).Value ?? missing;
      set {
        var i = pairs.FindIndex(p => p.Key == key);
        var pair = new KeyValuePair<string, JSONNode>(key, value);
        if (i < 0) pairs.Add(pair); else pairs[i] = pair;
      }
    }

    public override JSONNode this[int index] => index >= 0 && index < pairs.Count ? pairs[index].Value : missing;
    public override int Count => pairs.Count;
    public override string Value => string.Empty;
    public override string ToString() => "{" + string.Join(",", pairs.Select(p => Quote(p.Key) + ":" + p.Value.ToString())) + "}";
  }
}
