/*
 * Swaps the sprite on this object's Image to the icon ControlsLibrary returns for one chosen
 * button, so on-screen prompts match the current control scheme. Start subscribes Switch to
 * MetaManager's controlSwitchDelegate and applies it once immediately; each later scheme change
 * re-runs Switch. The Image component must be on the same GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControlSchemeAssetSwitcher : MonoBehaviour
{
	private void Start()
	{
		// The subscription is never removed, so the delegate keeps calling Switch after this
		// component is destroyed.
		MetaManager.I().controlSwitchDelegate += this.Switch;
		this.Switch();
	}

	private void Switch()
	{
		// Unity's overloaded equality reports a destroyed component as null, so this stops a stale
		// delegate call from touching a destroyed Image.
		if (this == null)
		{
			return;
		}
		// Each tag reads its sprite fresh from ControlsLibrary, which is what lets a scheme switch
		// change the icon.
		switch (this.buttonTag)
		{
		case ControlSchemeAssetSwitcher.ButtonTag.primary:
			base.GetComponent<Image>().sprite = ControlsLibrary.PrimaryBtnSprite();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.secondary:
			base.GetComponent<Image>().sprite = ControlsLibrary.SecondaryBtnSprite();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.altA:
			base.GetComponent<Image>().sprite = ControlsLibrary.AltABtnSprite();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.cancel:
			base.GetComponent<Image>().sprite = ControlsLibrary.CancelBtn();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.submit:
			base.GetComponent<Image>().sprite = ControlsLibrary.SubmitBtn();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.altSubmit:
			base.GetComponent<Image>().sprite = ControlsLibrary.AltSubmitBtn();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.altB:
			base.GetComponent<Image>().sprite = ControlsLibrary.AltBBtnSprite();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.rightBump:
			base.GetComponent<Image>().sprite = ControlsLibrary.RightBump();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.leftBump:
			base.GetComponent<Image>().sprite = ControlsLibrary.LeftBump();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.farmingMode:
			base.GetComponent<Image>().sprite = ControlsLibrary.FarmingModeBtn();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.questToggle:
			base.GetComponent<Image>().sprite = ControlsLibrary.QuestToggleBtn();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.farmingBonus:
			base.GetComponent<Image>().sprite = ControlsLibrary.FarmingBonusBtn();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.rotate:
			base.GetComponent<Image>().sprite = ControlsLibrary.RotateBtn();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.altButton2:
			base.GetComponent<Image>().sprite = ControlsLibrary.AltButton2();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.rightTrigger:
			base.GetComponent<Image>().sprite = ControlsLibrary.RightTrigger();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.leftTrigger:
			base.GetComponent<Image>().sprite = ControlsLibrary.LeftTrigger();
			return;
		case ControlSchemeAssetSwitcher.ButtonTag.grumboire:
			base.GetComponent<Image>().sprite = ControlsLibrary.GrumboireBtn();
			return;
		default:
			return;
		}
	}

	public ControlSchemeAssetSwitcher.ButtonTag buttonTag;

	/// <summary>
	/// Unity serializes enum fields by their integer value, so inserting or reordering members here
	/// changes which button every existing prefab points to.
	/// </summary>
	public enum ButtonTag
	{
		primary,
		secondary,
		altA,
		cancel,
		submit,
		altSubmit,
		altB,
		rightBump,
		leftBump,
		farmingMode,
		questToggle,
		farmingBonus,
		rotate,
		altButton2,
		rightTrigger,
		leftTrigger,
		grumboire
	}
}
