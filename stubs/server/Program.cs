// Small working replacement of the client portal's PHP web server (not here), over its own data
// file portal-data.json: the pages under /client/ that the app calls. Changes stay in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class PortalServer {
  public static void Main(string[] args) {
    Build(args).Run();
  }

  /// <summary>Builds the server; --urls gives the address it listens on.</summary>
  public static WebApplication Build(string[] args) {
    var builder = WebApplication.CreateBuilder(args);
    builder.Logging.ClearProviders();
    var app = builder.Build();
    var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "portal-data.json")));
    var sessions = new Dictionary<string, JsonNode>();

    JsonNode Account(string token) {
      return token != null && sessions.TryGetValue(token, out var account) ? account : null;
    }
    IResult Json(JsonNode reply) {
      return Results.Text(reply.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }), "application/json; charset=utf-8");
    }
    IResult Error(string code) {
      return Json(new JsonObject { ["error"] = code });
    }
    IResult Page(string title, params string[] lines) {
      var body = string.Concat(lines.Select(l => "<p>" + WebUtility.HtmlEncode(l) + "</p>"));
      return Results.Content("<html><body><h1>" + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>", "text/html; charset=utf-8");
    }

    app.MapPost("/client/login.php", (HttpRequest r) => {
      lock (data) {
        var account = data["accounts"].AsArray().FirstOrDefault(a => (string)a["id"] == r.Form["id"] && (string)a["pass"] == r.Form["pass"]);
        if (account == null) return Error("wrongPass");
        var token = Guid.NewGuid().ToString("N");
        sessions[token] = account;
        var reply = new JsonObject { ["id"] = (string)account["id"], ["token"] = token };
        foreach (var key in new[] { "service", "PaymentTerm", "PaymentMethod", "QnaType", "QnaSubType" }) reply[key] = data[key].DeepClone();
        return Json(reply);
      }
    });

    app.MapPost("/client/clientData.php", (HttpRequest r) => {
      lock (data) {
        var account = Account(r.Form["token"]);
        if (account == null) return Error("tokenErr");
        var reply = new JsonObject();
        foreach (var key in new[] { "Contracts", "Reports", "Tickets", "Jobs", "Followups", "Cards" }) reply[key] = account[key].DeepClone();
        return Json(reply);
      }
    });

    app.MapPost("/client/sendTicket.php", (HttpRequest r) => {
      lock (data) {
        var account = Account(r.Form["token"]);
        if (account == null) return Error("tokenErr");
        var tickets = account["Tickets"].AsArray();
        var id = tickets.Select(t => (int)t["TicketID"]).DefaultIfEmpty(0).Max() + 1;
        tickets.Insert(0, new JsonObject {
          ["TicketID"] = id, ["Type"] = (string)r.Form["EnqType"], ["SubType"] = (string)r.Form["SubType"],
          ["Questn"] = (string)r.Form["Questn"], ["UpdateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
          ["StaffName"] = null, ["Status"] = 0,
        });
        return Json(new JsonObject { ["id"] = id });
      }
    });

    app.MapPost("/client/techRemarks.php", (HttpRequest r) => {
      lock (data) {
        var account = Account(r.Form["token"]);
        if (account == null) return Error("tokenErr");
        string remarks = r.Form["remarks"];
        var jobs = account["Jobs"].AsArray().Where(j => (string)j["ContractID"] == r.Form["ContractID"]).ToList();
        jobs.ForEach(j => j["TechRemarks"] = remarks);
        var escaped = remarks.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"").Replace("'", "\\'");
        return Json(new JsonObject { ["success"] = jobs.Count > 0 ? 1 : 0, ["remarks"] = escaped });
      }
    });

    app.MapGet("/client/ticket.php", (HttpRequest r) => {
      lock (data) {
        var ticket = Account(r.Query["token"])?["Tickets"].AsArray().FirstOrDefault(t => t["TicketID"].ToString() == r.Query["ID"]);
        if (ticket == null) return Results.NotFound();
        var status = (int)ticket["Status"];
        return Page("#" + ticket["TicketID"] + " " + data["QnaType"][(string)ticket["Type"]], (string)ticket["Questn"],
          status == 0 ? "待處理" : status == 4 ? "已解決" : "處理中", (string)ticket["UpdateTime"]);
      }
    });

    app.MapGet("/client/report.php", (HttpRequest r) => {
      lock (data) {
        var report = Account(r.Query["token"])?["Reports"].AsArray().FirstOrDefault(j => (string)j["JobID"] == r.Query["ID"] && (string)j["Type"] == r.Query["Type"]);
        if (report == null) return Results.NotFound();
        return Page("服務報告 " + report["JobID"], (string)report["JobDate"] + " " + report["FinishTime"],
          (string)data["service"][(int)report["ServiceType"]]["Name"], (string)report["StaffName"]);
      }
    });
    return app;
  }
}
