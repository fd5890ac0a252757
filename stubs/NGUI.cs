// Small working replacement of the NGUI widgets that the app's screens use (outside code that is
// not here): labels, inputs, popup lists, tables, clipped panels, scroll bars and textures.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class UILabel : MonoBehaviour {
  public string text;
}

public class UIInput : MonoBehaviour {
  public string value;
  public bool isSelected;

  public string text { get => value; set => this.value = value; }
}

public class UITable : MonoBehaviour {
  public bool repositionNow;
}

public class UIPanel : MonoBehaviour {
  public Vector4 baseClipRegion;
  public Vector2 clipOffset;
}

public class UIScrollBar : MonoBehaviour {
  public float value;
}

public class UITexture : MonoBehaviour {
  public Texture mainTexture;
  public bool fixedAspect;
}

/// <summary>Picking an item sets value, shows it in the label that the popup belongs to (on its
/// object or above it) and runs onChange.</summary>
public class UIPopupList : MonoBehaviour {
  public List<string> items = new List<string>();
  public List<EventDelegate> onChange = new List<EventDelegate>();
  private string _value;

  public void Clear() {
    items.Clear();
  }

  public void AddItem(string text) {
    items.Add(text);
  }

  public string value {
    get => _value;
    set {
      _value = value;
      for (var t = transform; t != null; t = t.parent) {
        var label = t.gameObject.GetComponent<UILabel>();
        if (label != null) {
          label.text = value;
          break;
        }
      }
      foreach (var d in onChange.ToList()) d.Execute(value);
    }
  }
}

public class EventDelegate {
  private readonly MonoBehaviour target;
  private readonly string methodName;

  public EventDelegate(MonoBehaviour target, string methodName) {
    this.target = target;
    this.methodName = methodName;
  }

  public static void Add(List<EventDelegate> list, EventDelegate del) {
    list.Add(del);
  }

  internal void Execute(string value) {
    var m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
  }
}
