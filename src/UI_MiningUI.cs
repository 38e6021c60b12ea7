/*
 * Records itself as the static instance. Each frame it requests the UI_EnergyHUD panel from
 * UIManager while none exists, and CloseIfInstanced begins closing only a panel that isn't already
 * closing.
 */
using UnityEngine;
using TMPro;

public class UI_MiningUI : UI_Panel, IRecordInstance
{
    public static UI_MiningUI instance;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Update()
    {
        if (UI_EnergyHUD.instance == null)
        {
            UIManager.I().GetPanel<UI_EnergyHUD>();
        }
    }

    public static void CloseIfInstanced()
    {
        if (instance == null)
            return;
        if (!instance.closing)
            instance.BeginClose();
    }
}
