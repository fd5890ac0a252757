using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public delegate void GenericCallback<T>(T value);

/// <summary>
/// These lookup nodes start as null until something assigns them.
/// </summary>
public static class EnumInfo {
    public static JSONNode Service;
    public static JSONNode PaymentTerm;
    public static JSONNode PaymentMethod;
    public static JSONNode QnaType;
    public static JSONNode QnaSubType;
}
