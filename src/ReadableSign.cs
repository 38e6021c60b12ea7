/*
 * Lets the player read a sign: a button-0 interaction shows the sign's text in an info dialog,
 * points the camera at cameraHook and switches the game into dialogue state.
 */
using UnityEngine;

public class ReadableSign : MonoBehaviour,IInteractable
{
    public string textToRead = "goobygabby";
    public Transform cameraHook;

    public void DetermineAction(PlayerInteraction i)
    {
        // Only a button index of 0 registers the read action.
        if (i.btnPress == 0)
        {
            i.completeAction += this.LookAtSign;
        }
    }

    public void LookAtSign(PlayerInteraction i)
    {
        // Returns early while dialogue is running or an info dialog is open, so a second press
        // cannot stack dialogs.
        if (GameManager.I().currentState == GameManager.GameState.dialogue) { return; }

        if (UI_InfoDialog.instance != null) { return; }
        UIManager.I().GetPanel<UI_InfoDialog>().ShowText(this.textToRead, false, 700f).onClose_defaultCameraState = true;;
        UI_InfoDialog.instance.onClose_normalGameMode = true;

        CameraLerp.instance.ChangeTarget(this.cameraHook);
        CameraLerp.instance.SwitchState("readingASign");
        CameraLerp.instance.Zoom(-1f);
        CameraLerp.instance.InstantSnapToState();
        CameraLerp.instance.Zoom(1f);

        GameManager.I().TransitionState(GameManager.GameState.dialogue, 0f);
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }
}
