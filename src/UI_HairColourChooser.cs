/*
 * Lets the player preview and buy hair colours, switching between head and facial hair with the
 * hot item inputs. Init records both styles and both colours, logs the starting colours as
 * collected, lists the shop's colour items and wires up the list callbacks. Selecting writes the
 * colour for the active mode into the inventory. Submitting keeps an owned colour or confirms a
 * purchase at a fixed price. Switching tabs resets both colours, and cancelling restores styles
 * and colours before closing.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class UI_HairColourChooser : UI_Panel, IRecordInstance {
	public static UI_HairColourChooser instance;
	public Sprite notCurrentSprite;
	public Sprite currentSprite;
	public Transform playerHook;
	public float unselectedScale = .18f;
	public float selectedScale = .25f;
	/// <summary>
	/// Starting values, kept so that tab switches and cancel can undo previews.
	/// </summary>
	public int originalHairColour;
	public int originalFacialHairColour;
	private HairMeshItem originalHair;
	private HairMeshItem originalFacialHair;
	public ListBehaviourHandler hairList;
	private bool changingFacialHair;

	// Player balance

	public RenderUIMesh gummiesIcon;
	public TMPro.TMP_Text playerMoney;

	private ColourItem[] availableColours;
	private int originalColour;

	public GameObject payGrp;
	public AltButtonJuice2 payBtn;

	public RectTransform[] tabs;

	public void RecordInstance() {
		instance = this;
	}

	public void Init() {
		originalHair = InventoryManager.I().hair;
		originalFacialHair = InventoryManager.I().facialHair;
		originalHairColour = InventoryManager.I().hairColor;
		originalFacialHairColour = InventoryManager.I().facialHairColour;

		// Colour items are looked up by "Colour" followed by the number, so colour 3 gives
		// "Colour3". A missing item is skipped.
		var cc = FullItemLibrary.Get().GetItem("Colour" + originalHairColour);
		if (cc != null)
			Stats.Statistics.I().LogCollectionOfItem(cc);
		var ff = FullItemLibrary.Get().GetItem("Colour" + originalFacialHairColour);
		if (ff != null)
			Stats.Statistics.I().LogCollectionOfItem(ff);

		// Every open starts on the head hair tab.
		changingFacialHair = false;

		availableColours = GetHairColours();

		hairList.renderDelegate += RenderColourItem;
		hairList.selectDelegate += SelectColour;
		hairList.submitDelegate += SubmitColour;

		hairList.FillList(availableColours.Length);
		gummiesIcon.Render(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);
		playerMoney.text = "x gummies".Replace("x", InventoryManager.I().money.ToString());
	}

	public override void OnPanelIsClosing() {
		foreach (var render in GetComponentsInChildren<RenderUIMesh>()) {
			render.End(0.05f);
		}
	}

	private ColourItem[] GetHairColours() {
		var hairs = new System.Collections.Generic.List<ColourItem>();

		for (int i = 0; i < ShopManager.I().hairShop.availableItems.Length; i++) {
			// The runtime type must be exactly ColourItem, so subclasses are excluded; repeats are
			// then removed.
			if (ShopManager.I().hairShop.availableItems[i].item.GetType() != typeof(ColourItem))
				continue;

			hairs.Add(ShopManager.I().hairShop.availableItems[i].item as ColourItem);
		}

		hairs = HelperMonkey.ClearDuplicates(hairs);
		return hairs.ToArray();
	}

	private void SubmitColour(int index, Transform root) {
		// Checks the colour currently previewed for the active mode, which SelectColour stored in
		// the inventory.
		int colour = changingFacialHair
			? InventoryManager.I().facialHairColour
			: InventoryManager.I().hairColor;

		// owned?
		if (Stats.Statistics.I()
			.PlayerHasOwnedThis(FullItemLibrary.Get().GetItem("Colour" + colour))) {
			HairLauncher.didChangeHair = true;
			BeginClose();
			return;
		}

		// show purchase button
		int price = NumberLibrary.Get().priceOfHairColour;

		if (InventoryManager.I().money >= price) {
			// you have the dosh
			UI_ConfirmationDialog g = UIManager
				.I()
				.GetPanel<UI_ConfirmationDialog>(null, 1);
			g.Init(
				"Purchase new colour for <color=purple>300 gummies</color>?".Replace(
					"300",
					NumberLibrary.Get().priceOfHairColour.ToString()
				),
				0f
			);
			g.action += Pay;
		} else {
			// you don't
			UIManager.I().GetPanel<UI_InfoDialog>().ShowText("you need more gummies!");
		}
	}

	/// <summary>
	/// Closes the panel, charges the fixed colour price and logs the previewed colour's item as
	/// collected.
	/// </summary>
	public void Pay() {
		HairLauncher.didChangeHair = true;
		BeginClose();
		InventoryManager.I().DepleteMoney(
			NumberLibrary.Get().priceOfHairColour, PurchaseHook.Currency.gummies
		);

		int colour = changingFacialHair
			? InventoryManager.I().facialHairColour
			: InventoryManager.I().hairColor;

		Stats.Statistics.I().LogCollectionOfItem(FullItemLibrary.Get().GetItem("Colour" + colour));
	}

	private void SelectColour(int index, Transform root) {
		if (changingFacialHair) {
			InventoryManager.I().facialHairColour = availableColours[index].colour;
		} else {
			InventoryManager.I().hairColor = availableColours[index].colour;
		}

		UpdateHairs();
	}

	void ModeChange() {
		// Switching tabs discards any unpaid preview on both modes by restoring both starting
		// colours.
		InventoryManager.I().facialHairColour = originalFacialHairColour;
		InventoryManager.I().hairColor = originalHairColour;

		UpdateHairs();

		// The active tab scales to full size and the other to 0.9 over 0.3 seconds, independent of
		// time scale. The text and pop colours are then swapped to match.
		tabs[changingFacialHair ? 1 : 0].ZKlocalScaleTo(Vector3.one, 0.3f)
			.setIsTimeScaleIndependent()
			.setEaseType(Prime31.ZestKit.EaseType.SineIn)
			.start();
		tabs[changingFacialHair ? 0 : 1].ZKlocalScaleTo(Vector3.one * .9f, 0.3f)
			.setIsTimeScaleIndependent()
			.setEaseType(Prime31.ZestKit.EaseType.SineIn)
			.start();

		tabs[changingFacialHair ? 0 : 1].GetComponentInChildren<TMPro.TMP_Text>().color
			= HelperMonkey.HexToColor(0x43339A);
		tabs[changingFacialHair ? 1 : 0].GetComponentInChildren<TMPro.TMP_Text>().color
			= Color.white;

		HelperMonkey.I()
			.PopThis(
				tabs[changingFacialHair ? 1 : 0].transform.Find("pop") as RectTransform,
				punch: false
			);

		tabs[changingFacialHair ? 1 : 0].transform
			.Find("pop")
			.GetComponent<Image>()
			.color = HelperMonkey.HexToColor(0x62B7FF);
		tabs[changingFacialHair ? 0 : 1].transform
			.Find("pop")
			.GetComponent<Image>()
			.color = HelperMonkey.HexToColor(0x5162D0);
	}

	void Update() {
		if (closing)
			return;
		UIPlayer.I().BeDrawn(playerHook);
		// While a confirmation dialog exists, tab and cancel input is ignored, but the model is
		// still drawn.
		if (UI_ConfirmationDialog.instance != null)
			return;
		if (UIManager.I().NewerModalsExist(this))
			return;

		// Either hot item input flips the mode.
		if (InputController.I().HotItemUp() || InputController.I().HotItemDown()) {
			changingFacialHair = !changingFacialHair;
			ModeChange();
		}

		if (InputController.I().CancelBtn()) {
			// Cancel restores all four starting values, not just the active mode's, and clears the
			// changed flag.
			InventoryManager.I().hairColor = originalHairColour;
			InventoryManager.I().facialHairColour = originalFacialHairColour;
			InventoryManager.I().facialHair = originalFacialHair;
			InventoryManager.I().hair = originalHair;

			HairLauncher.didChangeHair = false;
			UpdateHairs();

			BeginClose();
		}
	}

	private void UpdateHairs() {
		UIPlayer.playerCreator.UpdateHair();
	}

	public void RenderColourItem(int index, Transform root) {
		availableColours[index].DisplayName();

		// Check ownershp
		bool playerHighlyAlreadyOwnsThis = Stats.Statistics
			.I()
			.PlayerHasOwnedThis(availableColours[index]);

		// A colour item is current when its number matches the starting colour of the active tab.
		bool playerIsUsingThis = availableColours[index].colour
			== (changingFacialHair ? originalFacialHairColour : originalHairColour);
		if (playerIsUsingThis)
			playerHighlyAlreadyOwnsThis = true;

		root.Find("btn").GetComponent<Image>().sprite
			= playerIsUsingThis ? currentSprite : notCurrentSprite;

		root.Find("btn/owned").gameObject.SetActive(playerHighlyAlreadyOwnsThis);

		root.Find("btn/price").gameObject.SetActive(!playerHighlyAlreadyOwnsThis);
		root.Find("btn/price/priceText").GetComponent<TMPro.TMP_Text>().text
			= NumberLibrary.Get().priceOfHairColour.ToString();

		root.Find("btn").GetComponent<ToolTippableUI>().aButton = playerIsUsingThis
			? ""
			: playerHighlyAlreadyOwnsThis
				? "wear"
				: "buy";

		// The spray bottle mesh is picked by the colour number, which indexes the mesh array.
		root.GetComponentInChildren<RenderUIMesh>()
			.Render(
				GraphicsLibrary.Get().sprayBottleMeshes[availableColours[index].colour],
				GraphicsLibrary.Get().hairMaterial
			);
	}
}
