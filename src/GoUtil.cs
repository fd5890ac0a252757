using System;
using System.Collections;
using UnityEngine;

public class GoUtil : MonoBehaviour {
    private static GoUtil runner;

    /// <summary>
    /// Runs the action once, after the delay on the engine's clock.
    /// </summary>
    public static void Delay(Action action, float seconds, bool ignoreTimeScale) {
        if(runner==null) {
            var gameObject = new GameObject("GoUtil");
            DontDestroyOnLoad(gameObject);
            runner = gameObject.AddComponent<GoUtil>();
        }
        runner.StartCoroutine(Wait(action, seconds));
    }

    private static IEnumerator Wait(Action action, float seconds) {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
