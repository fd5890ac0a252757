/*
 * Shows the contract list as a small pool of row objects that are recycled as the panel scrolls.
 * start is the contract index in the first pooled row, and each row shows start plus its own
 * position. Setup builds or reuses the pool from the first contract. Update watches the panel
 * position, shifts the window one row at a time through flipDown or flipUp, and drives the scroll
 * bar.
 */
using UnityEngine;
using SimpleJSON;

public class ContractList : MBehaviour {
  public Contracts template;

  private int buttonCount;
  private Contracts[] buttons;
  private Contracts[] buttonCache = new Contracts[0];

  public UIPanel myPanel;
  public Transform panelTrans;
  private int start;
  public float rowHeight = 430f;

  public UIScrollBar scrollBar;
  private bool scrollBarOn;
  private int buttonOnScreen;
  private float scrollStartOffset;
  private float scrollEnd;

  public void Setup() {
    TorvezaMain.OpenThis(this);

    if (this.buttons != null) {
      foreach (var b in this.buttons) {
        b.SetActive(false);
      }
    } else {
      // Measured only on the first Setup. Rows that fit the clip height are rounded up, e.g. 1000
      // / 430 gives 3. scrollEnd is their overflow, 3 × 430 − 1000 = 290.
      this.buttonOnScreen = Mathf.CeilToInt(myPanel.baseClipRegion.w / this.rowHeight);
      this.scrollStartOffset = -panelTrans.localPosition.y;
      this.scrollEnd = this.rowHeight * this.buttonOnScreen - myPanel.baseClipRegion.w;
    }

    // Two rows beyond the visible ones, capped at the contract count. The array keeps at least one
    // slot for the template.
    this.buttonCount = Mathf.CeilToInt(myPanel.baseClipRegion.w / this.rowHeight) + 2;
    if (this.buttonCount > MyInfo.contracts.Count) {
      this.buttonCount = MyInfo.contracts.Count;
    }

    this.buttons = new Contracts[Mathf.Max(this.buttonCount, 1)];

    // Each open fills the rows from the first contract again.
    this.start = 0;
    // The template itself is row 0, and it is hidden when there are no contracts.
    this.buttons[0] = this.template;
    
    if (MyInfo.contracts.Count > 0) {
      this.buttons[0].Setup(0);
    } else {
      this.buttons[0].SetActive(false);
    }

    for (int i = 1; i < this.buttons.Length; ++i) {
      if (i >= this.buttonCache.Length) {
        this.buttons[i] = Instantiate(this.template);
        this.buttons[i].transform.parent = this.template.transform.parent;
        this.buttons[i].transform.localScale = this.template.transform.localScale;
      } else {
        this.buttons[i] = this.buttonCache[i];
      }

      this.buttons[i].transform.localPosition = this.template.transform.localPosition + (Vector3.up * this.rowHeight * -i);
      this.buttons[i].Setup(this.start + i);
    }

    // The cache keeps the largest pool built so far, so its clones are reused on later opens.
    if (this.buttons.Length > this.buttonCache.Length) {
      this.buttonCache = this.buttons;
    }

    SetActive(true);

    ToggleScrollBar(MyInfo.contracts.Count >= this.buttonOnScreen);
  }

  void Refresh() {
    for (int i = 0; i < this.buttons.Length; ++i) {
      this.buttons[i].Setup(this.start + i);
    }
  }

  void Update() {
    if (this.start + this.buttonCount < MyInfo.contracts.Count) {
      // The thresholds are one row apart. With rowHeight 430, a flip down happens above y 1075 and
      // leaves y near 646, still above the 645 flip-up limit.
      if (this.panelTrans.localPosition.y > this.rowHeight * 2.5f) {
        flipDown();
      }
    }
    if (this.start > 0) {
      if (this.panelTrans.localPosition.y < this.rowHeight * 1.5f) {
        flipUp();

      }
    }

    if (this.scrollBarOn) {
      // With at most two extra contracts no flip happens, so the range grows by one row per extra
      // contract.
      if (MyInfo.contracts.Count == this.buttonOnScreen) {
        this.scrollBar.value = (this.panelTrans.localPosition.y + this.scrollStartOffset) / this.scrollEnd;
      } else if (MyInfo.contracts.Count == this.buttonOnScreen + 1) {
        this.scrollBar.value = (this.panelTrans.localPosition.y + this.scrollStartOffset) / (this.scrollEnd + this.rowHeight);
      } else if (MyInfo.contracts.Count == this.buttonOnScreen + 2) {
        this.scrollBar.value = (this.panelTrans.localPosition.y + this.scrollStartOffset) / (this.scrollEnd + this.rowHeight * 2);
      } else {
        // Rows passed through flips come back as rowHeight × start.
        this.scrollBar.value = (this.panelTrans.localPosition.y + this.scrollStartOffset + this.rowHeight * this.start) / (this.scrollEnd + this.rowHeight * (MyInfo.contracts.Count - this.buttonOnScreen));
      }
    }
  }

  /// <summary>
  /// The panel and the clip offset move one row in opposite directions, so the view stays still
  /// while each row shows the next contract.
  /// </summary>
  void flipDown() {
    this.start += 1;
    this.Refresh();
    this.panelTrans.localPosition -= new Vector3(0, this.rowHeight, 0);
    this.myPanel.clipOffset += new Vector2(0, this.rowHeight);
  }

  void flipUp() {
    this.start -= 1;
    this.Refresh();
    this.panelTrans.localPosition += new Vector3(0, this.rowHeight, 0);
    this.myPanel.clipOffset -= new Vector2(0, this.rowHeight);
  }

  public void ToggleScrollBar(bool enable) {
    this.scrollBarOn = enable;
    this.scrollBar.gameObject.SetActive(enable);
  }
}
