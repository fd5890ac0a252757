/*
 * Sends every request to the backend. The instance property lazily creates one persistent
 * component whose coroutines post WWWForm requests to server + name + ".php". Login sends
 * credentials; on success it fills MyInfo and EnumInfo and sets LoggedIn. Every Query overload
 * checks LoggedIn first and adds the token to the post. Each overload shows the grey overlay while
 * it waits and passes either the parsed JSON reply or a canned error to its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Server : MonoBehaviour {
	/// <summary>
	/// Canned replies given to callbacks in place of a server answer. Each holds only an "error"
	/// key, and the same objects are reused for every failure.
	/// </summary>
	private struct ERR {
		public static SimpleJSON.JSONClass HTTP = new SimpleJSON.JSONClass();
		public static SimpleJSON.JSONClass LOGIN = new SimpleJSON.JSONClass();
		static ERR() {
			HTTP["error"] = "httpErr";
			LOGIN["error"] = "loginErr";
		}
	}
	private static Server _instance;
    public static bool LoggedIn;

	/// <summary>
	/// Every endpoint is this base plus the function name plus ".php", for example server +
	/// "login.php".
	/// </summary>
	public static string server = "https://app.client-portal.example:8080/client/";

    /// <summary>
    /// Created on first use.
    /// </summary>
    public static Server instance {
        get {
            if(toInit) {
                // DontDestroyOnLoad keeps the object, and any request in progress, alive across
                // scene loads.
                GameObject gameObject = new GameObject();
                _instance = gameObject.AddComponent<Server>();
                gameObject.name = "TORVEZA Server";
                DontDestroyOnLoad(gameObject);
                toInit = false;
            }
            return _instance;
        }
    }
    /// <summary>
    /// Tracked apart from _instance, so the GameObject is created only once.
    /// </summary>
    private static bool toInit = true;

    public static void Login(string id, string pass, Action<SimpleJSON.JSONClass> callback) {
        instance.StartCoroutine(instance.loginWWW(id, pass, callback));
    }

    private IEnumerator loginWWW(string id, string pass, Action<SimpleJSON.JSONClass> callback) {
        TorvezaMain.Instance.grey.SetActive(true);
        
        var form = new WWWForm();
        form.AddField("id", id);
        form.AddField("pass", pass);
        form.AddField("gcm", TorvezaMain.gcm);
        form.AddField("apn", TorvezaMain.apn);
        var req = new WWW(server+"login.php", form);

        yield return req;

        // On a network error the callback gets ERR.HTTP, and the reply body is not parsed.
        if(req.error!=null) {
            callback(ERR.HTTP);
            TorvezaMain.Instance.grey.SetActive(false);
            yield break;
        }

        // The reply must parse as a JSON object, or the cast fails.
        var res = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(req.text);
        // Only an error-free reply fills the session, stores the credentials through
        // GameSecurity.postData.Encrypt and sets LoggedIn. The overlay stays on when the callback
        // runs after a successful login.
        if(res["error"]==null) {
            MyInfo.id = res["id"];
            MyInfo.token = res["token"];
            EnumInfo.Service = res["service"];
            EnumInfo.PaymentTerm = res["PaymentTerm"];
            EnumInfo.PaymentMethod = res["PaymentMethod"];
            EnumInfo.QnaType = res["QnaType"];
            EnumInfo.QnaSubType = res["QnaSubType"];
            PlayerPrefs.SetString("id", GameSecurity.postData.Encrypt(id));
            PlayerPrefs.SetString("pass", GameSecurity.postData.Encrypt(pass));

            LoggedIn = true;
        } else {
            TorvezaMain.Instance.grey.SetActive(false);
        }
        callback(res);
    }

    public static void Query(string function, Action<SimpleJSON.JSONClass> callback) {
        // Before login, the callback gets ERR.LOGIN at once and no request is made. The other
        // overloads do the same.
        if(!LoggedIn) {
            callback(ERR.LOGIN);
            return;
        }
        instance.StartCoroutine(instance.queryWWW(function, callback));
    }

    public static void Query(string function, Dictionary<string, string> postData, Action<SimpleJSON.JSONClass> callback) {
        if(!LoggedIn) {
            callback(ERR.LOGIN);
            return;
        }
        instance.StartCoroutine(instance.queryWWW(function, postData, callback));
    }

    public static void Query(string function, Dictionary<string, string> postData, Texture2D sig, Texture2D[] pics, Action<SimpleJSON.JSONClass> callback) {
        if(!LoggedIn) {
            callback(ERR.LOGIN);
            return;
        }
        instance.StartCoroutine(instance.queryWWW(function, postData, sig, pics, callback));
    }

    public static void Query(string function, Dictionary<string, string> postData, Texture2D sig, Texture2D[] pics, List<KeyValuePair<string, Texture2D>> bpics, Action<SimpleJSON.JSONClass> callback) {
        if(!LoggedIn) {
            callback(ERR.LOGIN);
            return;
        }
        instance.StartCoroutine(instance.queryWWW(function, postData, sig, pics, bpics, callback));
    }

    private IEnumerator queryWWW(string function, Action<SimpleJSON.JSONClass> callback) {
        TorvezaMain.Instance.grey.SetActive(true);
        Handheld.StartActivityIndicator();

        var form = new WWWForm();
        // The token from login goes with every query so the server can tie the query to the
        // session.
        form.AddField("token", MyInfo.token);
        var req = new WWW(server+function+".php", form);

        yield return req;

        // On a network error the overlay and activity indicator are cleared after the callback.
        if(req.error!=null) {
            callback(ERR.HTTP);
            TorvezaMain.Instance.grey.SetActive(false);
            Handheld.StopActivityIndicator();
            yield break;
        }

        var res = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(req.text);

        callback(res);
        TorvezaMain.Instance.grey.SetActive(false);
        Handheld.StopActivityIndicator();
    }

    private IEnumerator queryWWW(string function, Dictionary<string, string> postData, Action<SimpleJSON.JSONClass> callback) {
        TorvezaMain.Instance.grey.SetActive(true);
        Handheld.StartActivityIndicator();

        var form = new WWWForm();
        form.AddField("token", MyInfo.token);
        // postData must not be null. Here values are added as they are, unlike the file-upload
        // overloads.
        foreach(KeyValuePair<string, string> p in postData)
            form.AddField(p.Key, p.Value);
        var req = new WWW(server+function+".php", form);

        yield return req;

        if(req.error!=null) {
            callback(ERR.HTTP);
            TorvezaMain.Instance.grey.SetActive(false);
            Handheld.StopActivityIndicator();
            yield break;
        }

        var res = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(req.text);

        callback(res);
        TorvezaMain.Instance.grey.SetActive(false);
        Handheld.StopActivityIndicator();
    }

    private IEnumerator queryWWW(string function, Dictionary<string, string> postData, Texture2D sig, Texture2D[] pics, Action<SimpleJSON.JSONClass> callback) {
        TorvezaMain.Instance.grey.SetActive(true);
        Handheld.StartActivityIndicator();

        WWWForm form = new WWWForm();
        form.AddField("token", MyInfo.token);
        foreach(KeyValuePair<string, string> p in postData)
            form.AddField(p.Key, p.Value==null? string.Empty : p.Value);

        // Counts the signature plus the pictures, so two pictures give 3.
        form.AddField("fileCount", pics.Length+1);
        // The signature goes under "sig". The pictures go under "files[]" named 1.jpg, 2.jpg and
        // so on, all encoded as JPEG.
        form.AddBinaryData("sig", sig.EncodeToJPG(), "sig.jpg", "image/jpg");
        for(int a=0; a<pics.Length; a++)
            form.AddBinaryData("files[]", pics[a].EncodeToJPG(), (a+1)+".jpg", "image/jpg");

        var req = new WWW(server+function+".php", form);

        yield return req;

        if(req.error!=null) {
            callback(ERR.HTTP);
            TorvezaMain.Instance.grey.SetActive(false);
            Handheld.StopActivityIndicator();
            yield break;
        }

        var res = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(req.text);

        callback(res);
        TorvezaMain.Instance.grey.SetActive(false);
        Handheld.StopActivityIndicator();
    }

    private IEnumerator queryWWW(string function, Dictionary<string, string> postData, Texture2D sig, Texture2D[] pics, List<KeyValuePair<string, Texture2D>> bpics, Action<SimpleJSON.JSONClass> callback) {
        TorvezaMain.Instance.grey.SetActive(true); Handheld.StartActivityIndicator();

        var form = new WWWForm();
        form.AddField("token", MyInfo.token);
        foreach(KeyValuePair<string, string> p in postData)
            form.AddField(p.Key, p.Value==null? string.Empty : p.Value);

        // The extra pictures are counted too. For example, 2 pictures and 1 extra picture give 4.
        form.AddField("fileCount", pics.Length+bpics.Count+1);
        form.AddBinaryData("sig", sig.EncodeToJPG(), "sig.jpg", "image/jpg");
        for(int a=0; a<pics.Length; a++)
            form.AddBinaryData("files[]", pics[a].EncodeToJPG(), (a+1)+".jpg", "image/jpg");
        foreach(KeyValuePair<string, Texture2D> bp in bpics)
            form.AddBinaryData("files[]", bp.Value.EncodeToJPG(), "b"+bp.Key+".jpg", "image/jpg");

        var req = new WWW(server+function+".php", form);

        yield return req;

        if(req.error!=null) {
            callback(ERR.HTTP);
            TorvezaMain.Instance.grey.SetActive(false); Handheld.StopActivityIndicator();
            yield break;
        }

        var res = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(req.text);

        callback(res);
        TorvezaMain.Instance.grey.SetActive(false); Handheld.StopActivityIndicator();
    }
}
