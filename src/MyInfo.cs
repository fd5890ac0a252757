/*
 * Holds the logged-in session's state in static fields that login and data-reload responses fill
 * in and screens read. Setting id also copies it into the main screen's id label once that screen
 * exists.
 */
using SimpleJSON;
using UnityEngine;

public static class MyInfo {
	public static string name;
	public static string token;
	public static SimpleJSON.JSONNode jobs;
	public static SimpleJSON.JSONNode followups;
	public static SimpleJSON.JSONNode cards;
	public static SimpleJSON.JSONNode reports;
	public static SimpleJSON.JSONNode contracts;
	public static SimpleJSON.JSONNode tickets;

	private static string _id;
	public static string id {
		get { return _id; }
		set {
			_id = value;
			if(TorvezaMain.Instance!=null) {
				TorvezaMain.Instance.idLabel.text = _id;
			}
		}
	}
}
