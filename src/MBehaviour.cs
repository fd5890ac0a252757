using UnityEngine;

/// <summary>
/// Base of every screen and list row.
/// </summary>
public class MBehaviour : MonoBehaviour {
    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }
}
