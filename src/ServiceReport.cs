/// <summary>
/// Row for one MyInfo.reports entry chosen by index. It shows the date, the first five characters
/// of the finish time, the service name (or the follow-up label when ServiceType is 0) and the
/// staff. Pressing it opens that job's report page in the web view.
/// </summary>
public class ServiceReport : MBehaviour {
    private int idx;
    public UILabel DateTime;
    public UILabel ServiceName;
    public UILabel TechStaff;

    public void Setup(int _idx) {
        idx = _idx;
        SimpleJSON.JSONNode j = MyInfo.reports[idx];

        DateTime.text = (string)j["JobDate"] + "   " + ((string)j["FinishTime"]).Substring(0, 5);
        if(j["ServiceType"].AsInt==0)
            ServiceName.text = TextLocalization.Language.text("FollowUpOrder");
        else
            ServiceName.text = EnumInfo.Service[j["ServiceType"].AsInt]["Name"];

        TechStaff.text = j["StaffName"];

        SetActive(true);
    }

    public void OnButton() {
        SimpleJSON.JSONNode j = MyInfo.reports[idx];

        TorvezaMain.Instance.webview.Load(Server.server+"report.php?token="+MyInfo.token+"&ID="+(string)j["JobID"]+"&Type="+(string)j["Type"]);
    }
}
