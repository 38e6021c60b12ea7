/*
 * Keeps a floating name, level and status-effect label attached above one battle ooblet. Init
 * binds the ooblet and fills in text and colours. After that, Update runs every frame: it projects
 * the ooblet's top and feet into canvas space and fades the whole label out when it is behind the
 * camera, hidden for a cutscene or dead. It also calls Show or Hide whenever the selector's focus
 * moves onto or off this ooblet. Show and Hide only set oobletIsFocused and start delayed scale
 * tweens, which check that flag again so the later call wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;

public class UI_BattleOobletInfo : MonoBehaviour {
    void Update() {
        if (BattleHandler.instance == null) {
            return;
        }
        // Nothing runs until Init has bound an ooblet, so a label created before Init stays where
        // it is.
        if (oob == null) {
            return;
        }

        bool focused = UI_BattleOobletButtons.instance.lookingAt == oob;
        // Show or Hide and an effects refresh fire only on the frame the focus actually flips, not
        // on every frame.
        if (oobletIsFocused != focused) {
            if (focused) {
                Show();
            } else {
                Hide();
            }

            RefreshEffects_I();
        }

        // get position of ooblet on-screen
        Vector3 worldPosition = oob.transform.position;
        Vector3 topPosition = worldPosition + Vector3.up * oob.OC().GetHeight();

        // Screen pixels are divided by the canvas scale factor to get canvas units for
        // anchoredPosition; for example, at scaleFactor 2 a point at 800 px becomes 400.
        Vector3 topPosition_screen = ScreenPosition(topPosition + worldOffset) / canvas.scaleFactor;
        Vector3 worldPosition_screen = ScreenPosition(worldPosition + worldOffset) / canvas.scaleFactor;

        // The feet root is positioned relative to the top point, so its offset is the feet
        // position minus the top position.
        worldPosition_screen -= topPosition_screen;

        oobletFeetRoot.anchoredPosition = worldPosition_screen;
        rt.anchoredPosition = topPosition_screen + screenOffset;

        // A negative screen z means the point lies behind the camera.
        bool condition = topPosition_screen.z < 0 || UI_BattleOobletButtons.instance.hideAll_cuzCutscene || oob.Stats().dead;

        // Eases toward the target alpha on unscaled time, so the fade still moves while the game
        // is paused or slowed; at 60 fps each frame covers about a sixth of the remaining gap.
        cg.alpha = Mathf.Lerp(cg.alpha, condition ? 0 : 1, Time.unscaledDeltaTime * 10f);
    }

    public void Hide() {
        oobletIsFocused = false;
        StartCoroutine(HideRoutine(oobletLevel, delaye));
        StartCoroutine(HideRoutine(oobletName, delayf));
    }

    private System.Collections.IEnumerator ShowRoutine(RectTransform root, float delay) {
        yield return new WaitForSeconds(delay);

        // The flag is read again after the delay, so a Show overtaken by a Hide during the wait
        // (or the reverse) never starts its tween.
        if (oobletIsFocused) {
            root.ZKlocalScaleTo(Vector3.one, dur).setEaseType(easeTypeA).start();
        }
    }
    private System.Collections.IEnumerator HideRoutine(RectTransform root, float delay) {
        yield return new WaitForSeconds(delay);
        if (!oobletIsFocused) {
            root.ZKlocalScaleTo(Vector3.zero, dur).setEaseType(easeTypeB).start();
        }
    }

    public float dur = 0.3f;

    public TMP_Text oobletName_text;
    public TMP_Text oobletLevel_text;
    public Image pointer;
    public Image hpBG;
    public Vector3 worldOffset;
    public Vector3 screenOffset;

    RectTransform rt;

    public RectTransform oobletName;
    public RectTransform oobletLevel;
    public RectTransform hpRoot;

    BattleOoblet oob;

    public Canvas canvas;

    public RectTransform oobletFeetRoot;

    public CanvasGroup cg;

    public bool oobletIsFocused;

    public float delaya;
    public float delayb;
    public float delayc;
    public float delayd;
    public float delaye;
    public float delayf;
    public float delayg;
    public float delayh;

    public EaseType easeTypeA;
    public EaseType easeTypeB;

    public void Init(BattleOoblet o) {
        // Hide runs first so both labels shrink to zero until the ooblet gains focus; it touches
        // neither rt nor oob, so it can run before they are assigned.
        Hide();
        rt = transform as RectTransform;
        oob = o;

        oobletName_text.text = o.Stats().oobletType.species.ToString();
        oobletLevel_text.text = "lvl " + o.Stats().level;
        pointer.color = o.Color().A;

        oobletName_text.color = pointer.color;
        oobletLevel.GetComponent<Image>().color = pointer.color;

        // Must come after oob is assigned, because the refresh reads oob.effects.
        RefreshEffects_I();
    }

    public void Show() {
        oobletIsFocused = true;
        StartCoroutine(ShowRoutine(oobletName, delaya));
        StartCoroutine(ShowRoutine(oobletLevel, delayb));
    }

    public void UI_DrawPersistentEffect(Transform root, BattleEffect effect) {
        var sprite = BattleLibrary.Get().GetIconForEffectType((int) effect.type);
        root.Find("icon").GetComponent<Image>().sprite = sprite;
    }

    public static void RefreshEffects() {
        var uis = FindObjectsOfType<UI_BattleOobletInfo>();
        foreach (var ui in uis) {
            ui.RefreshEffects_I();
        }
    }

    public void RefreshEffects_I() {
        var icon = hpRoot.Find("effect").GetComponent<Image>();
        // Only the first effect in the array is shown, with its remaining turn count; with no
        // effects, including a null array, the whole hpRoot shrinks to zero.
        bool hasEffect = NumEffects() >= 1;
        hpRoot.ZKlocalScaleTo(Vector3.one * (hasEffect ? 1f : 0), dur).setEaseType(easeTypeA).start();
        icon.gameObject.SetActive(hasEffect);
        if (hasEffect) {
            icon.sprite = BattleLibrary.Get().effectIcons[(int)oob.effects[0].type];
            hpRoot.Find("ticks_grp/ticks").GetComponent<TMP_Text>().text = "" + oob.effects[0].Turns();
        }
    }

    int NumEffects() {
        if (oob.effects == null) {
            return 0;
        }
        return oob.effects.Length;
    }

    string GetMiniDescription(int i) {
        return BattleLibrary.Get().effectMiniDescriptions[i];
    }

    Camera cam;
    Vector3 ScreenPosition(Vector3 worldPosition) {
        // Camera.main is cached on first use and looked up again while it is missing; with no
        // camera a zero vector is returned.
        if (!cam) {
            cam = Camera.main;
        }
        if (!cam) {
            return new Vector3(0, 0, 0);
        }

        return cam.WorldToScreenPoint(worldPosition);
    }
}
