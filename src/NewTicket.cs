/*
 * Builds a new support ticket step by step: choose a type, then a subtype if the type has any,
 * then read a canned answer or type a question. OnTypeSelect and OnSubTypeSelect show or hide the
 * fields for each step and set ansON. When ansON is set, the first button press only reveals the
 * question field. Submitting posts the type, subtype and question. A reply with an id triggers a
 * reload of client data, which refreshes the ticket list and opens the new ticket's page.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewTicket : MBehaviour {
    public UILabel QnaType;
    public UILabel QnaSubType;
    public UILabel Ans;
    public UIInput Questn;
    public UILabel button;
    private UIPopupList QnaTypeList;
    private UIPopupList QnaSubTypeList;

    public UITable myTable;

    /// <summary>
    /// Maps each displayed type name to its 1-based key as a string, so the first name in
    /// EnumInfo.QnaType maps to "1".
    /// </summary>
    private Dictionary<string, string> typeDict = new Dictionary<string, string>();
    /// <summary>
    /// Maps each subtype name to its index in EnumInfo.QnaSubType[type]. Index 0 is never listed,
    /// so a stored index is always 1 or more.
    /// </summary>
    private Dictionary<string, int> subTypeDict = new Dictionary<string, int>();
    private string type;
    private int subtype;
    /// <summary>
    /// True while a canned answer is on screen. The next button press then opens the question field
    /// instead of sending anything.
    /// </summary>
    private bool ansON = false;
    private bool toInit = true;

    private string newTicketID;

    public void Setup() {
        // The popup lists are looked up only on the first Setup, and the lookup includes inactive
        // children.
        if(toInit) {
            toInit = false;
            QnaTypeList = QnaType.GetComponentInChildren<UIPopupList>(true);
            QnaSubTypeList = QnaSubType.GetComponentInChildren<UIPopupList>(true);
        }
        TorvezaMain.OpenThis(this);

        QnaType.gameObject.SetActive(true);
        QnaSubType.gameObject.SetActive(false);
        Ans.gameObject.SetActive(false);
        Questn.gameObject.SetActive(false);
        button.gameObject.SetActive(false);

        QnaType.text = string.Empty;
        QnaSubType.text = string.Empty;
        Ans.text = string.Empty;
        Questn.text = string.Empty;

        QnaTypeList.Clear();
        typeDict.Clear();
        for(int a=0; a<EnumInfo.QnaType.Count; a++) {
            QnaTypeList.AddItem(EnumInfo.QnaType[a]);
            // Dictionary.Add throws if EnumInfo.QnaType holds the same name twice.
            typeDict.Add(EnumInfo.QnaType[a], (a+1).ToString());
        }
        GoUtil.Delay(TurnOn, 0.1f, true);
    }

    /// <summary>
    /// Shows the table again after OnDisable hid it.
    /// </summary>
    private void TurnOn() {
        myTable.gameObject.SetActive(true);
    }

    public void OnButton() {
        if(ansON) {
            ansON = false;
            Questn.gameObject.SetActive(true);
            Questn.text = string.Empty;
            button.text = TextLocalization.Language.text("Submit");
            myTable.repositionNow = true;
        } else if(Questn.value != string.Empty) {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("EnqType", type);
            d.Add("SubType", subtype.ToString());
            d.Add("Questn", Questn.value);
            Server.Query("sendTicket", d, OnTicketSent);
        }
    }

    private void OnTicketSent(SimpleJSON.JSONClass result) {
        // Only a reply that has an id goes on to the reload. The id is kept for the ticket page
        // that opens after the reload.
        if(result["id"]!=null) {
            newTicketID = result["id"];
            Server.Query("clientData", OnJobLoaded);
        }
    }

    private void OnJobLoaded(SimpleJSON.JSONClass res) {
        Handheld.StopActivityIndicator();
        // On success, the contracts, reports and tickets are replaced before the ticket list is
        // rebuilt, so the list shows the new ticket.
        if(res["error"]==null) {
            MyInfo.contracts = res["Contracts"];
            MyInfo.reports = res["Reports"];
            MyInfo.tickets = res["Tickets"];
            TorvezaMain.Instance.ticketList.Setup();

            TorvezaMain.Instance.webview.Load(Server.server+"ticket.php?token="+MyInfo.token+"&ID="+newTicketID);
        }
    }

    private void OnDisable() {
        myTable.gameObject.SetActive(false);
        myTable.repositionNow = true;
    }

    public void OnTypeSelect() {
        // QnaType.text must be one of the names added in Setup; any other text makes the lookup
        // throw.
        type = typeDict[QnaType.text];
        subtype = 0;
        // A count of 1 means only entry 0 exists. Entry 0 is never offered, so the form goes
        // straight to the question with subtype 0.
        if(EnumInfo.QnaSubType[type].Count==1) {
            QnaSubType.gameObject.SetActive(false);
            Ans.gameObject.SetActive(false);
            Questn.gameObject.SetActive(true);
            button.gameObject.SetActive(true);

            ansON = false;
            Questn.text = string.Empty;
            button.text = TextLocalization.Language.text("Submit");
            myTable.repositionNow = true;
        } else {
            QnaSubType.gameObject.SetActive(true);
            Ans.gameObject.SetActive(false);
            Questn.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            myTable.repositionNow = true;

            QnaSubTypeList.Clear();
            subTypeDict.Clear();
            // Starts at 1, so entry 0 is left out. For example, a count of 3 lists entries 1 and
            // 2.
            for(int a=1; a<EnumInfo.QnaSubType[type].Count; a++) {
                QnaSubTypeList.AddItem(EnumInfo.QnaSubType[type][a]["Name"]);
                subTypeDict.Add(EnumInfo.QnaSubType[type][a]["Name"], a);
            }
        }
    }

    public void OnSubTypeSelect() {
        subtype = subTypeDict[QnaSubType.text];
        // A subtype with no "Ans" goes straight to the question. Otherwise the answer is shown,
        // the button reads ContInq, and ansON makes the next press reveal the question.
        if(EnumInfo.QnaSubType[type][subtype]["Ans"]==null) {
            Ans.gameObject.SetActive(false);
            Questn.gameObject.SetActive(true);
            button.gameObject.SetActive(true);

            ansON = false;
            Questn.text = string.Empty;
            button.text = TextLocalization.Language.text("Submit");
            myTable.repositionNow = true;
        } else {
            Ans.gameObject.SetActive(true);
            Questn.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            ansON = true;
            Ans.text = EnumInfo.QnaSubType[type][subtype]["Ans"];
            button.text = TextLocalization.Language.text("ContInq");
            myTable.repositionNow = true;
        }
    }
}
