using UnityEngine;

/// <summary>
/// The app's main object: the login, shared screen parts, and the screen now open.
/// </summary>
public class TorvezaMain : MonoBehaviour {
    public static TorvezaMain Instance;
    // Push registration ids sent at login; no push service is set up, so they stay empty.
    public static string gcm = string.Empty;
    public static string apn = string.Empty;

    public GameObject grey;
    public UILabel idLabel;
    public UniWebView webview;
    public NewTicket newTicket;
    public TicketList ticketList;
    public ContractDetails contractDetails;
    public ContractList contractList;
    public GameObject loginPanel;
    public UIInput idInput;
    public UIInput passInput;

    private MBehaviour opened;

    private void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Switches off the screen opened before and switches this one on.
    /// </summary>
    public static void OpenThis(MBehaviour screen) {
        if(Instance.opened!=null && Instance.opened!=screen)
            Instance.opened.SetActive(false);
        Instance.opened = screen;
        screen.SetActive(true);
    }

    public void Login() {
        Server.Login(idInput.value, passInput.value, OnLogin);
    }

    private void OnLogin(SimpleJSON.JSONClass res) {
        // Server has already taken the overlay off after an error.
        if(res["error"]!=null) {
            DialogBox.instance.Setup(TextLocalization.Language.text(res["error"]), OnDialogClosed);
            return;
        }
        Server.Query("clientData", OnClientData);
    }

    private void OnDialogClosed(bool confirmed) {
    }

    private void OnClientData(SimpleJSON.JSONClass res) {
        if(res["error"]==null) {
            MyInfo.contracts = res["Contracts"];
            MyInfo.reports = res["Reports"];
            MyInfo.tickets = res["Tickets"];
            MyInfo.jobs = res["Jobs"];
            MyInfo.followups = res["Followups"];
            MyInfo.cards = res["Cards"];
            loginPanel.SetActive(false);
            contractList.Setup();
        }
    }
}
