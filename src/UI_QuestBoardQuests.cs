/*
 * Order-board panel that lists the world's board orders and lets the player accept, fulfil,
 * decline or cancel them. Init links the list handler's render, submit, select and (when a mouse
 * is in use) right-click callbacks, then fills the list. Selecting or submitting an order stores
 * it in selectedOrder. The confirmation dialog's callbacks then act on that order and refill the
 * list through Refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_QuestBoardQuests : UI_Panel, IRecordInstance {
	public static UI_QuestBoardQuests instance;
	
	private List<QuestBoardQuest> quests;
	public ListBehaviourHandler questsLbh;
	
	public RenderUIMesh gummiesIcon;
	public TMPro.TMP_Text playerMoney;

	public RectTransform tooltip;

	public TMPro.TMP_Text maxNumberText;
	
	private QuestBoardQuest selectedOrder;
	
	public void RecordInstance() {
		instance = this;
	}

	public override void OnPanelIsClosing() {
		foreach (var vv in GetComponentsInChildren<RenderUIMesh>()) {
			vv.End(0.05f);
		}
	}

	public void Init() {
		quests = WorldManager.I().questBoardQuests;

		// Each call to Init adds another subscription to these delegates.
		questsLbh.renderDelegate += RenderOrder;
		questsLbh.submitDelegate += SubmitOrder;
		questsLbh.selectDelegate += SelectOrder;
		if (InputController.I().UsingMouse()) {
			// Right-click cancelling is linked only if a mouse is in use when Init runs.
			questsLbh.rightClickDelegate += RightClickOrder;
		}

		Refresh();
		// The order limit is one more than the board tier. For example, tier 2 allows 3 orders.
		string maxOrders = (1 + WorldManager.I().questBoardTier).ToString();
		maxOrders = GraphicsLibrary.Get().HighlightRichText_Yellow(maxOrders);
		maxNumberText.text = "You can currently accept <voffset=-0.15em><size=150%>[n]<size=100%><voffset=-0em> orders at a time".Replace("[n]", maxOrders);
	}

	

	public void SelectOrder(int index, Transform root) {
		// A negative index means nothing is selected, and the previous selection is kept.
		if (index <= -1) {
			return;
		}
		
		selectedOrder= quests[index];

		tooltip.transform.position = root.Find("tooltipHook").position;
		var order = quests[index] ;
		var aTextBox =tooltip.Find("aButton_text").GetComponent<TMPro.TMP_Text>();
		var xTextBox =tooltip.Find("xButton_text").GetComponent<TMPro.TMP_Text>();
		// The tooltip labels depend on state: accepted orders offer complete and cancel, and
		// others offer accept and decline.
		if (order.accepted) {
			aTextBox.text = "complete";
			xTextBox.text = "cancel";
		}
		else {
			aTextBox.text = "accept";
			xTextBox.text = "decline";
		}

	}

	/// <summary>
	/// Reads the list again before refilling, so the rows match the current board.
	/// </summary>
	public void Refresh() {
		quests = WorldManager.I().questBoardQuests;
		questsLbh.FillList(quests.Count);
	}


	public void RenderOrder(int index, Transform root) {
		var quest = quests[index];

		// Only the first wanted item and amount are shown on a row.
		SetText("itmName", root, quest.wanted_amt[0] + " " + quest.wanted_itm[0].DisplayName(true));


		SetText("value", root, quest.payment.ToString());
		
		SetText("from", root, "FROM: " + quest.orderFrom);
		
		root.Find("btn/itm_bg/itmIcon").gameObject.GetComponent<UnityEngine.UI.Image>()
			.sprite = quest.wanted_itm[0].Sprite;


		// The two state markers never show together. For example, an accepted order that can be
		// fulfilled shows only "ready", an accepted one that can't shows only "active", and an
		// unaccepted order shows neither.
		bool isActive = quest.accepted;
		bool canComplete = isActive ? quest.CanBeFulfilled() : false;
		if (canComplete) {
			isActive = false;
		}
		
		root.Find("stateBox/active").gameObject.SetActive(isActive);
		root.Find("stateBox/ready").gameObject.SetActive(canComplete);
		
		// The row colours come from the order's tier: colour A for the button and colour B for the
		// payment and item backgrounds.
		root.Find("btn").GetComponent<UnityEngine.UI.Image>().color =  QuestLibrary.Get().questTierColours[quest.orderTier].A;
		root.Find("btn/payment_bg").GetComponent<UnityEngine.UI.Image>().color =  QuestLibrary.Get().questTierColours[quest.orderTier].B;
		root.Find("btn/itm_bg").GetComponent<UnityEngine.UI.Image>().color =  QuestLibrary.Get().questTierColours[quest.orderTier].B;
		
	}

	public void RightClickOrder(int index, Transform root) {
		selectedOrder= quests[index];
		CancelSelectedQuest();
	}

	/// <summary>
	/// The action depends on state. An accepted order asks to deliver if it can be fulfilled, and
	/// otherwise shows an info message. An unaccepted order asks to accept if allowed, and
	/// otherwise reports the limit.
	/// </summary>
	public void SubmitOrder(int index, Transform root) {
		var quest = quests[index];
		selectedOrder = quest;
		if (quest.accepted) {
			if (quest.CanBeFulfilled()) {
				UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Deliver goods and receive payment?");
				// The confirmation callback acts on selectedOrder as it stands when the player
				// confirms.
				UI_ConfirmationDialog.instance.action +=
					ConfirmFulfilQuest;
			}
			else {
				UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You don't even have the items for this order...");
			}
		
			
		}
		else {
			if (quest.CanBeAccepted()) {
				UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Accept?");
				UI_ConfirmationDialog.instance.action +=
					ConfirmAcceptQuest;
			}
			else {
				int orderMax = 1 + WorldManager.I().questBoardTier;
				UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You've already accepted [max] of these!".Replace("[max]", orderMax.ToString()));
			}
			
		}
	}

	

	public void ConfirmFulfilQuest() {
		selectedOrder.Complete();
		selectedOrder = null;
		Refresh();
	}

	/// <summary>
	/// Unlike the other confirm handlers, this one keeps selectedOrder after acting.
	/// </summary>
	public void ConfirmAcceptQuest() {
		selectedOrder.Accept();
		Refresh();
	}
	

	public void Update() {
		if (UIManager.I().highestModal != this) {
			return;
		}

		if (closing) {
			return;
		}

		// Cancel closes the panel, but the X button is still checked in the same frame.
		if (InputController.I().CancelBtn()) {
			BeginClose();
		}

		if (InputController.I().Gamepad_X_Btn()) {
			CancelSelectedQuest();
		}
	}

	/// <summary>
	/// An unaccepted order is offered for decline. An accepted order that is still on the board is
	/// offered for cancel. For an accepted order no longer on the board, nothing happens.
	/// </summary>
	public void CancelSelectedQuest() {
		if (!selectedOrder.accepted) {
			UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Cancel order?");
			UI_ConfirmationDialog.instance.action += ConfirmDeclineSelectedQuest;
			return;
		}

		//the quest has already been fulfilled, so we can't do anything.

		if (!WorldManager.I().questBoardQuests.Contains(selectedOrder)) {
			return;
		}
		
		UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Cancel order?");
		UI_ConfirmationDialog.instance.action += ConfirmCancelSelectedQuest;
	}
	

	public void ConfirmDeclineSelectedQuest() {
		selectedOrder.Decline();
		selectedOrder = null;
		Refresh();
	}
	public void ConfirmCancelSelectedQuest() {
		selectedOrder.Cancel();
		selectedOrder = null;
		Refresh();
	}
	
}
