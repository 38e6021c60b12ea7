/*
 * Gives the prompt sprite for each on-screen button under the current control scheme. Every sprite
 * array is indexed by ControlMode(), the integer value of MetaManager's control scheme, so each
 * array needs one entry per scheme, in the enum's order. Get reaches the shared instance through
 * DataLibrary. SpriteToRichText wraps a sprite's name in a rich-text sprite tag and can first swap
 * it for a dark variant taken from two matching arrays. The HoldOrPress wording follows the
 * farmToggle preference.
 */
using UnityEngine;

public class ControlsLibrary : ScriptableObject
{
    /// <summary>
    /// An array shorter than the number of schemes throws IndexOutOfRangeException when its button
    /// is asked for under a later scheme.
    /// </summary>
    public Sprite[] primaryBtn;
    public Sprite[] secondaryBtn;
    public Sprite[] tertiaryBtn;
    public Sprite[] altbtnA;
    public Sprite[] altbtnB;
    public Sprite[] cancelBtn;
    public Sprite[] submitBtn;
    public Sprite[] altSubmitBtn;
    public Sprite[] rightBumpBtn;
    public Sprite[] leftBumpBtn;
    public Sprite[] rightTriggerBtn;
    public Sprite[] leftTriggerBtn;
    public Sprite[] grumboireBtn;
    public Sprite[] farmingModeBtn;
    public Sprite[] questToggleBtn;

    public Sprite[] farmingBonusBtn;

    public Sprite[] altButton2;

    public Sprite[] darkReplace_replaceThis;
    public Sprite[] darkReplace_withThis;


    public static ControlsLibrary Get()
    {
        return DataLibrary.Get().controlsLibrary;
    }

    public static Sprite PrimaryBtnSprite()
    {
        return Get().primaryBtn[ControlMode()];
    }

    public static Sprite FarmingBonusBtn()
    {
        return Get().farmingBonusBtn[ControlMode()];
    }

    /// <summary>
    /// Reads tertiaryBtn, so it returns the same sprite as TertiaryBtnSprite.
    /// </summary>
    public static Sprite RotateBtn()
    {
        return Get().tertiaryBtn[ControlMode()];
    }

    public static Sprite SecondaryBtnSprite()
    {
        return Get().secondaryBtn[ControlMode()];
    }

    public static Sprite TertiaryBtnSprite()
    {
        return Get().tertiaryBtn[ControlMode()];
    }
    public static Sprite AltABtnSprite()
    {
        return Get().altbtnA[ControlMode()];
    }
    public static Sprite AltBBtnSprite()
    {
        return Get().altbtnB[ControlMode()];
    }
    public static Sprite CancelBtn()
    {
        return Get().cancelBtn[ControlMode()];
    }

    public static Sprite SubmitBtn()
    {
        return Get().submitBtn[ControlMode()];
    }

    public static Sprite AltSubmitBtn()
    {
        return Get().altSubmitBtn[ControlMode()];
    }

    public static Sprite RightBump()
    {
        return Get().rightBumpBtn[ControlMode()];
    }

    public static Sprite LeftBump()
    {
        return Get().leftBumpBtn[ControlMode()];
    }

    public static Sprite RightTrigger()
    {
        return Get().rightTriggerBtn[ControlMode()];
    }

    public static Sprite LeftTrigger()
    {
        return Get().leftTriggerBtn[ControlMode()];
    }

    public static Sprite GrumboireBtn()
    {
        return Get().grumboireBtn[ControlMode()];
    }

    public static Sprite FarmingModeBtn()
    {
        return Get().farmingModeBtn[ControlMode()];
    }

    public static Sprite QuestToggleBtn()
    {
        return Get().questToggleBtn[ControlMode()];
    }

    public static Sprite AltButton2()
    {
        return Get().altButton2[ControlMode()];
    }

    /// <summary>
    /// The dark swap happens before the name is read. A sprite named "btnA" gives &lt;sprite
    /// name="btnA"&gt;.
    /// </summary>
    public static string SpriteToRichText(Sprite sprite, bool dark = false)
    {
        Sprite s = sprite;

        if (dark)
        {
            s = FindDarkAlt(sprite);
        }
        return spriteR.Replace(spriteName, s.name);
    }

    /// <summary>
    /// The placeholder token in this template is replaced with the sprite's asset name.
    /// </summary>
    const string spriteR = "<sprite name=\"[spritename]\">";
    const string spriteName = "[spritename]";

    /// <summary>
    /// returns the dark variant if one exists, otherwise returns itself
    /// </summary>
    public static Sprite FindDarkAlt(Sprite sprite)
    {
        // With no replacement entries, every sprite is its own dark variant.
        if(Get().darkReplace_replaceThis == null || Get().darkReplace_replaceThis.Length == 0)
        {
            return sprite;
        }

        // The two arrays are matched by position: entry i of withThis replaces entry i of
        // replaceThis, so withThis must be at least as long. The first match wins.
        for(int i = 0; i < Get().darkReplace_replaceThis.Length; i++)
        {
            if(Get().darkReplace_replaceThis[i] == sprite)
            {
                return Get().darkReplace_withThis[i];
            }
        }


        return sprite;
    }

    /// <summary>
    /// Casts the scheme enum to int, so the order of that enum fixes which array slot each scheme
    /// reads.
    /// </summary>
    public static int ControlMode()
    {
        return (int)MetaManager.I().ControlScheme();
    }

    /// <summary>
    /// With farmToggle on, the prompt wording says "pressing"; otherwise it says "holding".
    /// HoldOrPress below gives the short form.
    /// </summary>
    public static string HoldingOrPressing()
    {
        if(MetaManager.I().UserPrefs().farmToggle)
        {
            return "pressing";
        }
        return "holding";
    }
    public static string HoldOrPress()
    {
        if (MetaManager.I().UserPrefs().farmToggle)
        {
            return "press";
        }
        return "hold";
    }
}
