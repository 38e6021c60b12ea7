/*
 * HUD that tracks a reconstitooter on screen and shows its slurry count and the progress of the
 * item it is processing. Update reads the machine and its data every frame, so Init must supply
 * both before the panel updates.
 */
using TMPro;
using UnityEngine;


public class UI_ReconstitooterHUD : UI_Panel, IRecordInstance
{
    public static UI_ReconstitooterHUD instance;

    public Canvas cvs;

    NewReconstitooter rec;
    RegionData.ReconstitooterData recDat;
    public TMP_Text slurryNum;
    public UI_LinearMeter meter;
    public RectTransform indicator;

    public void RecordInstance()
    {
        instance = this;
    }

    public static bool ClosedOrClosing()
    {
        // A missing instance counts as closed.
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

    public void Init(NewReconstitooter r, RegionData.ReconstitooterData dat)
    {
        this.rec = r;
        this.recDat = dat;
    }

    private void Update()
    {
        // The indicator is moved each frame to the screen position of the machine's top point.
        indicator.anchoredPosition = UIManager.I().ScreenPosition(rec.top.position, false, cvs);
        slurryNum.text = recDat.slurry.ToString();
        // Progress is measured against the slurry value of the first queued item. With an empty or
        // null queue, the meter is set to 0 of 1 and shows empty.
        if (recDat.processingItems != null && recDat.processingItems.Count > 0)
        {
            meter.SetValues(recDat.currentItem_progress, recDat.processingItems[0].slurryValue);
        }
        else
        {
            meter.SetValues(0, 1);
        }
    }
}
