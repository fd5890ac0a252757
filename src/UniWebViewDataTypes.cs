/*
 * Defines data passed to and from the web view: edge insets compared field by field, and a
 * URL-style message parsed into scheme, path and decoded query arguments.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class UniWebViewEdgeInsets {

    public int top;

    public int left;

    public int bottom;

    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    public override int GetHashCode() {
        // The hash is the sum of the fields, so different insets with the same total collide, but
        // equal insets always hash alike.
        return (top + left + bottom + right).GetHashCode();
    }

    public override bool Equals(object obj) {
        // The exact type check means an instance of a subclass never equals a base instance.
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }
        UniWebViewEdgeInsets insets = (UniWebViewEdgeInsets)obj;
        return (top == insets.top &&
                left == insets.left &&
                bottom == insets.bottom &&
                right == insets.right);
    }

    public static bool operator ==(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
        // A null left side is handled here, and a null right side reaches Equals, which returns
        // false.
        if (ReferenceEquals(inset1, null)) {
            return ReferenceEquals(inset2, null);
        }
        return inset1.Equals(inset2);
    }

    public static bool operator !=(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
        return !(inset1 == inset2);
    }
}

public struct UniWebViewMessage {

    public string rawMessage {
        get;
        private set;
    }

    public string scheme {
        get;
        private set;
    }

    public string path {
        get;
        private set;
    }

    public Dictionary<string, string> args {
        get;
        private set;
    }

    public UniWebViewMessage(string rawMessage) : this() {
        this.rawMessage = rawMessage;

        var r1 = rawMessage.Split(new string[] { "://" }, System.StringSplitOptions.None);

        if (r1.Length >= 2) {
            scheme = r1[0];

            string detail = string.Empty;
            // The remaining pieces are rejoined, so a later "://" inside the path or query
            // survives.
            for (int i = 1; i < r1.Length; i++) {
                detail += (i > 1 ? "://" : string.Empty) + r1[i];
            }

            // Only the first two pieces are used, so any text after a second '?' is dropped.
            var r2 = detail.Split('?');

            path = r2[0].TrimEnd('/');
            args = new Dictionary<string, string>();
            if (r2.Length > 1) {
                var queryString = r2[1];
                var r3 = queryString.Split('&');
                foreach (var keyValue in r3) {
                    // Pairs without '=' are skipped and duplicate keys keep the last value. A
                    // value is cut at its next '=', so "a=b=c" stores "b".
                    var x = keyValue.Split('=');
                    if (x.Length > 1) {
                        args[x[0]] = WWW.UnEscapeURL(x[1]);
                    }
                }
            }
        } else {
            // On this path, scheme, path and args stay null.
            UnityEngine.Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
        }
    }
}
