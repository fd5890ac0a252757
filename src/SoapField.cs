/*
 * Popup field that, when the one literal item compared in OnSelectionChange is chosen, opens the
 * shared text dialog titled with the localized fieldName and writes the entered text into myLabel.
 */
using UnityEngine;

public class SoapField : MonoBehaviour {
	public UILabel myLabel;
	public string fieldName;

	private UIPopupList popup;

	private void Awake() {
		popup = GetComponent<UIPopupList>();
		EventDelegate.Add(popup.onChange, new EventDelegate(this, "OnSelectionChange"));
	}

	private void OnSelectionChange(string selectedItem) {
		if(popup.value=="其他...") {
			TextInput.instance.Setup(TextLocalization.Language.text(fieldName), string.Empty, OnTextInput);
		}
	}

	private void OnTextInput(string txt) {
		myLabel.text = txt;
	}
}
