/*
 * One row of the contract list. Setup stores its contract index and fills the number, the service
 * name and the day cycle like the detail view, but joins weekdays with commas. OnButton opens the
 * details for that index.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Contracts : MBehaviour {
  int idx;
  public UILabel ContractNumber;
  public UILabel ServiceName;
  public UILabel DayCycle;

  public void Setup(int _idx) {
    this.idx = _idx;
    var data = MyInfo.contracts[this.idx];
    this.ContractNumber.text = data["ContractNumber"];
    this.ServiceName.text = EnumInfo.Service[data["ServiceType"].AsInt]["Name"];

    var ls = new System.Collections.Generic.List<string>();
    var mask = data["DayCycle"].AsInt;

    if (data["WeekCycle"].AsInt == (int)(ContractWeekCycle.Var)) {
      for (int i = 0; i <= 31; ++ i) {
        if ((mask & (1 << i)) > 0) {
          ls.Add((i + 1).ToString());
        }
      }
      this.DayCycle.text = TextLocalization.Language.text("ForEachMonth").Replace("[N]", string.Join(", ", ls.ToArray()));
    } else {
      for (int i = 0; i < 7; ++ i) {
        if ((mask & (1 << i)) > 0) {
          ls.Add(TextLocalization.Language.text("day" + i.ToString()));
        }
      }
      this.DayCycle.text = string.Join(", ", ls.ToArray());
    }
    SetActive(true);
  }

  /// <summary>
  /// idx is set by the last Setup, so a recycled row opens the contract it currently shows.
  /// </summary>
  public void OnButton() {
    TorvezaMain.Instance.contractDetails.Setup(this.idx);
  }
}
