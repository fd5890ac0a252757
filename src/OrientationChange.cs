/*
 * Switches the screen to landscape-left when the selection flag is true and back to portrait
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
public class OrientationChange : MonoBehaviour {
    private void OnSelect(bool selected) {
        if (selected) {
            Screen.orientation = UnityEngine.ScreenOrientation.LandscapeLeft;
        }
        else {
            Screen.orientation = UnityEngine.ScreenOrientation.Portrait;
        }
    }
}
