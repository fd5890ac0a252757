/*
 * Clicking opens the shared text dialog prefilled with the label's text, then stores the result
 * there.
 */
using UnityEngine;

public class RemarksField : MonoBehaviour {
    public UILabel myLabel;

    private void OnClick() {
        TextInput.instance.Setup(TextLocalization.Language.text("Remarks"), myLabel.text, OnTextInput);
    }

    private void OnTextInput(string txt) {
        myLabel.text = txt;
    }
}
