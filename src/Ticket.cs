/*
 * Row in the ticket list. Row index 0 is a "new inquiry" row that shows subObj[1]. Any other row
 * shows subObj[0] with ticket index-1 from MyInfo.tickets. Pressing a row opens that ticket's
 * page, and NewInq opens the new-ticket form.
 */
using UnityEngine;

public class Ticket : MBehaviour {
    private int idx;
    public UILabel TicketID;
    public UILabel Type;
    public UILabel UpdateTime;
    public UILabel StaffName;
    public UILabel Status;
    public GameObject[] subObj = new GameObject[2];

    public void Setup(int _idx) {
        // Shifted by one so row 0 can be the new-inquiry row. For example, Setup(3) shows
        // tickets[2].
        idx = _idx-1;
        if(idx<0) {
            subObj[0].SetActive(false);
            subObj[1].SetActive(true);
            SetActive(true);
            return;
        }

        subObj[0].SetActive(true);
        subObj[1].SetActive(false);
        SimpleJSON.JSONNode j = MyInfo.tickets[idx];

        TicketID.text = j["TicketID"];
        Type.text = EnumInfo.QnaType[(string)j["Type"]];
        // Keeps the first 16 characters of the update time.
        UpdateTime.text = ((string)j["UpdateTime"]).Substring(0, 16);
        // A literal "null" string from the server is shown as blank.
        if((string)j["StaffName"]=="null")
            StaffName.text = string.Empty;
        else
            StaffName.text = j["StaffName"];

        int status =j["Status"].AsInt;
        // A status of 0 shows pending, 4 shows resolved, and any other value shows processing.
        if(status==0) {
            Status.text = TextLocalization.Language.text("pending");
        } else if(status==4) {
            Status.text = TextLocalization.Language.text("resolved");
        } else {
            Status.text = TextLocalization.Language.text("processing");
        }

        SetActive(true);
    }

    public void OnButton() {
        SimpleJSON.JSONNode j = MyInfo.tickets[idx];

        TorvezaMain.Instance.webview.Load(Server.server+"ticket.php?token="+MyInfo.token+"&ID="+(string)j["TicketID"]);
    }

    public void NewInq() {
        TorvezaMain.Instance.newTicket.Setup();
    }
}
