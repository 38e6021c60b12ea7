/*
 * Presents a list of battle moves one at a time in a reveal modal. Go picks a random tint, resets
 * the position, fills the header texts and starts GoRoutine, which animates the circle and the
 * name box with the tunable ease, duration and wait fields before showing the first move. GetItems
 * advances through the list, and the advancing flag lets only one advance run at a time; after a
 * short realtime pause it shows the next move, or scales the renderers away and closes once past
 * the last. Update eases the current move's spinner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Prime31.ZestKit;

public class UI_JunkGet_BattleMove : UI_Panel, IRecordInstance
{
    public static UI_JunkGet_BattleMove instance;
    public Transform circle;

    public EaseType ease1;
    public EaseType ease2;
    public EaseType ease3;
    public EaseType ease4;
    public float duration1;
    public float duration2;
    public float duration3;
    public float duration4;
    public float wait1;
    public float wait2;
    public float wait3;
    public float wait4;
    public Transform creatureNameBox;

    /// <summary>
    /// GoRoutine shows index 0, so the array passed to Go must not be empty.
    /// </summary>
    BattleMove_New[] allMoves;

    public Transform meshHook;
    int showingIndex = 0;
    int numberOfItems;
    bool advancing;

    public Image modalTexture;

    public Color[] modalColors;

    public TMP_Text[] headerTexts;

    SpinAThing spinner;

    public TMP_Text itemName;      
    public UI_List uiMeshes;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Go(BattleMove_New[] moves, string msg, string msg2)
    {
        // The integer Random.Range excludes its upper bound, so any index of modalColors can be
        // picked.
        modalTexture.color = modalColors[Random.Range(0, modalColors.Length)];

        showingIndex = 0;
        advancing = false;

        allMoves = moves;
        numberOfItems = moves.Length;

        StartCoroutine(GoRoutine());

        // Headers 0 and 1 both get msg and headers 2 and 3 get msg2; only header 1 is coloured as
        // rainbow text.
        headerTexts[0].text = msg;
        headerTexts[1].text = msg;
        headerTexts[2].text = msg2;
        headerTexts[3].text = msg2;

        RainbowText.RenderRainbowText(GraphicsLibrary.Get().rainbowText, headerTexts[1]);
    }

    IEnumerator GoRoutine()
    {
        circle.ZKlocalScaleTo(Vector3.one, duration3).setEaseType(ease3).setIsTimeScaleIndependent().start();

        yield return new WaitForSecondsRealtime(wait2);
        
        ((RectTransform)creatureNameBox).ZKanchoredPositionTo(new Vector2(0, 266.7f), duration2).setIsTimeScaleIndependent().setEaseType(ease2).start();
        creatureNameBox.transform.ZKlocalScaleTo(Vector3.one, duration2).setEaseType(ease2).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(wait1);

        ShowMove(allMoves[showingIndex]);
    }

    public void ShowMove(BattleMove_New move)
    {
        // The list is reset to a single renderer on every call, so only the current move is shown.
        UI_BattleMoveRenderer2 rend = GetMoveRenderer(1)[0];

        rend.Render(move);

        //get spinner
        spinner = rend.GetComponentInChildren<SpinAThing>();

        //set name
        itemName.text = move.visualName;
        
        AudioManager.I().PlaySequence(AudioLibrary.Get().junkGet);
    }

    public override void OnPanelIsClosing()
    {
        // Clears the XP earn flag when the panel starts closing.
        UI_OobletEarnXP.earnRoutineInProgress = false;
    }

    IEnumerator Done()
    {
        foreach (var i in GetComponentsInChildren<UI_BattleMoveRenderer2>())
        {
            i.transform.ZKlocalScaleTo(Vector3.zero, 0.3f).setIsTimeScaleIndependent().start();
        }

        yield return new WaitForSecondsRealtime(0.1f);

        BeginClose();
    }

    private void Update()
    {
        if(spinner == null)
        {
            return;
        }

        float spd = 50f;
        float t = 1.5f;

        // The spinner is eased toward speed 50 at rate 1.5; once it is within 45 degrees of rest
        // and slower than 100, the target becomes 0 at rate 3 so it settles; at 60 fps a rate of 3
        // closes about 5% of the gap per frame.
        if(Quaternion.Angle(spinner.transform.localRotation, Quaternion.identity) < 45f)
        {
            if (spinner.speed < 100f)
            {
                spd = 0f;
                t = 3f;
            }
        }

        spinner.speed = Mathf.Lerp(spinner.speed, spd, Time.unscaledDeltaTime * t);
    }

    UI_BattleMoveRenderer2[] GetMoveRenderer(int quantity)
    {
        // The list is reset before resizing, so earlier renderers are cleared first.
        uiMeshes.Reset();

        uiMeshes.ResizeTo(quantity);
        UI_BattleMoveRenderer2[] rendMeshes = new UI_BattleMoveRenderer2[quantity];

        for (int i = 0; i < quantity; i++)
        {
            rendMeshes[i] = uiMeshes.items[i].GetComponent<UI_BattleMoveRenderer2>();
        }
        return rendMeshes;
    }

    public void GetItems()
    {
        // Advancing is refused while opening, closing, or during another advance.
        if (opening || closing || advancing)
        {
            return;
        }

        advancing = true;
        StartCoroutine(GetItemsRoutine());
    }

    IEnumerator GetItemsRoutine()
    {
        // The index moves before the wait, and advancing stays true throughout; after the last
        // move it is never cleared, so any later press is ignored while the panel closes.
        showingIndex++;

        yield return new WaitForSecondsRealtime(0.3f);

        if (showingIndex >= numberOfItems)
        {
            StartCoroutine(Done());
        }
        else
        {
            ShowMove(allMoves[showingIndex]);
            advancing = false;
        }
    }

    public static bool ClosedOrClosing()
    {
        if (instance == null)
        {
            return true;
        }

        if (instance.closing)
        {
            return true;
        }

        return false;
    }
}
