/*
 * Counts down once a second, starting one second after Start, and updates the label. At zero it
 * activates the webview object and stops repeating.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopSceneManager : MonoBehaviour {

    public GameObject webview;

    public Text countDownText;

    private int countDown = 10;

    void Start() {
        InvokeRepeating("Show", 1f, 1f);
    }

    void Show() {
        --countDown;

        countDownText.text = "Show web view in " + countDown + "s";

        if (countDown == 0) {
            webview.SetActive(true);

            CancelInvoke();
        }
    }

 
}
