/*
 * Shows how many trash items the player holds. Boop refreshes it from anywhere without a reference
 * and does nothing when no instance is recorded. Refresh also pops the can icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_ReconstitootTooltip : UI_Panel, IRecordInstance
{
    public static UI_ReconstitootTooltip instance;

    public Transform canIndicator;
    public TMP_Text text;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Awake()
    {
        text.text = InventoryManager.PlayerInv().NumberOfThisItem(FullItemLibrary.Get().GetItem("TrashItem")).ToString();
    }

    public void Refresh()
    {
        HelperMonkey.I().PopThis(canIndicator, true, 1);
        text.text = InventoryManager.PlayerInv().NumberOfThisItem(FullItemLibrary.Get().GetItem("TrashItem")).ToString();
    }

    public static void Boop()
    {
        if (instance != null)
        {
            instance.Refresh();
        }
    }
}
