/*
 * Logs in with the demo account and drives the portal screens: the contract list and contract
 * details, service reports, tickets and new tickets, job details, technician remarks and job
 * cards. It also checks the error paths of Server.Query. Pages that rows open are checked through
 * the UniWebView component on WebView, by its url and page. The last test points Server.server at
 * a closed port to force HTTP errors, then restores it in a finally block because every later test
 * uses that value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using static Portal;

public class ScreenTests {
  static UniWebView WebView() {
    return Program.Find("WebView").GetComponent<UniWebView>();
  }

  [Fact]
  public void ContractListReusesItsRowsAsItIsDragged() {
    Login();
    // The demo account has 8 contracts, but only 5 row objects exist, so the rows are reused as
    // the list scrolls.
    Assert.Equal(5, Program.Objects().Count(g => g.name.StartsWith("ContractRow")));
    Assert.Equal("星期一, 星期三, 星期五", Text("ContractRow#3", "DayCycle"));
    Assert.Equal("每月 1, 15 日", Text("ContractRow#1", "DayCycle"));
    // After dragging 1200, the five rows show the second to sixth contracts, and the scroll bar
    // sits roughly halfway.
    Tap("drag ContractPanel 1200");
    Assert.Equal("PS-2026-0102", Text("ContractRow#0", "ContractNumber"));
    Assert.Equal("HY-2026-0106", Text("ContractRow#4", "ContractNumber"));
    var scrolled = Program.Find("ContractScrollBar").GetComponent<UIScrollBar>().value;
    Assert.InRange(scrolled, 0.4f, 0.6f);
    // Running Setup again puts the second contract back in row #1, where it was before the drag.
    Tap("call ContractList Setup");
    Assert.Equal("PS-2026-0102", Text("ContractRow#1", "ContractNumber"));
    // Dragging back brings the first contract to row #0, and the row count is still 5.
    Tap("drag ContractPanel -1200");
    Assert.Equal("PC-2026-0101", Text("ContractRow#0", "ContractNumber"));
    Assert.Equal(5, Program.Objects().Count(g => g.name.StartsWith("ContractRow")));
  }

  [Fact]
  public void ContractDetailsShowCyclesDatesAndEquipment() {
    Login();
    // Run without Settle: the details table appears only after Engine.Settle, not during the call
    // itself.
    Program.Run("call ContractRow#0 OnButton");
    Assert.False(Shown("DetailsTable"));
    Engine.Settle();
    Assert.True(Shown("DetailsTable"));
    Assert.False(Shown("ContractList"));
    Assert.Equal("2026-01-05", Text("FirstDate"));
    Assert.Equal("第一週 第二週 第三週 第四週", Text("WeekCycle"));
    Assert.Equal("星期一", Text("DayCycle"));
    Assert.False(Shown("MonthCycle"));
    Assert.Equal("12,346", Text("InvoiceAmount"));
    Assert.StartsWith("座廁: 6\n尿兜: 4\n", Text("Extra1"));

    // Contract 1 is monthly, so the first date and week cycle are hidden, and the day and month
    // cycles are filled.
    Tap("call ContractDetails Setup 1");
    Assert.False(Shown("FirstDate"));
    Assert.False(Shown("WeekCycle"));
    Assert.Equal("每月 1, 15 日", Text("DayCycle"));
    Assert.Equal("一月 七月", Text("MonthCycle"));
    Assert.Equal("滅蚊燈: 2 廚房\n防治蒼蠅", Text("Extra3"));

    Tap("call ContractDetails Setup 2");
    Assert.True(Shown("FirstDate"));
    Assert.False(Shown("EndDate"));
    Assert.False(Shown("Extra1"));
    Tap("call ContractDetails Setup 5");
    Assert.Equal("每月 1, 31 日", Text("DayCycle"));
  }

  [Fact]
  public void ServiceReportsListAndOpenTheirPage() {
    Login();
    Tap("call ServiceReportList Setup", "drag ReportPanel 900", "call ServiceReportList Setup");
    Assert.Equal("2026-12-03   09:45", Text("ReportRow#2", "DateTime"));
    Assert.Equal("跟進服務", Text("ReportRow#2", "ServiceName"));
    Assert.Equal("防治蟲鼠服務", Text("ReportRow#1", "ServiceName"));
    Tap("call ReportRow#2 OnButton");
    // The row opens a URL ending in the report's ID and Type, the two values that report.php
    // matches on. Its page carries the title the server builds from the JobID.
    Assert.EndsWith("&ID=7001&Type=2", WebView().url);
    Assert.Contains("服務報告 7001", WebView().page);
  }

  [Fact]
  public void TicketsShowTypeStaffAndStatusAndOpenTheirPage() {
    Login();
    Tap("call TicketList Setup");
    // Row #0 is the new-inquiry row with its ticket info hidden. Tickets start at row #1, so this
    // maps each ticket ID to its row name instead of relying on order.
    Assert.Equal("新增查詢", Text("TicketRow#0", "NewInquiryText"));
    Assert.False(Engine.Tree(Program.Find("TicketRow#0")).First(g => g.name == "TicketInfo").activeInHierarchy);
    var rows = Enumerable.Range(1, MyInfo.tickets.Count).ToDictionary(k => Text("TicketRow#" + k, "TicketID"), k => "TicketRow#" + k);
    // Ticket 1003 has no staff, so its StaffName label is empty.
    Assert.Equal(new[] { "帳單查詢", "", "待處理", "2026-12-08 16:02" }, new[] { "Type", "StaffName", "Status", "UpdateTime" }.Select(l => Text(rows["1003"], l)));
    Assert.Equal("陳大文 處理中", Text(rows["1002"], "StaffName") + " " + Text(rows["1002"], "Status"));
    Assert.Equal("其他查詢 已解決", Text(rows["1001"], "Type") + " " + Text(rows["1001"], "Status"));
    Tap("call " + rows["1002"] + " OnButton");
    Assert.EndsWith("&ID=1002", WebView().url);
    Assert.Contains("可否把服務改到星期五", WebView().page);
    var all = MyInfo.tickets.ToString();
    // Doubles the ticket list by splicing its JSON text. For example, "[a,b]" becomes "[a,b" + ","
    // + "a,b]", which is "[a,b,a,b]". This gives the list more tickets than there are rows.
    MyInfo.tickets = SimpleJSON.JSONNode.Parse(all.TrimEnd(']') + "," + all.TrimStart('['));
    Tap("drag TicketPanel 1200", "call TicketList Setup");
    Assert.Equal((string)MyInfo.tickets[0]["TicketID"], Text("TicketRow#1", "TicketID"));
  }

  [Fact]
  public void NewTicketIsSentAndShownButNotWhenEmpty() {
    Login();
    var before = MyInfo.tickets.Count;
    Tap("call TicketList Setup", "call TicketRow#0 NewInq", "pick TypePopup 其他查詢");
    Assert.True(Shown("Questn"));
    Assert.Equal("提交", Text("button"));
    // With the question left empty, sending adds no ticket.
    Tap("call NewTicket OnButton");
    Assert.Equal(before, MyInfo.tickets.Count);
    Tap("type Questn 請寄發票副本", "call NewTicket OnButton");
    // A sent ticket adds one entry, appears in row #1 as pending, and opens its own page in the
    // web view.
    Assert.Equal(before + 1, MyInfo.tickets.Count);
    Assert.True(Shown("TicketList"));
    var id = Text("TicketRow#1", "TicketID");
    Assert.Equal("待處理", Text("TicketRow#1", "Status"));
    Assert.EndsWith("&ID=" + id, WebView().url);
    Assert.Contains("請寄發票副本", WebView().page);
  }

  [Fact]
  public void NewTicketSubtypeWithAnAnswerShowsItFirst() {
    Login();
    Tap("call TicketList Setup", "call TicketRow#0 NewInq", "pick TypePopup 服務查詢");
    Assert.Equal(new List<string> { "更改服務時間", "加購服務" }, Program.Find("SubTypePopup").GetComponent<UIPopupList>().items);
    Assert.False(Shown("Questn"));
    // A subtype with a stored answer shows that answer and a continue button first. Pressing the
    // button reveals the question field and changes the button to submit.
    Tap("pick SubTypePopup 更改服務時間");
    Assert.Equal("請於服務日前三個工作天致電客戶服務部更改時間。", Text("Ans"));
    Assert.Equal("繼續查詢", Text("button"));
    Assert.False(Shown("Questn"));
    Tap("call NewTicket OnButton");
    Assert.True(Shown("Questn"));
    Assert.Equal("提交", Text("button"));
    Tap("pick SubTypePopup 加購服務");
    Assert.False(Shown("Ans"));
    Assert.True(Shown("Questn"));
  }

  [Fact]
  public void JobDetailsShowEachServiceTypeAndAFollowUp() {
    Login();
    // Setup takes the job index. The optional true in the last call selects the follow-up view,
    // which hides technician remarks, time, service and equipment.
    Tap("call JobDetails Setup 0");
    Assert.Equal("12/15(每週)", Text("Date"));
    Assert.StartsWith("【首次服務】 聯絡人：何先生 9123 4567 費用：$1200\n - 補充 - 維修 - 更換電池 - 更換尿兜墊\n", Text("Remarks"));
    Assert.True(Shown("Staff02") && !Shown("Staff03"));
    Assert.True(Shown("Extra1"));
    Tap("call JobDetails Setup 1");
    Assert.Equal("聯絡人：何先生 9123 4567 費用：$8800/4期\n - 修理滅蠅燈 - 更換黏蠅紙\n貨倉需預約。", Text("Remarks"));
    Tap("call JobDetails Setup 2");
    Assert.Equal("聯絡人：何先生 9123 4567 費用：$5600\n - 已完成全層消毒。\n", Text("Remarks"));
    Assert.False(Shown("Staff01") || Shown("Extra1"));
    Tap("call JobDetails Setup 0 true");
    Assert.Equal("聯絡人：何先生 9123 4567\n客戶反映男廁有異味。", Text("Remarks"));
    Assert.False(Shown("TechRemarks") || Shown("Time") || Shown("Service") || Shown("Extra1"));
    Assert.True(Shown("Staff01"));
  }

  [Fact]
  public void TechRemarksAreSavedWithEscapesUndone() {
    Login();
    Tap("call JobDetails Setup 1", "call JobDetails EnableEditTechRemarks");
    Assert.True(Shown("TextPanel"));
    // The expected label has a line break where the typed line has a backslash and n. The quotes
    // and apostrophe come back without the backslashes that techRemarks.php puts in front of them.
    Tap("type TextField 第一行\\n他說\"好\" it's", "call TextInput cfm");
    Assert.Equal("技術員備註\n第一行\n他說\"好\" it's", Text("TechRemarks"));
    // Cancelling the text panel keeps the earlier remarks.
    Tap("call JobDetails EnableEditTechRemarks", "type TextField 不要", "call TextInput cxl");
    Assert.False(Shown("TextPanel"));
    Assert.Equal("技術員備註\n第一行\n他說\"好\" it's", Text("TechRemarks"));
    // A reply with success "0" is sent straight to OnTechRemarksChanged, and its "lost" remarks
    // must not replace the label.
    var failed = new SimpleJSON.JSONClass();
    failed["success"] = "0";
    failed["remarks"] = "lost";
    Program.Find("JobDetails").SendMessage("OnTechRemarksChanged", failed);
    Assert.Equal("技術員備註\n第一行\n他說\"好\" it's", Text("TechRemarks"));
  }

  [Fact]
  public void JobCardListsEachCardOfAContract() {
    Login();
    Program.Find("JobCard").GetComponent<JobCard>().Setup(MyInfo.cards["101"]);
    // The card text has one line per card, and each line parses as JSON. Contract 101 has two
    // cards.
    var lines = Text("CardText").TrimEnd('\n').Split('\n');
    Assert.Equal(2, lines.Length);
    Assert.Equal("尿兜墊已全部更換。", SimpleJSON.JSONNode.Parse(lines[1])["Remarks"].Value);
    Assert.True(Shown("JobCard"));
    Assert.False(Shown("ContractList"));
  }

  [Fact]
  public void QueriesBeforeLoginAndWhileTheServerIsDownGetErrors() {
    LoadApp();
    Server.LoggedIn = false;
    string error = null;
    // With LoggedIn false, the loginErr answer arrives before any Settle, and the Grey overlay
    // stays hidden.
    Server.Query("clientData", res => error = res["error"]);
    Assert.Equal("loginErr", error);
    Assert.False(Shown("Grey"));

    Login();
    var url = Server.server;
    // Takes a free loopback port and stops listening on it, so requests to that URL find nothing
    // there and fail.
    var port = new TcpListener(IPAddress.Loopback, 0);
    port.Start();
    Server.server = "http://" + port.LocalEndpoint + "/client/";
    port.Stop();
    try {
      // Each of the three Query forms, plain, with posted fields and with textures, must report
      // httpErr and clear both the Grey overlay and the activity indicator.
      Server.Query("clientData", res => error = res["error"]);
      Engine.Settle();
      Assert.Equal("httpErr", error);
      Assert.False(Shown("Grey") || Handheld.activityIndicator);
      Server.Query("techRemarks", new Dictionary<string, string>(), res => error = res["error"] + " posted");
      Engine.Settle();
      Assert.Equal("httpErr posted", error);
      Assert.False(Shown("Grey") || Handheld.activityIndicator);
      Server.Query("report", new Dictionary<string, string>(), new Texture2D(8, 8), new Texture2D[0], res => error = res["error"] + " uploaded");
      Engine.Settle();
      Assert.Equal("httpErr uploaded", error);
      Assert.False(Shown("Grey") || Handheld.activityIndicator);
      // Logging in while the server is unreachable shows the network failure dialog.
      Tap("call Main Login");
      Assert.Equal("網絡連線失敗，請稍後再試。", Text("DialogText"));
    } finally {
      // Restored so that later tests in the same process reach the running server and start
      // without the indicator.
      Server.server = url;
      Handheld.StopActivityIndicator();
    }
  }
}
