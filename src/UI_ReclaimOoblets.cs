/*
 * Panel that offers the choice to run home or rejoin. Each button stores its choice as a string in
 * the static lastChosenChoice and closes the panel. Init disables rejoin after a failed quest, and
 * RejoinButton ignores presses while that button is disabled. IsClosedOrClosing lets other code
 * poll until the choice has been made.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Prime31.ZestKit.ZestKit;

public class UI_ReclaimOoblets : UI_Panel, IRecordInstance
{
    public static UI_ReclaimOoblets instance;
    public static string lastChosenChoice;
    public AltButtonJuice2 runHomeButton;
    public AltButtonJuice2 rejoinButton;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init(bool questSuccess)
    {
        if (!questSuccess)
        {
            rejoinButton.Disable();
        }
    }

    public void RunHomeButton()
    {
        lastChosenChoice = "runHome";
        BeginClose();
    }

    public void RejoinButton()
    {
        if (rejoinButton.IsDisabled())
            return;

        lastChosenChoice = "rejoin";
        BeginClose();
    }

    /// <summary>
    /// A missing instance counts as closed, so pollers don't wait on a panel that was never opened.
    /// </summary>
    public static bool IsClosedOrClosing()
    {
        if (instance == null)
            return true;

        if (instance.closing)
            return true;

        return false;
    }

}
