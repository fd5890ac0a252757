/*
 * Fills a read-only detail view for one contract taken from MyInfo.contracts by index. Setup
 * copies fields into labels and turns integer codes into text through EnumInfo and
 * TextLocalization. It also decodes the day, week and month bit masks into readable lists and
 * builds three item columns for two service types. The table is switched on through a delayed
 * TurnOn call, and OnDisable switches it off again.
 */
using UnityEngine;
using SimpleJSON;

public class ContractDetails : MBehaviour {
  public UILabel ContractNumer;
  public UILabel ServiceType;
  public UILabel PaymentTerm;
  public UILabel PaymentMethod;
  public UILabel FirstDate;
  public UILabel BeginDate;
  public UILabel EndDate;
  public UILabel InvoiceAmount;
  public UILabel Sales;
  public UILabel MonthCycle;
  public UILabel WeekCycle;
  public UILabel DayCycle;
  public UILabel Extra1;
  public UILabel Extra2;
  public UILabel Extra3;
  public UITable myTable;

  private JSONNode data;

  public void Setup(int idx) {
    TorvezaMain.OpenThis(this);
    
    // idx must be a valid index into MyInfo.contracts; every label below reads from the node kept
    // in data.
    data = MyInfo.contracts[idx];
    ContractNumer.text   = data["ContractNumber"];
    // The service, payment term and payment method codes are integers used as indexes into
    // EnumInfo tables; a Service entry is an object whose Name field is shown.
    ServiceType.text     = EnumInfo.Service[data["ServiceType"].AsInt]["Name"];
    PaymentTerm.text     = EnumInfo.PaymentTerm[data["PaymentTerm"].AsInt];
    PaymentMethod.text   = EnumInfo.PaymentMethod[data["PaymentMethod"].AsInt];
    Sales.text           = data["SalesName"];

    // An all-zero date string marks a date that is not set, so its label is hidden; BeginDate and
    // EndDate follow the same rule. The string cast makes this a text comparison.
    if ((string)data["FirstDate"] == "0000-00-00") {
      FirstDate.gameObject.SetActive(false);
    } else {
      FirstDate.gameObject.SetActive(true);
      FirstDate.text     = data["FirstDate"];
    }
    
    if ((string)data["BeginDate"] == "0000-00-00") {
      BeginDate.gameObject.SetActive(false);
    } else {
      BeginDate.gameObject.SetActive(true);
      BeginDate.text     = data["BeginDate"];
    }
    
    if ((string)data["EndDate"] == "0000-00-00") {
      EndDate.gameObject.SetActive(false);
    } else {
      EndDate.gameObject.SetActive(true);
      EndDate.text       = data["EndDate"];
    }
    
    // N0 rounds to whole units with group separators for the current culture, e.g. 12345.6 shows
    // as 12,346 under an English culture.
    InvoiceAmount.text   = data["InvoiceAmount"].AsFloat.ToString("N0");

    var ls = new System.Collections.Generic.List<string>();
    var mask = data["DayCycle"].AsInt;
    // When WeekCycle equals ContractWeekCycle.Var, DayCycle holds days of the month, where bit i
    // means day i + 1. E.g. mask 5 has bits 0 and 2, so "1, 3" replaces [N] in the ForEachMonth
    // text. The week label is hidden in this mode.
    if (data["WeekCycle"].AsInt == (int)(ContractWeekCycle.Var)) {
      WeekCycle.gameObject.SetActive(false);
      for (int i = 0; i <= 31; ++ i) {
        if ((mask & (1 << i)) > 0) {
          ls.Add((i + 1).ToString());
        }
      }
      DayCycle.text      = TextLocalization.Language.text("ForEachMonth").Replace("[N]", string.Join(", ", ls.ToArray()));
    } else {
      // Otherwise the low seven bits are weekdays mapped to keys day0 to day6 and joined with
      // spaces. WeekCycle is then read as a six-bit mask for keys week0 to week5, reusing the
      // cleared list.
      for (int i = 0; i < 7; ++ i) {
        if ((mask & (1 << i)) > 0) {
          ls.Add(TextLocalization.Language.text("day" + i.ToString()));
        }
      }
      DayCycle.text      = string.Join(" ", ls.ToArray());
      ls.Clear();

      mask = data["WeekCycle"].AsInt;
      for (int i = 0; i < 6; ++ i) {
        if ((mask & (1 << i)) > 0) {
          ls.Add(TextLocalization.Language.text("week" + i.ToString()));
        }
      }
      WeekCycle.gameObject.SetActive(true);
      WeekCycle.text     = string.Join(" ", ls.ToArray());
    }

    mask = data["MonthCycle"].AsInt;
    // Bit 12 of MonthCycle hides the month label; otherwise bits 0 to 11 map to keys month0 to
    // month11. E.g. 4097 has bit 12 set and lists nothing; 5 lists month0 and month2.
    if ((mask & (1 << 12)) > 0) {
      MonthCycle.gameObject.SetActive(false);
    } else {
      MonthCycle.gameObject.SetActive(true);
      ls.Clear();
      for (int i = 0; i < 12; ++ i) {
        if ((mask & (1 << i)) > 0) {
          ls.Add(TextLocalization.Language.text("month" + i.ToString()));
        }
      }
      MonthCycle.text    = string.Join(" ", ls.ToArray());
    }

    // For PCO, each item with a count above zero gets its own line with the localized name, the
    // count and, for most items, its ItemNNRmk remark. An item with count zero still takes an
    // empty line, so each item keeps a fixed line position in its column. The last line of each
    // column has no trailing newline.
    if (data["ServiceType"].AsInt == (int)global::ServiceType.PCO) {
      Extra1.text = Extra3.text = Extra2.text = string.Empty;

      Extra1.text  = data["Item01"].AsInt > 0 ? TextLocalization.Language.text("bowl") + ": " + data["Item01"] + "\n" : "\n";
      Extra1.text += data["Item02"].AsInt > 0 ? TextLocalization.Language.text("urinal") + ": " + data["Item02"] + "\n" : "\n";
      Extra1.text += data["Item03"].AsInt > 0 ? TextLocalization.Language.text("sink") + ": " + data["Item03"] + "\n" : "\n";
      Extra1.text += data["Item07"].AsInt > 0 ? TextLocalization.Language.text("aerosal") + ": " + data["Item07"] + " " + data["Item07Rmk"] + "\n" : "\n";
      Extra1.text += data["Item13"].AsInt > 0 ? TextLocalization.Language.text("gojo") + ": " + data["Item13"] + " " + data["Item13Rmk"] : string.Empty;

      Extra2.text  = data["Item04"].AsInt > 0 ? TextLocalization.Language.text("baf") + ": " + data["Item04"] + " " + data["Item04Rmk"] + "\n" : "\n";
      Extra2.text += data["Item05"].AsInt > 0 ? TextLocalization.Language.text("hsd") + ": " + data["Item05"] + " " + data["Item05Rmk"] + "\n" : "\n";
      Extra2.text += data["Item06"].AsInt > 0 ? TextLocalization.Language.text("waterbase") + ": " + data["Item06"] + " " + data["Item06Rmk"] + "\n" : "\n";
      Extra2.text += data["Item11"].AsInt > 0 ? TextLocalization.Language.text("toiletRoom") + ": " + data["Item11"] : string.Empty;

      Extra3.text  = data["Item08"].AsInt > 0 ? TextLocalization.Language.text("urinalSant") + ": " + data["Item08"] + " " + data["Item08Rmk"] + "\n" : "\n";
      Extra3.text += data["Item09"].AsInt > 0 ? TextLocalization.Language.text("td") + ": " + data["Item09"] + " " + data["Item09Rmk"] + "\n" : "\n";
      Extra3.text += data["Item10"].AsInt > 0 ? TextLocalization.Language.text("ptd") + ": " + data["Item10"] + " " + data["Item10Rmk"] + "\n" : "\n";
      Extra3.text += data["Item12"].AsInt > 0 ? TextLocalization.Language.text("others") + ": " + data["Item12"] + " " + data["Item12Rmk"] : string.Empty;

      Extra1.gameObject.SetActive(true);
    } else if (data["ServiceType"].AsInt == (int)global::ServiceType.Pest) {
      Extra1.text = Extra3.text = Extra2.text = string.Empty;

      Extra1.text  = data["Item01"].AsInt > 0 ? TextLocalization.Language.text("rat") + "\n" : "\n";
      Extra1.text += data["Item02"].AsInt > 0 ? TextLocalization.Language.text("roach") + "\n" : "\n";
      Extra1.text += data["Item06"].AsInt > 0 ? TextLocalization.Language.text("disinsectWater") + ": " + data["Item06"] + " " + data["Item06Rmk"] + "\n" : "\n";
      Extra1.text += data["Item07"].AsInt > 0 ? TextLocalization.Language.text("disinsectCan") + ": " + data["Item07"] + " " + data["Item07Rmk"] : string.Empty;

      Extra2.text  = data["Item03"].AsInt > 0 ? TextLocalization.Language.text("ant") + "\n" : "\n";
      Extra2.text += data["Item04"].AsInt > 0 ? TextLocalization.Language.text("mosq") + "\n" : "\n";
      Extra2.text += data["Item10"].AsInt > 0 ? TextLocalization.Language.text("flyLight") + ": " + data["Item10"] + " " + data["Item10Rmk"] + "\n" : "\n";
      Extra2.text += data["Item08"].AsInt > 0 ? TextLocalization.Language.text("others") + ": " + data["Item08"] + " " + data["Item08Rmk"] : string.Empty;

      Extra3.text += data["Item05"].AsInt > 0 ? TextLocalization.Language.text("mosqLight") + ": " + data["Item05"] + " " + data["Item05Rmk"] + "\n": "\n";
      Extra3.text += data["Item09"].AsInt > 0 ? TextLocalization.Language.text("flies") : string.Empty;
      
      Extra1.gameObject.SetActive(true);
    } else {
      // Other service types get no item columns; here only Extra1's active state changes.
      Extra1.gameObject.SetActive(false);
    }

    GoUtil.Delay(TurnOn, 0.1f, true);
  }

  private void TurnOn() {
    myTable.gameObject.SetActive(true);
  }

  /// <summary>
  /// Hiding the table and setting repositionNow means the next Setup starts from a hidden table
  /// that UITable lays out again.
  /// </summary>
  private void OnDisable() {
    myTable.gameObject.SetActive(false);
    myTable.repositionNow = true;
  }
}
