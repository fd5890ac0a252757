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

/// <summary>
/// Service types as the server numbers them; 0 is a follow-up order.
/// </summary>
public enum ServiceType {
    PCO = 1,
    Pest = 2,
    Hygiene = 3,
}

/// <summary>
/// WeekCycle is a mask of weeks of the month; Var means DayCycle holds days of the month instead.
/// </summary>
public enum ContractWeekCycle {
    Var = 0,
}
