// Unity's part that is not written as files: the scenes of the build, made in code. Awake runs
// once a whole scene is made, so the fields are wired first, as a scene file would have them.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each builder only creates objects and wires fields. Objects made with active false get no Awake
/// until something switches them on, because Engine.Awaken skips objects that are not active in the
/// hierarchy.
/// </summary>
public static class Scenes {
  /// <summary>The build settings: 0 the app, 1 and 2 the web view samples.</summary>
  public static void Register() {
    // SceneManager.LoadScene reads this dictionary by indexer, so loading an index with no builder
    // throws. Program loads index 0 unless it is given another number.
    SceneManager.scenes[0] = App;
    SceneManager.scenes[1] = Top;
    SceneManager.scenes[2] = LocalHTML;
  }

  /// <summary>
  /// A null parent makes a root object. Switching a fresh object off during a load raises no
  /// OnDisable, because none of its scripts has been awoken yet.
  /// </summary>
  static GameObject Make(string name, Component parent = null, bool active = true) {
    var g = new GameObject(name);
    g.transform.parent = parent == null ? null : parent.transform;
    g.SetActive(active);
    return g;
  }

  /// <summary>
  /// While a scene is loading, AddComponent does not awaken the new script; Engine.Load awakens it
  /// once the builder returns.
  /// </summary>
  static T Add<T>(string name, Component parent = null, bool active = true) where T : Component, new() {
    return Make(name, parent, active).AddComponent<T>();
  }

  static UILabel Label(string name, Component parent, string text = "") {
    var label = Add<UILabel>(name, parent);
    label.text = text;
    return label;
  }

  /// <summary>Makes a child, named after the field, for each widget field still empty.</summary>
  static void Fill(Component owner, Component under) {
    // Only public instance fields of type UILabel or UIInput count. A field the builder has
    // already set is left as it is, so special widgets must be wired before Fill runs.
    foreach (var f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
      if (f.GetValue(owner) == null && (f.FieldType == typeof(UILabel) || f.FieldType == typeof(UIInput))) {
        // The field type is known only at run time, so the generic AddComponent is closed over it
        // by reflection. The new child sits under the given parent, which need not be the owner.
        var widget = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(f.FieldType).Invoke(Make(f.Name, under), null);
        f.SetValue(owner, widget);
      }
    }
  }

  /// <summary>A list screen: a clipped panel of 1000 high that holds the template row, and a scroll bar.</summary>
  static R List<R>(Component list, string rowName, out UIPanel panel, out UIScrollBar scrollBar) where R : Component, new() {
    // Names come from the row name: ContractRow gives ContractPanel and ContractScrollBar, both
    // under the list's own object.
    panel = Add<UIPanel>(rowName.Replace("Row", "Panel"), list);
    // The clip region is 1080 wide, the same as Screen.width in this engine, and 1000 high.
    panel.baseClipRegion = new Vector4(0, 0, 1080, 1000);
    scrollBar = Add<UIScrollBar>(rowName.Replace("Row", "ScrollBar"), list);
    // The template row hangs under the panel, so moving the panel moves the row with it.
    return Add<R>(rowName, panel);
  }

  static void Extras(Component under, out UILabel extra1, out UILabel extra2, out UILabel extra3) {
    // Extra2 and Extra3 hang under Extra1, so switching Extra1 off hides all three, since
    // activeInHierarchy follows the parent.
    extra1 = Label("Extra1", under);
    extra2 = Label("Extra2", extra1);
    extra3 = Label("Extra3", extra1);
  }

  public static void App() {
    // Main is an active root, so its Awake, which sets TorvezaMain.Instance, runs at the end of
    // the load. The screens made below are inactive roots that wake only when they are switched
    // on.
    var main = Add<TorvezaMain>("Main");
    main.grey = Make("Grey", main, false);
    main.idLabel = Label("IdLabel", main);
    main.webview = Add<UniWebView>("WebView", main);
    main.loginPanel = Make("Login", main);
    main.idInput = Add<UIInput>("Id", main.loginPanel.transform);
    main.passInput = Add<UIInput>("Password", main.loginPanel.transform);

    var contracts = main.contractList = Add<ContractList>("ContractList", null, false);
    // The out arguments write straight into the list's panel and scroll bar fields.
    contracts.template = List<Contracts>(contracts, "ContractRow", out contracts.myPanel, out contracts.scrollBar);
    contracts.panelTrans = contracts.myPanel.transform;
    // The row's labels go under the row itself, so they are part of the tree that Instantiate
    // copies with it.
    Fill(contracts.template, contracts.template);

    var details = main.contractDetails = Add<ContractDetails>("ContractDetails", null, false);
    details.myTable = Add<UITable>("DetailsTable", details, false);
    Extras(details.myTable, out details.Extra1, out details.Extra2, out details.Extra3);
    // The details widgets go under the table rather than under the screen object.
    Fill(details, details.myTable);

    var reports = Add<ServiceReportList>("ServiceReportList", null, false);
    reports.template = List<ServiceReport>(reports, "ReportRow", out reports.myPanel, out reports.scrollBar);
    reports.panelTrans = reports.myPanel.transform;
    Fill(reports.template, reports.template);

    var tickets = main.ticketList = Add<TicketList>("TicketList", null, false);
    var row = tickets.template = List<Ticket>(tickets, "TicketRow", out tickets.myPanel, out tickets.scrollBar);
    tickets.panelTrans = tickets.myPanel.transform;
    row.subObj[0] = Make("TicketInfo", row);
    row.subObj[1] = Make("NewInquiry", row);
    Label("NewInquiryText", row.subObj[1].transform, "新增查詢");
    // Fill puts the ticket's labels under TicketInfo, which leaves NewInquiry with only its
    // caption.
    Fill(row, row.subObj[0].transform);

    var form = main.newTicket = Add<NewTicket>("NewTicket", null, false);
    form.myTable = Add<UITable>("TicketTable", form, false);
    Fill(form, form.myTable);
    // Fill has to run first, so that form.QnaType and form.QnaSubType exist before the popups are
    // hung under them. Picking an item then writes it into the nearest UILabel above the popup and
    // calls the named NewTicket method through EventDelegate.
    Add<UIPopupList>("TypePopup", form.QnaType).onChange.Add(new EventDelegate(form, "OnTypeSelect"));
    Add<UIPopupList>("SubTypePopup", form.QnaSubType).onChange.Add(new EventDelegate(form, "OnSubTypeSelect"));

    var job = Add<JobDetails>("JobDetails", null, false);
    Extras(job, out job.Extra1, out job.Extra2, out job.Extra3);
    Fill(job, job);

    var card = Add<JobCard>("JobCard", null, false);
    card.label = Label("CardText", card);

    var text = Add<TextInput>("TextInput");
    // The panel starts off, so TextInput's own Awake runs at load while its panel stays hidden.
    text.panel = Make("TextPanel", text, false);
    text.label = Label("TextTitle", text.panel.transform);
    text.input = Add<UIInput>("TextField", text.panel.transform);

    var dialog = Add<DialogBox>("DialogBox");
    dialog.panel = Make("DialogPanel", dialog, false);
    dialog.label = Label("DialogText", dialog.panel.transform);

    var cam = Add<ReportCam>("ReportCam");
    cam.camPanel = Make("CamPanel", cam, false);
    cam.camTex = Add<UITexture>("CamPreview", cam.camPanel.transform);
    cam.resPanel = Make("ResultPanel", cam, false);
    cam.resultPic = Add<UITexture>("ResultPic", cam.resPanel.transform);

    var remarks = Add<RemarksField>("RemarksField");
    remarks.myLabel = Label("RemarksText", remarks);

    var soap = Add<SoapField>("SoapField");
    // The label and the popup share one object, so picking an item writes into this label
    // directly, and "pick SoapField ITEM" finds the popup on the object itself.
    soap.myLabel = soap.gameObject.AddComponent<UILabel>();
    soap.fieldName = "soap";
    var items = soap.gameObject.AddComponent<UIPopupList>();
    items.AddItem("泡沫洗手液");
    items.AddItem("凝膠洗手液");
    items.AddItem("其他...");

    Add<OrientationChange>("Orientation");
    Add<Navigator>("Navigator");
  }

  public static void Top() {
    var top = Add<TopSceneManager>("TopSceneManager");
    top.countDownText = Add<Text>("CountDown", top);
    // The web view's object starts inactive, so its UniWebView awakes only when that object is
    // switched on.
    top.webview = Make("WebView", top, false);
    top.webview.AddComponent<UniWebView>();
    Add<Navigator>("Navigator");
  }

  public static void LocalHTML() {
    var local = Add<LocalHTMLSceneManager>("LocalHTMLSceneManager");
    // These fields are set here, before the scene's Awake calls run at the end of the load.
    local.fileName = "sample.html";
    local.htmlText = "<p>Hello from a text.</p>";
    Add<Navigator>("Navigator");
  }
}
