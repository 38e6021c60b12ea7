/*
 * Panel for naming a new save. On Start it moves the camera to a set view, opens the on-screen
 * keyboard and subscribes Dunnit to the keyboard's action. Dunnit closes both panels, stores the
 * typed text as the player name and opens the player creator. Pressing cancel restarts the app.
 */
using UnityEngine;
using UnityEngine.UI;
using static Prime31.ZestKit.ZestKit;
public class UI_SaveFileCreator2 : UI_Panel, IRecordInstance
{
    public static UI_SaveFileCreator2 instance;
    public CameraSetting cs;
    public void RecordInstance()
    {
        instance = this;
    }

    private void Start()
    {
        if (CameraLerp.instance != null)
            CameraLerp.instance.SwitchState(cs);

        // GetPanel must create the keyboard before the next line reads its static instance to
        // subscribe.
        UIManager.I().GetPanel<UI_NewOnScreenKeyboard>(null, 1).Init("", false);

        UI_NewOnScreenKeyboard.instance.action += Dunnit;
    }

    void Update()
    {
        if (InputController.I().CancelBtn())
            DebugGUI.RestartApp();
    }

    public void Dunnit(string output)
    {
        BeginClose(UILibrary.Get().slidingTween);

        if (UI_NewOnScreenKeyboard.instance != null)
        {
            UI_NewOnScreenKeyboard.instance.BeginClose();
        }
        
        InventoryManager.I().playerName = output;
        UIManager.I().GetPanel<UI_PlayerCreator>();
    }
}
