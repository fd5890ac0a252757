/*
 * Shows one job or follow-up in a detail view and lets its TechRemarks be edited. Setup picks the
 * source: SetupJobOrder reads MyInfo.jobs and builds remarks, the latest card summary, staff names
 * and item columns. SetupFollowUpOrder reads MyInfo.followups and hides what it does not fill. The
 * node loaded last stays in data for the edit flow: EnableEditTechRemarks opens a text input,
 * EditTechRemarks posts the text, and OnTechRemarksChanged stores and shows the reply.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class JobDetails : MBehaviour {
  public UILabel Customer;
  public UILabel Addr;
  public UILabel Tel;
  public UILabel Date;
  public UILabel Time;
  public UILabel Service;
  public UILabel Remarks;
  public UILabel TechRemarks;
  public UILabel Staff01;
  public UILabel Staff02;
  public UILabel Staff03;
  public UILabel Extra1;
  public UILabel Extra2;
  public UILabel Extra3;

  private JSONNode data;

  public void Setup(int idx, bool isFollowup = false) {
    TorvezaMain.OpenThis(this);

    // Jobs and follow-ups are separate lists, so idx must be valid for the list isFollowup
    // selects.
    if (isFollowup) {
      SetupFollowUpOrder(idx);
    } else {
      SetupJobOrder(idx);
    }

    SetActive(true);
  }

  void SetupJobOrder(int idx) {
    // SetupFollowUpOrder hides these labels, so a job view turns them back on.
    TechRemarks.gameObject.SetActive(true);
    Time.gameObject.SetActive(true);
    Service.gameObject.SetActive(true);

    data = MyInfo.jobs[idx];
    Customer.text     = data["CustomerName"];
    Addr.text         = data["Addr"];
    Tel.text          = data["Tel"];
    // A JobDate in YYYY-MM-DD form loses its first five characters and has its dashes turned into
    // slashes, giving MM/DD, then Cycle in parentheses. A value shorter than five characters makes
    // Substring throw.
    Date.text         = data["JobDate"].Value.Substring(5).Replace("-", "/") + "(" + data["Cycle"] + ")";
    Service.text      = EnumInfo.Service[data["ServiceType"].AsInt]["Name"];

    string remarks = string.Empty;
    // Remarks start with the first-job text when flagged, then the contact name and mobile, then
    // the fee. With Fee 1200 and TermCount 4 the fee part reads 1200/4 plus the term text; a
    // TermCount of 0 or 1 shows the fee alone.
    if (data["FirstJob"].AsInt > 0) {
      remarks = TextLocalization.Language.text("firstJob") + " ";
    }
    remarks += TextLocalization.Language.text("contactPerson") + data["ContactName"] + " " + data["Mobile"] + " ";
    if (data["TermCount"].AsInt <= 1) {
      remarks += TextLocalization.Language.text("fee") + data["Fee"] + "\n";
    } else {
      remarks += TextLocalization.Language.text("fee") + data["Fee"] + "/" + data["TermCount"] + TextLocalization.Language.text("term") + "\n";
    }

    var cardText = string.Empty;
    var serviceType = data["ServiceType"].AsInt;
    // Card text is built only for service codes above zero. It comes from the last entry stored
    // for this ContractID in MyInfo.cards.
    if (serviceType > 0) {
      var hasCardText = false;
      var cards = MyInfo.cards[data["ContractID"]];
      if (cards != null) {
        cards = cards[cards.Count - 1];
        if (serviceType == (int)ServiceType.PCO) {
          // SimpleJSON makes a missing key compare equal to null, so Remarks counts only when
          // present. For PCO and Pest, Remarks alone sets hasCardText but adds no words, leaving
          // just the newline.
          hasCardText = cards["Refill"].AsInt > 0 || cards["Repair"].AsInt > 0 || cards["BAF"].AsInt > 0 || cards["Battery"].AsInt > 0 || cards["UrinalCover"].AsInt > 0 || cards["Remarks"] != null;
        } 
        if (serviceType == (int)ServiceType.Pest) {
          hasCardText = cards["FixMosqLight"].AsInt > 0 || cards["FixFlyLight"].AsInt > 0 || cards["ChangePaper"].AsInt > 0 || cards["ChangeUV"].AsInt > 0 || cards["Remarks"] != null;
        } 
        if (serviceType == (int)ServiceType.Hygiene) {
          hasCardText = cards["Remarks"] != null;
        }
      }
      
      if (hasCardText) {
        // Each set flag adds its localized name after " - ", e.g. Refill and BAF give two such
        // parts in that order. Hygiene shows the card's own Remarks instead.
        if (serviceType == (int)ServiceType.PCO) {
          if (cards["Refill"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("Refill");
          }
          if (cards["Repair"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("Repair");
          }
          if (cards["BAF"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("BAF");
          }
          if (cards["Battery"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("Battery");
          }
          if (cards["UrinalCover"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("UrinalCover") ;
          }
        } else if (serviceType == (int)ServiceType.Pest) {
          if (cards["FixMosqLight"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("FixMosqLight");
          }
          if (cards["FixFlyLight"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("FixFlyLight");
          }
          if (cards["ChangePaper"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("ChangePaper");
          }
          if (cards["ChangeUV"].AsInt > 0) {
            cardText += " - " + TextLocalization.Language.text("ChangeUV");
          }
        } else if (serviceType == (int)ServiceType.Hygiene) {
          cardText = " - " + cards["Remarks"];
        }
        cardText += "\n";
      }
    } 

    Remarks.text      = remarks + cardText + data["Remarks"];
    TechRemarks.text  = TextLocalization.Language.text("TechRemarks") + "\n" + data["TechRemarks"];

    // A staff slot is shown only when its StaffNN key is present; its label text comes from
    // StaffNNName.
    if (data["Staff01"] == null) {
      Staff01.gameObject.SetActive(false);
    } else {
      Staff01.gameObject.SetActive(true);
      Staff01.text    = data["Staff01Name"];
    }
    if (data["Staff02"] == null) {
      Staff02.gameObject.SetActive(false);
    } else {
      Staff02.gameObject.SetActive(true);
      Staff02.text    = data["Staff02Name"];
    }
    if (data["Staff03"] == null) {
      Staff03.gameObject.SetActive(false);
    } else {
      Staff03.gameObject.SetActive(true);
      Staff03.text    = data["Staff03Name"];
    }

    // These are the same item columns as the contract detail view: each item has a fixed line,
    // which stays empty when its count is zero.
    if (data["ServiceType"].AsInt == (int)ServiceType.PCO) {
      Extra1.text = Extra2.text = Extra3.text = string.Empty;

      Extra1.text  = data["Item01"].AsInt > 0 ? TextLocalization.Language.text("bowl") + ": " + data["Item01"] + "\n" : "\n";
      Extra1.text += data["Item02"].AsInt > 0 ? TextLocalization.Language.text("urinal") + ": " + data["Item02"] + "\n" : "\n";
      Extra1.text += data["Item03"].AsInt > 0 ? TextLocalization.Language.text("sink") + ": " + data["Item03"] + "\n" : "\n";
      Extra1.text += data["Item07"].AsInt > 0 ? TextLocalization.Language.text("aerosal") + ": " + data["Item07"] + " " + data["Item07Rmk"] + "\n" : "\n";
      Extra1.text += data["Item13"].AsInt > 0 ? TextLocalization.Language.text("gojo") + ": " + data["Item13"] + " " + data["Item13Rmk"]  : string.Empty;

      Extra2.text  = data["Item04"].AsInt > 0 ? TextLocalization.Language.text("baf") + ": " + data["Item04"] + " " + data["Item04Rmk"] +"\n" : "\n";
      Extra2.text += data["Item05"].AsInt > 0 ? TextLocalization.Language.text("hsd") + ": " + data["Item05"] + " " + data["Item05Rmk"] +"\n" : "\n";
      Extra2.text += data["Item06"].AsInt > 0 ? TextLocalization.Language.text("waterbase") + ": " + data["Item06"] + " " + data["Item06Rmk"] +"\n" : "\n";
      Extra2.text += data["Item11"].AsInt > 0 ? TextLocalization.Language.text("toiletRoom") + ": " + data["Item11"]  : string.Empty;

      Extra3.text  = data["Item08"].AsInt > 0 ? TextLocalization.Language.text("urinalSant") + ": " + data["Item08"] + " " + data["Item08Rmk"] + "\n" : "\n";
      Extra3.text += data["Item09"].AsInt > 0 ? TextLocalization.Language.text("td") + ": " + data["Item09"] + " " + data["Item09Rmk"] + "\n" : "\n";
      Extra3.text += data["Item10"].AsInt > 0 ? TextLocalization.Language.text("ptd") + ": " + data["Item10"] + " " + data["Item10Rmk"] + "\n" : "\n";
      Extra3.text += data["Item12"].AsInt > 0 ? TextLocalization.Language.text("others") + ": " + data["Item12"] + " " + data["Item12Rmk"] : string.Empty;

      Extra1.gameObject.SetActive(true);
    } else if (data["ServiceType"].AsInt == (int)ServiceType.Pest) {
      Extra1.text = Extra2.text = Extra3.text = string.Empty;

      Extra1.text  = data["Item01"].AsInt > 0 ? TextLocalization.Language.text("rat") + "\n" : "\n";
      Extra1.text += data["Item02"].AsInt > 0 ? TextLocalization.Language.text("roach") + "\n" : "\n";
      Extra1.text += data["Item06"].AsInt > 0 ? TextLocalization.Language.text("disinsectWater") + ": " + data["Item06"] + " " + data["Item06Rmk"] + "\n" : "\n";
      Extra1.text += data["Item07"].AsInt > 0 ? TextLocalization.Language.text("disinsectCan") + ": " + data["Item07"] + " " + data["Item07Rmk"] : string.Empty;

      Extra2.text  = data["Item03"].AsInt > 0 ? TextLocalization.Language.text("ant") + "\n" : "\n";
      Extra2.text += data["Item04"].AsInt > 0 ? TextLocalization.Language.text("mosq") + "\n" : "\n";
      Extra2.text += data["Item10"].AsInt > 0 ? TextLocalization.Language.text("flyLight") + ": " + data["Item10"] + " " + data["Item10Rmk"] + "\n" : "\n";
      Extra2.text += data["Item08"].AsInt > 0 ? TextLocalization.Language.text("others") + ": " + data["Item08"] + " " + data["Item08Rmk"] : string.Empty;

      Extra3.text += data["Item05"].AsInt > 0 ? TextLocalization.Language.text("mosqLight") + ": " + data["Item05"] + " " + data["Item05Rmk"] + "\n"  : "\n";
      Extra3.text += data["Item09"].AsInt > 0 ? TextLocalization.Language.text("flies") : string.Empty;
      
      Extra1.gameObject.SetActive(true);
    } else {
      Extra1.gameObject.SetActive(false);
    }
  }

  void SetupFollowUpOrder(int idx) {
    // Follow-ups show no TechRemarks, time, service or item columns; SetupJobOrder turns these on
    // again.
    TechRemarks.gameObject.SetActive(false);
    Time.gameObject.SetActive(false);
    Service.gameObject.SetActive(false);
    Extra1.gameObject.SetActive(false);

    data = MyInfo.followups[idx];
    Customer.text     = data["CustomerName"];
    Addr.text         = data["Addr"];
    Tel.text          = data["Tel"];
    Date.text         = data["JobDate"].Value.Substring(5).Replace("-", "/") + "(" + data["Cycle"] + ")";

    // Follow-up remarks carry only the contact line, with no first-job text, fee or card summary.
    string remarks    = TextLocalization.Language.text("contactPerson") + data["ContactName"] + " " + data["Mobile"] + "\n";
    Remarks.text      = remarks + data["Remarks"];

    if (data["Staff01"] == null) {
      Staff01.gameObject.SetActive(false);
    } else {
      Staff01.gameObject.SetActive(true);
      Staff01.text    = data["Staff01Name"];
    }
    if (data["Staff02"] == null) {
      Staff02.gameObject.SetActive(false);
    } else {
      Staff02.gameObject.SetActive(true);
      Staff02.text    = data["Staff02Name"];
    }
    if (data["Staff03"] == null) {
      Staff03.gameObject.SetActive(false);
    } else {
      Staff03.gameObject.SetActive(true);
      Staff03.text    = data["Staff03Name"];
    }
  }

  public void EnableEditTechRemarks() {
    // The input starts from the current TechRemarks in data, and the entered text goes to
    // EditTechRemarks.
    TextInput.instance.Setup(TextLocalization.Language.text("TechRemarks"), data["TechRemarks"], EditTechRemarks);
  }

  public void EditTechRemarks(string _remarks) {
    var postData = new Dictionary<string, string>();
    // ContractID comes from the record loaded last, whether a job or a follow-up.
    postData.Add("ContractID", data["ContractID"]);
    postData.Add("remarks", _remarks);
    Server.Query("techRemarks", postData, OnTechRemarksChanged);
  }

  void OnTechRemarksChanged(SimpleJSON.JSONClass result) {
    // Only a success value above zero updates the remarks; otherwise the old text stays.
    if (result["success"].AsInt > 0) {
      // Escapes are turned back in this order: backslash-n becomes a newline, escaped double and
      // single quotes become quotes, and a doubled backslash becomes one. E.g. a, backslash, n, b
      // becomes a, a line break, b.
      this.data["TechRemarks"] = result["remarks"].Value.Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\'", "'").Replace ("\\\\", "\\");
      TechRemarks.text  = TextLocalization.Language.text("TechRemarks") + "\n" + data["TechRemarks"];
    }
  }
}
