/*
 * Declares an empty camera class and a result holding success plus texture.
 */
using UnityEngine;

internal class DeviceCamera {
}

public struct CamResult
 {
    public bool success;
    public Texture2D pic;
 }
