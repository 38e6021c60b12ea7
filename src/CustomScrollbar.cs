/*
 * Positions and sizes a scrollbar thumb (bar) inside its track (bg) so it follows one scroller
 * component, chosen each frame in the order scroller, simpleScroller, simpleScroller2. Each path
 * first decides whether scrolling is possible and shows or hides both Images only when that answer
 * changes. It then sets the thumb height to track height times the visible share of the content,
 * and the thumb offset to track height times the content's scroll share.
 */
using UnityEngine;

public class CustomScrollbar : MonoBehaviour {
	/// <summary>
	/// Holds the last applied visibility of bar and bg. Because it starts true, the first frame
	/// that finds no scrolling needed hides both.
	/// </summary>
	bool barShown=true;

    public Scroller scroller;
    public SimpleScroller simpleScroller;
    public SimpleScroller2 simpleScroller2;
    public RectTransform bar;
    public RectTransform bg;

    void Update() {
        if (scroller) {
            Update_Scroller();
        } else if (simpleScroller) {
            Update_SimpleScroller();
        } else  {
            // This branch runs whenever neither other scroller is assigned, so simpleScroller2
            // must be set in that case.
            Update_SimpleScroller2();
        }
    }

    private void Update_Scroller()
    {
        var dontNeedInThis = scroller.totalRows <= scroller.rowsOnScreen;

        // Image.enabled is written only when the answer changes, not on every frame.
        if (barShown != !dontNeedInThis)
        {
            bar.GetComponent<UnityEngine.UI.Image>().enabled = !dontNeedInThis;
            bg.GetComponent<UnityEngine.UI.Image>().enabled = !dontNeedInThis;
            barShown = !dontNeedInThis;
        }

        if (dontNeedInThis)
            return;

        // Example: with 4 rows on screen, 10 rows in total and cellSize 100, this is 400/1000 =
        // 0.4, so a 500-high track gets a 200-high thumb.
        var visibleDelta = scroller.HeightOfScrollView() / scroller.HeightOfScrollRect();

        float barSize = bg.sizeDelta.y * visibleDelta;

        bar.sizeDelta = new Vector2(bar.sizeDelta.x, barSize);

        // Continuing the example: content anchored at y 300 gives 0.3 and an offset of 150, and
        // after the two negations the thumb sits at y 150. Negative content positions clamp the
        // thumb to 0.
        var position = scroller.scrollRect.anchoredPosition.y / scroller.HeightOfScrollRect();
        float barOffset = bg.sizeDelta.y * position;

        barOffset = -barOffset;
        if (barOffset > 0)
            barOffset = 0;

        bar.anchoredPosition = new Vector2(bar.anchoredPosition.x, -barOffset);
    }

    private void Update_SimpleScroller()
    {

        // The bar is hidden only when the mask is strictly taller than the content; equal heights
        // show a thumb that fills the whole track.
        var dontNeedInThis = simpleScroller.MaskHeight() > simpleScroller.scrollRect.sizeDelta.y;

        if (barShown != !dontNeedInThis)
        {
            bar.GetComponent<UnityEngine.UI.Image>().enabled = !dontNeedInThis;
            bg.GetComponent<UnityEngine.UI.Image>().enabled = !dontNeedInThis;
            barShown = !dontNeedInThis;
        }

        if (dontNeedInThis)
            return;

        var visibleDelta = simpleScroller.MaskHeight() / simpleScroller.scrollRect.sizeDelta.y;

        float barSize = bg.sizeDelta.y * visibleDelta;

        bar.sizeDelta = new Vector2(bar.sizeDelta.x, barSize);

        var position = simpleScroller.scrollRect.anchoredPosition.y / simpleScroller.scrollRect.sizeDelta.y;
        float barOffset = bg.sizeDelta.y * position;

        barOffset = -barOffset;
        if (barOffset > 0)
            barOffset = 0;

        bar.anchoredPosition = new Vector2(bar.anchoredPosition.x, -barOffset);
    }

    private void Update_SimpleScroller2()
    {

        var dontNeedInThis = simpleScroller2.MaskHeight() > simpleScroller2.scrollRect.sizeDelta.y;

        // A disabled SimpleScroller2 also hides the bar, even when its content overflows.
        if (!dontNeedInThis && !simpleScroller2.enabled)
            dontNeedInThis = true;

        if (barShown != !dontNeedInThis)
        {
            bar.GetComponent<UnityEngine.UI.Image>().enabled = !dontNeedInThis;
            bg.GetComponent<UnityEngine.UI.Image>().enabled = !dontNeedInThis;
            barShown = !dontNeedInThis;
        }

        if (dontNeedInThis)
            return;

        var visibleDelta = simpleScroller2.MaskHeight() / simpleScroller2.scrollRect.sizeDelta.y;

        float barSize = bg.sizeDelta.y * visibleDelta;

        bar.sizeDelta = new Vector2(bar.sizeDelta.x, barSize);

        var position = simpleScroller2.scrollRect.anchoredPosition.y / simpleScroller2.scrollRect.sizeDelta.y;
        float barOffset = bg.sizeDelta.y * position;

        barOffset = -barOffset;
        if (barOffset > 0)
            barOffset = 0;


        // Unlike the other two paths, this one applies the clamped, non-positive offset as it is,
        // so the thumb moves down from the top of the track.
        bar.anchoredPosition = new Vector2(bar.anchoredPosition.x, barOffset);


        // Shrinks the thumb so it ends at the track's bottom: with a 500 track and the thumb at y
        // -400, 100 remains, so a 200 thumb becomes 100.
        var bottomEdge = bg.sizeDelta.y + bar.anchoredPosition.y;
        if (bar.sizeDelta.y > bottomEdge) {
            bar.sizeDelta = new Vector2(bar.sizeDelta.x, bottomEdge);
        }
    }









}
