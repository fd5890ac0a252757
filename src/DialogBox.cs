/*
 * A single confirm or cancel dialog. Awake stores the instance, Setup shows the text and keeps the
 * callback, and cfm or cxl hide the panel, then call it with true or false.
 */
using UnityEngine;

public class DialogBox : MonoBehaviour {
  public static DialogBox instance;
  public GameObject panel;
  public UILabel label;

  void Awake() {
    instance = this;
  }

  private System.Action<bool> callback;
  public void Setup(string _label, System.Action<bool> _callback) {
    this.callback = _callback;
    this.label.text = _label;
    this.panel.SetActive(true);
  }

  public void cfm() {
    this.panel.SetActive(false);
    this.callback(true);
  }

  public void cxl() {
    this.panel.SetActive(false);
    this.callback(false);
  }
}
