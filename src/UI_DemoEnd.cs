/*
 * Shows the end-of-demo screen with the player's name in rainbow text, then either continues by
 * closing itself and the animated logo, or fades to black and restarts the app.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class UI_DemoEnd : UI_Panel , IRecordInstance
{

    public static UI_DemoEnd instance;
    public TMP_Text[] playerName;

    public void RecordInstance() {
        instance = this;
    }
    void Start() {
        string pName = InventoryManager.I().playerName;
        pName = RainbowText.GetRainbowText(GraphicsLibrary.Get().rainbowText, pName);

        // playerName[0] holds the template: its text with the coloured name goes into [1], then
        // [0] gets that result with the rich text stripped.
        playerName[1].text = playerName[0].text.Replace("[playername]", pName);
        playerName[0].text = HelperMonkey.DiscardRichText(playerName[1].text);

        UIManager.I().GetPanel<UI_AnimatedLogo>().OffsetPosition(new Vector2(0.7445101f, -51.8f));
    }

    public static bool ExistsAndIsntClosing() {
        if (instance == null) return false;
        if (instance.closing) return false;
        return true;
    }

    public void Continue() {
        BeginClose();
        UI_AnimatedLogo.instance.BeginClose();
    }

    public void Restart() {
        var fader = FindObjectOfType<FadeInFadeOut>();
        StartCoroutine(fader.BeginFadeToBlack(1f, 0f, FadeInFadeOut.fademode.both));
        fader.completeDelegate += FinishRestart;
    }

    public void FinishRestart() {
        DebugGUI.RestartApp();
    }

}
