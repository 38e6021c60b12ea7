/*
 * A single tooltip, reached through the static instance, that shows a main message plus up to four
 * button hints, each in its own sized group. It stays visible only while ShowTooltip keeps being
 * called: every call stamps lastCall with the current frame, and Update sets the canvas group
 * alpha to zero once more than two frames pass without one. Text, group widths and visibility are
 * rebuilt only when the source changes. For the same source only the timestamp moves on, while Pos
 * re-anchors the tooltip to the source on every shown frame. ForceRefresh clears lastSrc so the
 * next call rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Tooltip : UI_Panel, IRecordInstance
{
    public static UI_Tooltip instance;
    public RectTransform a_grp;
    public RectTransform x_grp;
    public RectTransform y_grp;
    public RectTransform b_grp;
    
    public RectTransform main;
    public TMP_Text main_text;
    public TMP_Text x_text;
    public TMP_Text a_text;
    public TMP_Text y_text;
    public TMP_Text b_text;

    public float yOffset;

    public float xOffset;

    public int version;

    public RectTransform globalBG;

    /// <summary>
    /// Frame of the last ShowTooltip call; a call on frame 100 keeps the tooltip shown through
    /// frame 102 and hides it from frame 103.
    /// </summary>
    int lastCall = 0;    

    public float widthMultiplier;
    public float padding;

    ToolTippableUI lastSrc;

    public Image mainSprite;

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
        // Repeated calls from the same source with content only refresh the timestamp and skip
        // measuring the text again.
        if(src == lastSrc && !Empty(src.tooltipMessage, src.aButton, src.xButton, src.yButton))
        {
            lastCall = Time.frameCount;
            return;
        }

        // lastSrc is set even for an empty source, and because lastCall is not stamped then,
        // Update keeps the panel hidden as well.
        lastSrc = src;
        if(Empty(src.tooltipMessage, src.aButton, src.xButton, src.yButton))
        {
            BeHidden();
            return;
        }

        UpdateText(main, main_text, src.tooltipMessage);

        UpdateText(x_grp, x_text, src.xButton);
        UpdateText(a_grp, a_text, src.aButton);
        UpdateText(y_grp, y_text, src.yButton);
        UpdateText(b_grp, b_text, src.bButton);

        x_grp.gameObject.SetActive(src.xButton != "");
        a_grp.gameObject.SetActive(src.aButton != "");
        y_grp.gameObject.SetActive(src.yButton != "");
        b_grp.gameObject.SetActive(src.bButton != "");

        if(mainSprite != null)
        {
            mainSprite.enabled = src.tooltipMessage != "";
        }

        Pos();

        if(globalBG != null)
            MatchGlobalBGSize();

        lastCall = Time.frameCount;
    }

    RectTransform[] grpsAsArr;
    void MatchGlobalBGSize()
    {
        if(grpsAsArr == null)
            grpsAsArr = new RectTransform[]{a_grp, x_grp, y_grp, b_grp};

        // The background starts at the first active group in the order a, x, y, b. Its width is
        // the sum of all active group widths, at a fixed height of 46.
        globalBG.position = 
            a_grp.gameObject.activeSelf ? a_grp.position :
            x_grp.gameObject.activeSelf ? x_grp.position :
            y_grp.gameObject.activeSelf ? y_grp.position :
            b_grp.position;

        float summedWidth = 0;
        for(int i=0; i<grpsAsArr.Length; i++)
        {
            if(grpsAsArr[i].gameObject.activeSelf)
                summedWidth += grpsAsArr[i].sizeDelta.x;
        }

        globalBG.sizeDelta = new Vector2(summedWidth, 46);

        // With no active group the summed width is 0, so the background is switched off.
        globalBG.gameObject.SetActive(summedWidth > 1);
    }

    void Pos()
    {
        main.position = lastSrc.transform.position;
        main.anchoredPosition += Vector2.right * xOffset;
        // A depthIfApplicable of -1 means no depth was given, so -800 is used on Z.
        main.anchoredPosition3D += new Vector3(lastSrc.offset.x, lastSrc.offset.y, lastSrc.depthIfApplicable == -1 ? -800 : lastSrc.depthIfApplicable);

        if(globalBG != null)
            MatchGlobalBGSize();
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
        // The width is the text's preferred width, scaled and padded, and the height is kept; 100
        // with a multiplier of 1.2 and padding 20 gives 140.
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
