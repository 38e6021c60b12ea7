/*
 * Shows a reward popup for a list of inventory cells or an amount of gummies, and grants each one
 * when the player confirms. A Go overload sets the state (contents or money, index, count) and
 * starts GoRoutine. GoRoutine animates the circle and name box, then displays the first entry. The
 * gimme button calls GetItems, which grants the shown entry, advances showingIndex and either
 * shows the next cell or begins closing. The gettingItems flag is cleared each time an entry is
 * displayed, so one grant runs per shown entry.
 */
using Prime31.ZestKit;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_JunkGetScreen : UI_Panel, IRecordInstance
{
    public static UI_JunkGetScreen instance;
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
    InventoryCell[] _contents;
    public Transform meshHook;
    public Button gimmeButton;
    int showingIndex;
    /// <summary>
    /// True from a confirm press until the next entry is displayed; GetItems ignores presses while
    /// it is set.
    /// </summary>
    bool gettingItems;
    /// <summary>
    /// When nonzero, GetItemsRoutine receives this amount instead of adding a cell; the cell
    /// overloads of Go leave it unchanged.
    /// </summary>
    public int money;
    int numberOfItems;
    public Image modalTexture;
    public Color[] modalColors;

    public TMP_Text[] headerTexts;
    public TMP_Text itemName;
    public void RecordInstance()
    {
        instance = this;
    }

    public void Go(string itemName)
    {
        // Picks one modal tint at random; the int overload of Random.Range excludes its upper
        // bound, so the index stays inside modalColors.
        modalTexture.color = modalColors[Random.Range(0, modalColors.Length)];

        // Wraps the named item in a single cell of amount 1 and shows it with the default header.
        InventoryCell[] cells = new InventoryCell[1] { new InventoryCell() };
        cells[0].amt = 1;
        cells[0].template = FullItemLibrary.Get().GetItem(itemName);
        Go(cells, "whoa lookit this junk!");
    }

    public void Go(int m)
    {
        money = m;
        showingIndex = 0;
        // Money counts as one entry, so one confirm press grants it and closes.
        numberOfItems = 1;
        StartCoroutine(GoRoutine());

        string t = "gummies!";
        foreach (var h in headerTexts)
        {
            h.text = t;
        }

        // Only the second header text is rendered as rainbow text; the others keep plain text.
        RainbowText.RenderRainbowText(GraphicsLibrary.Get().rainbowText, headerTexts[1]);
    }

    public void Go(InventoryCell[] contents, string msg = "whoa lookit this junk!")
    {
        showingIndex = 0;
        _contents = contents;
        numberOfItems = contents.Length;
        StartCoroutine(GoRoutine());
        foreach (var h in headerTexts)
        {
            h.text = msg;
        }
        RainbowText.RenderRainbowText(GraphicsLibrary.Get().rainbowText, headerTexts[1]);
    }

    IEnumerator GoRoutine()
    {
        // Every tween and wait here uses unscaled time, so the sequence plays even while the
        // game's time scale is zero.
        circle.ZKlocalScaleTo(Vector3.one, duration3).setEaseType(ease3).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(wait2);
        ((RectTransform)creatureNameBox).ZKanchoredPositionTo(new Vector2(0, 270), duration2).setIsTimeScaleIndependent().setEaseType(ease2).start();
        creatureNameBox.transform.ZKlocalScaleTo(new Vector3(1, 1, 1), duration2).setEaseType(ease2).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(wait1);

        // With no cells and a positive amount, gummies are shown and the routine ends before
        // _contents is indexed.
        if (_contents == null || _contents.Length == 0)
        {
            if (money > 0)
            {
                ShowMoney();
                yield break;
            }
        }

        ShowInventoryItem(_contents[showingIndex], showingIndex);
    }

    public override void OnPanelIsClosing()
    {
        var renders = GetComponentsInChildren<RenderUIMesh>();
        foreach (var r in renders)
        {
            r.End();
        }
    }

    void ShowInventoryItem(InventoryCell c, int i)
    {
        var m = GetComponentInChildren<RenderUIMesh>();

        // The item's own junk-get multiplier is doubled; a multiplier of 1.5 gives a size of 3.
        m.sizeMultiplier = 2 * c.template.GetJunkGetSizeMultiplier();
        AudioManager.I().PlaySequence(AudioLibrary.Get().junkGet);

        // Items with a replacement texture render with that texture, passing null in place of the
        // swatch.
        if (c.template.useReplacementTexture)
        {
            m.Render(c.template.GetMesh(), null, c.template.GetTexture());
        }
        else
        {
            m.Render(c.template.GetMesh(), GraphicsLibrary.Get().biggerSwatch);
        }
       
        itemName.text = c.template.DisplayName();
        // Clearing the flag here lets GetItems accept a press for this entry.
        gettingItems = false;

        gimmeButton.gameObject.SetActive(true);
        InputController.I().SelectThis(gimmeButton.gameObject);
    }

    void ShowMoney()
    {
        AudioManager.I().PlaySequence(AudioLibrary.Get().junkGet);
        GetComponentInChildren<RenderUIMesh>().Render(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);
        itemName.text = money.ToString() + " gummies";
        gettingItems = false;

        gimmeButton.gameObject.SetActive(true);
        InputController.I().SelectThis(gimmeButton.gameObject);
    }

    public void GetItems()
    {
        if (gettingItems)
        {
            return;
        }
        gettingItems = true;
        StartCoroutine(GetItemsRoutine());
    }

    IEnumerator GetItemsRoutine()
    {
        if (money == 0)
        {
            // Grants the cell at the current index with its amount, before the index moves on.
            InventoryManager.I().playerInventory.Add(_contents[showingIndex].template, _contents[showingIndex].amt);
        }
        else
        {
            InventoryManager.I().RecieveMoney(money);
        }

        // With 3 cells, successive presses grant indices 0, 1 and 2; after the third, showingIndex
        // is 3 and the panel begins closing.
        showingIndex++;
        yield return new WaitForSecondsRealtime(0.3f);


        if (showingIndex >= numberOfItems)
        {
            BeginClose();
            yield break;
        }
        else
        {
            ShowInventoryItem(_contents[showingIndex], showingIndex);
        }
    }

    /// <summary>
    /// True when no panel has recorded itself or the recorded one is closing.
    /// </summary>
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
