/*
 * A single-box tooltip that uses the same frame-stamp scheme as UI_Tooltip. It stays visible only
 * while ShowTooltip is called at least every two frames; otherwise Update sets the canvas group
 * alpha to zero. It shows one line of text, sizes the box to the measured text width, and follows
 * the source's transform with the source's offset at a fixed Z of -800.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Tooltip_New : UI_Panel, IRecordInstance
{
    public static UI_Tooltip_New instance;

    public TMP_Text text;
    public Image sprite;
    public RectTransform box;
    public RectTransform grp;


    int lastCall = 0;    

    public float widthMultiplier;
    public float padding;

    ToolTippableUI lastSrc;


    public void Update()
    {
        if(Time.frameCount > lastCall + 2)
        {
            BeHidden();
        }
        else
        {
            BeShown();
        }
    }

    void BeShown()
    {
        if(lastSrc != null)
        {
            Pos();
        }
        GetCanvasGroup().alpha = 1f;
    }

    void BeHidden()
    {
        GetCanvasGroup().alpha = 0f;
    }

    public void RecordInstance()
    {
        instance = this;
    }

    bool Empty(string a, string b, string c, string d)
    {
        if(a == "" && b == "" && c == "" && d == "")
        {
            return true;

        }
        return false;
    }

    public void ShowTooltip(Vector3 position, ToolTippableUI src)
    {
        // For an unchanged source with content only the timestamp moves on; the text is measured
        // again only when the source changes or after ForceRefresh.
        if(src == lastSrc && !Empty(src.tooltipMessage, src.aButton, src.xButton, src.yButton))
        {
            lastCall = Time.frameCount;
            return;
        }

        lastSrc = src;
        if(Empty(src.tooltipMessage, src.aButton, src.xButton, src.yButton))
        {
            BeHidden();
            return;
        }

        // The box width follows the aButton text, or the tooltip message when aButton is empty.
        UpdateText(box, text, src.aButton != "" ? src.aButton : src.tooltipMessage);
        Pos();
        lastCall = Time.frameCount;
    }

    void Pos()
    {
        grp.position = lastSrc.transform.position;
        // The world position is copied from the source first, then the offset is added in anchored
        // coordinates on top of it.
        grp.anchoredPosition3D += new Vector3(lastSrc.offset.x, lastSrc.offset.y, -800);
    }

    void UpdateText(RectTransform container, TMP_Text t, string message)
    {
        if(t == null)
        {
            return;
        }

        t.text = message;
        t.ForceMeshUpdate();
        var cont = t.GetPreferredValues().x;    
        container.sizeDelta = new Vector2(cont * widthMultiplier + padding, container.sizeDelta.y);
        
    }

    public void ForceRefresh()
    {
        lastSrc = null;
    }

    public static void ForceRefresh_S()
    {
        if (instance == null)
        {
            return;
        }
        instance.ForceRefresh();
    }
}
