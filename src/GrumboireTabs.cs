/*
 * Lays out one tab per Grumboire page and marks the chosen page's tab with the first color and
 * scale entry plus a pop, while the other tabs use the second entry. Nothing is redone when the
 * page is unchanged.
 */
using TMPro;
using UnityEngine;

public class GrumboireTabs : MonoBehaviour
{
    public void PageUpdate(UILibrary.GrumboirePage page)
    {
        if ((int)page == currentPage) { return; }
        currentPage = (int)page;

        for (int i = 0; i < UILibrary.Get().grumboirePages.Length; i++)
        {
            bool expand = false;
            if (UILibrary.Get().grumboirePages[i] == page)
            {
                expand = true;
            }

            // For example, with yOffset 5, tab 1 sits at y 10 when unselected and at y 0 when
            // selected.
            tabs[i].transform.localPosition = new Vector3(
                (i + 1) * xOffset,
                expand ? 0 : (i + 1) * yOffset,
                (i + 1) * zOffset
                );

            texts[i].color = colors[expand ? 0 : 1];
            tabs[i].localScale = Vector3.one * scale2 * scale[expand ? 0 : 1];

            if (expand)
            {
                HelperMonkey.I().PopThis(tabs[i] as RectTransform, false, 1);
            }
        }
    }

    public Transform[] tabs;
    public TMP_Text[] texts;
    public Color[] colors;
    public float[] scale;
    public float scale2;
    public float xOffset, yOffset, zOffset;
    
    int currentPage = -1;
}
