using UnityEngine;

/// <summary>
/// The app's main object: shared screen parts, and the screen now open.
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
}
