/*
 * Lets the player preview, wear or buy a head or facial hair style while the player model is drawn
 * at a hook. Init records the worn style and colour, builds the list from the worn style plus
 * matching shop styles, and wires up the list callbacks. Selecting writes the style straight into
 * the inventory. Submitting keeps an owned style or opens a purchase confirmation whose Pay
 * charges the price. Cancel restores what was recorded.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_HairChooser_New : UI_Panel, IRecordInstance {
	public static UI_HairChooser_New instance;
	public Sprite notCurrentSprite;
	public Sprite currentSprite;
	public Transform playerHook;
	public TMPro.TMP_Text buyMsg;
	public ListBehaviourHandler hairList;
	public float unselectedScale = .18f;
	public float selectedScale = .25f;
	public Vector2 grpOffset;
	public float space;
	public int originalHairColour = -1;
	/// <summary>
	/// Set once in Init; it decides which inventory fields every callback reads and writes.
	/// </summary>
	private bool changingFacialHair;

	// Player balance

	public RenderUIMesh gummiesIcon;
	public TMPro.TMP_Text playerMoney;

	private HairMeshItem[] hairsToUse;
	/// <summary>
	/// Saved in Init so that cancelling can put back the style worn when the panel opened.
	/// </summary>
	private HairMeshItem originalHair;

	public GameObject payGrp;
	public AltButtonJuice2 payBtn;
	public TMPro.TMP_Text[] header;

	public void RecordInstance() {
		instance = this;
	}

	public void Init(bool facialHair) {
		foreach (var t in header) {
			t.text = facialHair ? "Choose some new face fuzz" : "Choose a new hairdoodle:";
		}

		changingFacialHair = facialHair;

		hairsToUse = GetHairs();

		buyMsg.text = "buy new hair for <color=#f26161ff>x</color> jellies?".Replace("x",
			NumberLibrary.Get().priceOfHairdo.ToString()
		);

		originalHair = facialHair
			? InventoryManager.I().facialHair
			: InventoryManager.I().hair;

		// The worn style is logged as collected when the panel opens. A null style, which facial
		// hair can be, is skipped.
		if (originalHair != null)
			Stats.Statistics.I().LogCollectionOfItem(originalHair);

		originalHairColour = changingFacialHair
			? InventoryManager.I().facialHairColour
			: InventoryManager.I().hairColor;

		// The handlers are attached before FillList is given the item count.
		hairList.renderDelegate += RenderHairItem;
		hairList.selectDelegate += SelectHair;
		hairList.submitDelegate += SubmitHair;

		hairList.FillList(hairsToUse.Length);
		gummiesIcon.Render(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);
		playerMoney.text = "x gummies".Replace("x", InventoryManager.I().money.ToString());
	}

	public override void OnPanelIsClosing() {
		foreach (var render in GetComponentsInChildren<RenderUIMesh>()) {
			render.End(0.05f);
		}
	}

	private HairMeshItem[] GetHairs() {
		var hairs = new System.Collections.Generic.List<HairMeshItem>();

		var facialHairDisplayType = PurchaseDisplayType.facialhair;
		var regularHairDisplayType = PurchaseDisplayType.hair;

		// choose from player's inventory, first

		if (changingFacialHair) {
			if (InventoryManager.I().facialHair != null)
				hairs.Add(InventoryManager.I().facialHair);
		} else {
			hairs.Add(InventoryManager.I().hair);
		}

		// then shop

		for (int i = 0; i < ShopManager.I().hairShop.availableItems.Length; i++) {
			// Only shop entries whose display type matches the current mode are kept, and each is
			// cast to HairMeshItem.
			if (ShopManager.I().hairShop.availableItems[i].item.displayType
				!= (changingFacialHair ? facialHairDisplayType : regularHairDisplayType))
				continue;

			hairs.Add(ShopManager.I().hairShop.availableItems[i].item as HairMeshItem);
		}

		// Removes repeats, such as the worn style also being sold in the shop.
		hairs = HelperMonkey.ClearDuplicates(hairs);
		return hairs.ToArray();
	}

	private void SubmitHair(int index, Transform root) {
		// Reads the inventory rather than the index, because SelectHair has already stored the
		// highlighted style there.
		HairMeshItem hToUse = changingFacialHair
			? InventoryManager.I().facialHair
			: InventoryManager.I().hair;

		// owned?
		if (Stats.Statistics.I().PlayerHasOwnedThis(hToUse)) {
			HairLauncher.didChangeHair = true;
			BeginClose();
			return;
		}

		// show purchase button
		int price = (changingFacialHair ? InventoryManager.I().facialHair : InventoryManager.I().hair).BuyPrice();

		// With a price of 300 and 250 gummies the player gets the shortfall message. With 300 or
		// more, a confirmation appears whose action is Pay.
		if (InventoryManager.I().money >= price) {
			// you have the dosh
			var g = UIManager
				.I()
				.GetPanel<UI_ConfirmationDialog>(null, 1);
			// The "300" in the text is a placeholder that is replaced by the real price.
			g.Init(
				"Purchase new hair for <color=purple>300 gummies</color>?".Replace(
					"300",
					price.ToString()
				),
				0f
			);
			g.action += Pay;
		} else {
			// you don't
			UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You need more gummies!");
		}
	}

	/// <summary>
	/// Runs on confirmation: closes the panel, charges the previewed style's price in gummies and
	/// logs that style as collected.
	/// </summary>
	public void Pay() {
		HairLauncher.didChangeHair = true;
		BeginClose();

		InventoryManager.I()
			.DepleteMoney(
				(changingFacialHair ? InventoryManager.I().facialHair : InventoryManager.I().hair).BuyPrice(),
				PurchaseHook.Currency.gummies
			);

		Stats.Statistics.I()
			.LogCollectionOfItem(
				changingFacialHair ? InventoryManager.I().facialHair : InventoryManager.I().hair
			);
	}

	private void SelectHair(int index, Transform root) {
		if (changingFacialHair) {
			InventoryManager.I().facialHair = hairsToUse[index];
		} else {
			InventoryManager.I().hair = hairsToUse[index];
		}

		UpdateHairs();
	}

	void Update() {
		if (closing)
			return;
		// The player model is drawn every frame, even while a newer modal covers this panel; input
		// is ignored in that case.
		UIPlayer.I().BeDrawn(playerHook);
		if (UIManager.I().NewerModalsExist(this))
			return;

		if (InputController.I().CancelBtn()) {
			// Cancel puts back the original style and colour for the current mode and clears the
			// changed flag before closing.
			if (changingFacialHair) {
				InventoryManager.I().facialHairColour = originalHairColour;
				InventoryManager.I().facialHair = originalHair;
			} else {
				InventoryManager.I().hairColor = originalHairColour;
				InventoryManager.I().hair = originalHair;
			}

			HairLauncher.didChangeHair = false;
			UpdateHairs();

			BeginClose();
		}
	}

	private void UpdateHairs() {
		UIPlayer.playerCreator.UpdateHair();
	}

	/// <summary>
	/// Builds a spray bottle mesh under the row's btn/bottle child on layer 5, Unity's built-in UI
	/// layer. It spins at a fixed speed from a random starting yaw with a 20 degree tilt.
	/// </summary>
	public void RenderHairColourItem(int index, Transform root) {
		// Create a new spray bottle

		var bottle = HelperMonkey.MakeMesh_CustomMaterial(
			GraphicsLibrary.Get().sprayBottleMeshes[index],
			GraphicsLibrary.Get().hairMaterial
		);
		bottle.transform.parent = root.Find("btn/bottle");

		bottle.transform.localPosition = Vector3.zero;
		bottle.transform.localScale = Vector3.one;
		bottle.layer = 5;
		bottle.AddComponent<SpinAThing>().speed = 127.27f;
		bottle.transform.localEulerAngles = new Vector3(
			20,
			Random.Range(0f, 360f),
			0
		);
	}

	public void RenderHairItem(int index, Transform root) {
		var h = hairsToUse[index];
		h.DisplayName();

		// Check ownershp
		bool playerHighlyAlreadyOwnsThis = Stats.Statistics
			.I()
			.PlayerHasOwnedThis(hairsToUse[index]);

		// A style with this fixed reference id is treated as owned and gets the remove-facial-hair
		// tooltip.
		bool no_facial_hair = h.referenceUUID == "99be83009ea43214186ad8ba999f3fb5";

		if (no_facial_hair)
			playerHighlyAlreadyOwnsThis = true;

		// The style worn when the panel opened counts as owned and uses the current sprite.
		bool playerIsUsingThis = h == originalHair;
		if (playerIsUsingThis)
			playerHighlyAlreadyOwnsThis = true;

		root.Find("btn").GetComponent<Image>().sprite =
			(playerIsUsingThis) ? currentSprite : notCurrentSprite;

		root.Find("btn/owned").gameObject.SetActive(playerHighlyAlreadyOwnsThis);

		root.Find("btn/price").gameObject.SetActive(!playerHighlyAlreadyOwnsThis);
		root.Find("btn/price/priceText").GetComponent<TMPro.TMP_Text>().text
			= hairsToUse[index].BuyPrice().ToString();

		// The tooltip action is empty for the worn style, "wear" for owned styles and "buy"
		// otherwise. Owned rows also hide their price.
		root.Find("btn").GetComponent<ToolTippableUI>().aButton = playerIsUsingThis
			? ""
			: playerHighlyAlreadyOwnsThis
				? "wear"
				: "buy";

		if (no_facial_hair)
			root.Find("btn").GetComponent<ToolTippableUI>().aButton = "remove facial hair";

		root.Find("btn/sprite").GetComponent<Image>().sprite = hairsToUse[index].Sprite;
	}
}
