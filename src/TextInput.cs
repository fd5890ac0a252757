/*
 * One shared text-entry dialog. Setup stores a callback and shows the panel. cfm hides the panel
 * and passes the entered value on, while cxl hides it without calling back.
 */
using System;
using UnityEngine;

public class TextInput : MBehaviour {
    public static TextInput instance;

    public GameObject panel;
    public UILabel label;
    public UIInput input;

    /// <summary>
    /// Only the latest Setup's callback is kept, so a second Setup replaces the first caller.
    /// </summary>
    private Action<string> callback;

    private void Awake() {
        instance = this;
    }

    public void Setup(string _label, string _default, Action<string> _callback) {
        callback = _callback;
        label.text = _label;
        input.value = _default;
        panel.SetActive(true);
        input.isSelected = true;
    }

    public void cfm() {
        panel.SetActive(false);
        callback(input.value);
    }

    public void cxl() {
        panel.SetActive(false);
    }
}
