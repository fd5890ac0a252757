/*
 * Shows MyInfo.tickets plus one extra row as a recycled scrolling list. Setup builds a small pool
 * of Ticket rows from the template and binds each row to an index. As the panel scrolls past
 * thresholds, Update shifts start by one, rebinds every row and moves the panel back one row so
 * the view holds still. Setup must run before Update flips, because Refresh uses the array that
 * Setup builds.
 */
using UnityEngine;

public class TicketList : MBehaviour {
    public Ticket template;
    private int buttonCount;
    Ticket[] buttonCache = new Ticket[0];
    Ticket[] buttons;

    public UIPanel myPanel;
    public Transform panelTrans;
    public float rowHeight = 420;
    int start = 0;

    public UIScrollBar scrollBar;
    bool scrollBarOn = false;

    int buttonOnScreen;
    float scrollStartOffset;
    float scrollEnd;

    public void Setup() {
        TorvezaMain.OpenThis(this);

        // Reopening only hides the old rows, while the first open measures the viewport; for
        // example, a clip height of 1000 and rowHeight 420 give buttonOnScreen 3 and scrollEnd
        // 1260-1000=260.
        if (buttons != null) {
            foreach (Ticket c in buttons) {
                c.SetActive(false);
            }
        } else {
            buttonOnScreen = Mathf.CeilToInt(myPanel.baseClipRegion.w / rowHeight);
            scrollStartOffset = -panelTrans.localPosition.y;
            scrollEnd = rowHeight * (buttonOnScreen) - myPanel.baseClipRegion.w;
        }
        // The pool is the visible rows plus two spares, capped at the row count, so with 2 tickets
        // the 5 becomes 3.
        buttonCount = Mathf.CeilToInt(myPanel.baseClipRegion.w / rowHeight) + 2; // + 버퍼2
        if (buttonCount > MyInfo.tickets.Count + 1) {
            buttonCount = MyInfo.tickets.Count + 1; // 새로만들기 버튼까지 +1
        }

        buttons = new Ticket[Mathf.Max(buttonCount, 1)];

        // Each open fills the rows from the first row again.
        start = 0;
        buttons[0] = template;
        buttons[0].Setup(0);
        for (var i = 1; i < buttons.Length; i++) {
            // Pooled instances are reused and only rows beyond the cache are instantiated, and the
            // cache only ever grows.
            if (i >= buttonCache.Length) {
                buttons[i] = Instantiate(template);
                buttons[i].transform.parent = template.transform.parent;
                buttons[i].transform.localScale = template.transform.localScale;
            } else {
                buttons[i] = buttonCache[i];
            }
            buttons[i].transform.localPosition = template.transform.localPosition + Vector3.up * rowHeight * -i;
            buttons[i].Setup(start + i);
        }

        if (buttons.Length > buttonCache.Length) {
            buttonCache = buttons;
        }
        SetActive(true);
        ToggleScrollBar(MyInfo.tickets.Count + 1 >= buttonOnScreen);
    }

    void Refresh() {
        for (var i = 0; i < buttons.Length; i++) {
            buttons[i].Setup(start + i);
        }
    }

    void Update() {
        // Once the panel has scrolled more than 2.5 rows, the next index comes in. The one-row gap
        // to the 1.5 threshold keeps a flip from undoing itself, since flipDown lowers y by
        // exactly one row.
        if (start + buttonCount < MyInfo.tickets.Count + 1 && panelTrans.localPosition.y > rowHeight * 2.5f) {
            flipDown();
        } else if (start > 0) {
            if (panelTrans.localPosition.y < rowHeight * 1.5f) {
                flipUp();
            }
        }

        if (scrollBarOn) {
            if (MyInfo.tickets.Count + 1 == buttonOnScreen) {
                scrollBar.value = (panelTrans.localPosition.y + scrollStartOffset) / scrollEnd;
            } else if (MyInfo.tickets.Count + 1 == buttonOnScreen + 1) {
                scrollBar.value = (panelTrans.localPosition.y + scrollStartOffset) / (scrollEnd + rowHeight);
            } else if (MyInfo.tickets.Count + 1 == buttonOnScreen + 2) {
                scrollBar.value = (panelTrans.localPosition.y + scrollStartOffset) / (scrollEnd + rowHeight * 2);
            } else {
                // Adding rowHeight*start undoes the flip shifts. With 10 rows and 3 visible, the
                // denominator is 260+420*7=3200.
                scrollBar.value = (panelTrans.localPosition.y + scrollStartOffset + rowHeight * start) / (scrollEnd + rowHeight * (MyInfo.tickets.Count + 1 - buttonOnScreen));
            }
        }
    }

    void flipDown() {
        start++;
        Refresh();
        // Panel position and clip offset move together, so the content looks still while the rows
        // show the next indices.
        panelTrans.localPosition -= new Vector3(0, rowHeight, 0);
        myPanel.clipOffset += new Vector2(0, rowHeight);
    }

    void flipUp() {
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
