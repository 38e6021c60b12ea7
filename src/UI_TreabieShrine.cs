/*
 * Lets the player pick an edible item to place at a treabie shrine. Init switches the game into
 * cutscene state with the camera on the shrine, sizes the grid, then fills the list. Selecting an
 * item moves a tooltip onto it, and submitting passes the item to the shrine for confirmation.
 * Cancel restores the default camera and normal state before closing.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_TreabieShrine : UI_Panel, IRecordInstance
{
    public static UI_TreabieShrine instance;
    public ListBehaviourHandler lbh;
    List<CollectableItem> treabies;
    public GameObject tooltip2;
    public GameObject noTreabies;
    public TMPro.TMP_Text header;
    public CameraSetting setting;
    public RectTransform bg;
    public ContainedText ttHeader;
    public ContainedText ttDescription;
    private TreabieShrine shrine;

    public void RecordInstance()
    {
        instance = this;
    }
    public void Init(TreabieShrine sh)
    {
        this.shrine = sh;
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        CameraLerp.InstantSwitch(shrine.transform, setting);

        treabies = InventoryManager.PlayerInv().GetFilteredItemList_ByTag(ItemTag.oobletEat);

        // Grid columns are half the item count rounded up, with a minimum of 3, and the background
        // is 100 units wide per column. For example, 7 items give 4 columns and width 400, while 2
        // items give 3 columns and width 300. Sizing runs before the empty check, so an empty
        // shrine still gets the 3-column frame.
        float horiz = Mathf.Ceil(treabies.Count * 0.5f);
        if (horiz < 3)
        {
            horiz = 3;
        }

        bg.GetComponentInChildren<GridLayoutGroup>().constraintCount = Mathf.RoundToInt(horiz);
        bg.sizeDelta = new Vector2(100*horiz, 264);

        if (treabies.Count == 0)
        {
            tooltip2.SetActive(false);
            noTreabies.SetActive(true);
            return;
        }
        lbh.renderDelegate += Render;
        lbh.submitDelegate += Submit;
        lbh.selectDelegate += Select;
        lbh.deselectDelegate += Deselect;
        lbh.FillList(treabies.Count);
        
    }

    private void Select(int index, Transform root)
    {
        tooltip2.SetActive(true);
        tooltip2.transform.position = root.position;
        ttHeader.SetText(treabies[index].DisplayName());
        
        // Items that are not a HarvestedItem show "err" as their description.
        HarvestedItem hitem = treabies[index] as HarvestedItem;
        ttDescription.SetText(hitem == null ? "err" : hitem.TreabieDesc());
    }

    private void Deselect(int index, Transform root)
    {
        tooltip2.SetActive(false);
    }

    private void Render(int index, Transform root)
    {
        root.Find("btn/img").GetComponent<Image>().sprite = treabies[index].Sprite;
        int count = InventoryManager.PlayerInv().NumberOfThisItem(treabies[index]);
        root.Find("quant/txt").GetComponent<TMPro.TMP_Text>().text = count.ToString();
    }
    private void Update()
    {
        if (closing)
        {
            return;
        }
        // Cancel is ignored while a confirmation dialog is open, so pressing cancel there does not
        // also close the shrine.
        if(!UI_ConfirmationDialog.ClosedOrClosing())
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            Cancel();
        }
    }
    public void Cancel()
    {
        CameraLerp.InstantDefault();
        GameManager.I().GoToNormalState();
        BeginClose();
    }
    public void Submit(int index, Transform root)
    {
        // Submitting only hands the item to the shrine for confirmation; this panel stays open.
        shrine.ConfirmPlaceTreabie(treabies[index]);
    }
    public static bool ClosingOrClosed()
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
