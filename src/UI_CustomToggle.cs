/*
 * Mirrors the public toggleEnabled flag onto the Image sprite, an optional text color and a scale
 * tween. Update compares the flag with lastState every frame, so other code only needs to set
 * toggleEnabled. Enabled tweens to a scale of 1.05 and disabled to 0.95, over 0.25 seconds and
 * independent of timeScale.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;


public class UI_CustomToggle : MonoBehaviour
{
    /// <summary>
    /// lastState starts false, so when toggleEnabled starts true the first Update applies the
    /// enabled state again after Start.
    /// </summary>
    bool lastState;
    public bool toggleEnabled = true;
    UnityEngine.UI.Image image;

    public Sprite enabledSprite;
    public Sprite disabledSprite;

    //optional
    public Color enabled_textColor;
    public Color disabled_textColor;
    public TMP_Text text;

    void Start() {
        image = GetComponent<UnityEngine.UI.Image>();

        StateChanged();
    }

    // Update is called once per frame
    void Update()
    {
        if (toggleEnabled != lastState)
        {
            StateChanged();
        }
        lastState = toggleEnabled;
    }

    void StateChanged()
    {
        if (toggleEnabled)
        {
            OnBecameEnable();
        }
        else
        {
            OnBecameDisable();
        }
    }
    void OnBecameEnable()
    {
        image.sprite = enabledSprite;
        if (text) {
            text.color = enabled_textColor;
        }

        this.transform.ZKlocalScaleTo(Vector3.one * 1.05f,.25f).setIsTimeScaleIndependent().start();
    }

    void OnBecameDisable()
    {
        image.sprite = disabledSprite;

        if (text) {
            text.color = disabled_textColor;
        }

        this.transform.ZKlocalScaleTo(Vector3.one * .95f,.25f).setIsTimeScaleIndependent().start();
    }


    



}
