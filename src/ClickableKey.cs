/*
 * Forwards on-screen button clicks to InputController, so clicking reaches the same cancel, quest
 * UI, quest HUD and Grumboire handlers as input.
 */
using UnityEngine;

public class ClickableKey : MonoBehaviour {
    public void ClickableCancel() {
        InputController.I().Click_CancelBtn();
    }
    public void Clickable_OpenQuestUI() {
        InputController.I().Click_OpenQuestUI();
    }
    public void Clickable_ToggleQuestHUD() {
        InputController.I().Click_ToggleQuestHUD();
    }
	public void Clickable_Grumboire() {
        InputController.I().Click_Grumboire();
    }
}
