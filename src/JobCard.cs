/*
 * Writes each entry of the given JSON node on its own line in one label, then shows it.
 */
using UnityEngine;
using SimpleJSON;

public class JobCard : MBehaviour {
  public UILabel label;

  public void Setup(JSONNode cards) {
    TorvezaMain.OpenThis(this);

    string s = string.Empty;
    for (int i = 0; i < cards.Count; ++ i) {
      s += cards[i].ToString() + "\n";
    }
    label.text = s;
    gameObject.SetActive(true);
  }
}
