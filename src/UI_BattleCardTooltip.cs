/*
 * Shows a tooltip above the battle card in hand that is currently selected. Init decides whether
 * the card has a tooltip at all, and Update hides the tooltip when the selection moves to another
 * card, fades its alpha and keeps it positioned.
 */
using UnityEngine;
using TMPro;
using Prime31.ZestKit;
public class UI_BattleCardTooltip : UI_Panel, IRecordInstance
{
  public static UI_BattleCardTooltip instance;
	public ContainedText text;
	public RectTransform anchor;
	public float verticalOffset;
	BattleCardInHand card;
	public bool shouldShow, showing;
	public CanvasGroup alphaController;
	public void Init(BattleCardInHand cattleCard) {
		// Cards with no tooltip only clear shouldShow and keep no reference to the card.
		if (cattleCard.move.move.tooltip == BattleMove_New.BattleCardTooltip.none) {
			shouldShow = false;
			return;	
		}
		shouldShow = true;
		card = cattleCard;
		// The tooltip enum value is used directly as an index into battleTerminology.
		text.SetText(BattleLibrary.Get().battleTerminology[(int)cattleCard.move.move.tooltip]);
		Position();
	}

	public void RecordInstance() {instance = this;}

	void Position() {
		var t = (card.moveRenderer == null) ? card.transform : card.moveRenderer.transform;
		anchor.position = t.position;
		// Lifts the anchor by verticalOffset and zeroes its depth.
		anchor.anchoredPosition3D = new Vector3(anchor.anchoredPosition3D.x, anchor.anchoredPosition3D.y + verticalOffset, 0);
	}
	public void Update() {
		if (UI_BattleShowHand.instance == null) {
			BeginClose();
		}
		if (closing) {return;}
		if (card == null) {
			shouldShow = false;
		}

		// Once another card is selected the reference is dropped, so the tooltip stays hidden
		// until Init is called again.
		if (card != null && BattleCardInHand.selectedCard != card) {
			shouldShow = false;
			card = null;
		}
		if (shouldShow != showing) {
			FadeAlpha(shouldShow ? 1 : 0);
			showing = shouldShow;
		}
		if (card == null) {
			return;
		}
		Position();
	}

	void FadeAlpha(float to) {
		// Any running alpha tween is stopped before the new fade starts.
		ZestKit.StopOn(alphaController, true);
		alphaController.ZKalphaTo(to,0.3f).setIsTimeScaleIndependent().start();
	}

}
