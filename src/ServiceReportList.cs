/*
 * Shows MyInfo.reports in a scrolling panel with only a few reusable rows. Setup sizes and places
 * the rows from the template and fills them from the first report. Update watches the panel's
 * scroll position. flipDown and flipUp shift the window of reports by one row while moving the
 * panel and clip offset the opposite way, so the view appears not to jump. The scroll bar value is
 * worked out from the position plus the rows already flipped past.
 */
using UnityEngine;

public class ServiceReportList : MBehaviour {
    public ServiceReport template;
    public float rowHeight = 276f;
    private int buttonCount;
    /// <summary>
    /// The largest set of rows built so far. Later Setup calls reuse these rows and instantiate
    /// only the extra ones.
    /// </summary>
    private ServiceReport[] buttonCache = new ServiceReport[0];
    private ServiceReport[] buttons;

    public UIPanel myPanel;
    public Transform panelTrans;
    private int start;

    public UIScrollBar scrollBar;
    private bool scrollBarOn;
    private int buttonOnScreen;
    private float scrollStartOffset;
    private float scrollEnd;

    public void Setup() {
        TorvezaMain.OpenThis(this);

        if(buttons!=null) {
            foreach(ServiceReport b in buttons)
                b.SetActive(false);
        } else {
            // Measured only on the first Setup. This is the number of rows that fit, rounded up: a
            // clip height of 1000 with 276-pixel rows gives 4.
            buttonOnScreen = Mathf.CeilToInt(myPanel.baseClipRegion.w/rowHeight);
            scrollStartOffset = -panelTrans.localPosition.y;
            // How far the last visible row hangs past the clip. With the numbers above, 4*276-1000
            // = 104.
            scrollEnd = rowHeight*buttonOnScreen-myPanel.baseClipRegion.w;
        }

        // Two spare rows allow recycling, so 4+2 = 6 here, capped at the number of reports.
        buttonCount = Mathf.CeilToInt(myPanel.baseClipRegion.w/rowHeight)+2;
        if(buttonCount>MyInfo.reports.Count) {
            buttonCount = MyInfo.reports.Count;
        }
        
        // Always at least one, so the template slot exists even when there are no reports.
        buttons = new ServiceReport[Mathf.Max(buttonCount, 1)];

        // Each open fills the rows from the first report again.
        start = 0;
        buttons[0] = template;
        if(MyInfo.reports.Count>0) {
            buttons[0].Setup(0);
        } else {
            buttons[0].SetActive(false);
        }
        for(int a=1; a<buttons.Length; a++) {
            if(a>=buttonCache.Length) {
                buttons[a] = Instantiate(template);
                buttons[a].transform.parent = template.transform.parent;
                buttons[a].transform.localScale = template.transform.localScale;
            } else {
                buttons[a] = buttonCache[a];
            }
            // Rows are stacked downward, one rowHeight apart below the template.
            buttons[a].transform.localPosition = template.transform.localPosition+Vector3.up*rowHeight*(-a);
            buttons[a].Setup(start+a);
        }

        // The cache only grows, so rows built once are kept for later opens.
        if(buttons.Length>buttonCache.Length)
            buttonCache = buttons;

        SetActive(true);
        ToggleScrollBar(MyInfo.reports.Count>=buttonOnScreen);
    }

    private void Refresh() {
        for(int a=0; a<buttons.Length; a++) {
            buttons[a].Setup(start+a);
        }
    }

    private void Update() {
        // The thresholds leave a gap between them. At rowHeight 276, a flip down happens past 690
        // and moves the panel from, say, 700 to 424. That is still above the 414 limit for
        // flipping up, so the panel does not flip back.
        if(start+buttonCount<MyInfo.reports.Count) {
            if(panelTrans.localPosition.y>rowHeight*2.5f) {
                flipDown();
            }
        }
        if(start>0) {
            if(panelTrans.localPosition.y<rowHeight*1.5f) {
                flipUp();
            }
        }

        if(scrollBarOn) {
            // In these three cases every report has its own row, so start stays 0 and the divisor
            // is just the total scroll distance.
            if(MyInfo.reports.Count==buttonOnScreen) {
                scrollBar.value = (panelTrans.localPosition.y+scrollStartOffset)/scrollEnd;
            } else if(MyInfo.reports.Count==buttonOnScreen+1) {
                scrollBar.value = (panelTrans.localPosition.y+scrollStartOffset)/(scrollEnd+rowHeight);
            } else if(MyInfo.reports.Count==buttonOnScreen+2) {
                scrollBar.value = (panelTrans.localPosition.y+scrollStartOffset)/(scrollEnd+rowHeight*2);
            } else {
                // rowHeight*start adds back the distance taken out by each flipDown, so the value
                // keeps growing smoothly across flips.
                scrollBar.value = (panelTrans.localPosition.y+scrollStartOffset+rowHeight*start)/(scrollEnd+rowHeight*(MyInfo.reports.Count-buttonOnScreen));
            }
        }
    }

    private void flipDown() {
        start++;
        Refresh();
        panelTrans.localPosition -= new Vector3(0, rowHeight, 0);
        myPanel.clipOffset += new Vector2(0, rowHeight);
    }

    private void flipUp() {
        start--;
        Refresh();
        panelTrans.localPosition += new Vector3(0, rowHeight, 0);
        myPanel.clipOffset -= new Vector2(0, rowHeight);
    }

    public void ToggleScrollBar(bool enable) {
        scrollBarOn = enable;
        scrollBar.gameObject.SetActive(enable);
    }
}
