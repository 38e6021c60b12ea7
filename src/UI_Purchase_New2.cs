/*
 * Purchase dialog for one shop entry, with an optional quantity picker. Init records the world
 * purchaser if there is one, then sets the entry, resets quantity to 1, and fills in the balance,
 * price, icon, description and currency sprites. Refresh keeps the buy label and the plus and
 * minus buttons in step with quantity. Buy checks ownership, affordability, extra conditions and
 * pocket space. It then charges the player, adds the items, lowers the stock, replaces the world
 * purchaser and logs stats. The currency comes from the purchaser's hook and is gummies when there
 * is no purchaser or hook.
 */
using UnityEngine;

public class UI_Purchase_New2 : UI_Panel, IRecordInstance {
	public static UI_Purchase_New2 instance;

	private PurchaseableItem purchaser;
	private bool didBuy;
	private ShopInventory.ShopItem sellItem;

	private int quantity;
	private bool isMultiPurchaseItem;

	public ContainedText singlePrice;
	public AltButtonJuice2 buyBtn;

	public GameObject multiPurchaseGrp;
	public UI_SimpleItemDescriber describer;
	public TMPro.TMP_Text quantitytxt;
	public AltButtonJuice2 lessBtn, moreBtn;

	public RenderUIMesh gummiesIcon;
	public TMPro.TMP_Text playerMoney;

	public RenderUIMesh icon;

	public MyContentSizeFitter fitter;


	public UnityEngine.UI.Image[] currencySprites;
	public Sprite gummySprite;

	public GameObject onSale;
	
	public void RecordInstance() {
		instance = this;
	}

	/// <summary>
	/// The purchaser must be set before the ShopItem overload runs, because Currency() and
	/// everything that draws prices reads it.
	/// </summary>
	public void Init(PurchaseableItem p) {
		purchaser = p;
		Init(p.sellItem);
	}


	/// <summary>
	/// When the plus button is disabled, a reason is shown instead of adding a unit. Later checks
	/// overwrite earlier ones, so the stock-limit message has priority. For example, at quantity 5
	/// with 5 in stock and not enough money, the tip reads "Only 5 available!".
	/// </summary>
	public void IncreaseQuantity() {
		if (moreBtn.IsDisabled()) {
			string msg = "";
			if (CantAffordMore()) {
				msg = "Can't afford!";
			}

			if (SellItem().quantity == 0) {
				msg = "Out of stock!";
			}

			if (quantity >= SellItem().quantity) {
				msg = string.Format("Only {0} available!", SellItem().quantity);
			}

			UIManager.I().GetPanel<UI_ErrorTip>().Init(msg);
			return;
		}

		quantity++;
		Refresh();
	}


	public override void OnPanelIsClosing() {
		foreach (var vv in GetComponentsInChildren<RenderUIMesh>()) {
			vv.End(0.05f);
		}
	}

	/// <summary>
	/// Refresh disables the minus button at quantity 1, which keeps quantity from going below 1
	/// through this path.
	/// </summary>
	public void DecreaseQuantity() {
		if (lessBtn.IsDisabled()) {
			return;
		}
		quantity--;

		Refresh();
	}

	private PurchaseHook.Currency Currency() {


		if (purchaser == null || purchaser.hook == null) {
			return PurchaseHook.Currency.gummies;
		}
		
		return purchaser.hook.currency;
	}

	/// <summary>
	/// Compares the cost of the current quantity with the balance of the matching currency. Gummies
	/// use money, the four clubhouse tokens use the token inventory, and gember and candies use the
	/// player inventory. Any other currency can never be afforded.
	/// </summary>
	private bool CanAfford() {
		switch (Currency()) {
			case PurchaseHook.Currency.gummies:
				return TotalCost(quantity) <= InventoryManager.I().money;
			case PurchaseHook.Currency.frunbunsToken:
				return TotalCost(quantity) <=
				       InventoryManager.I().clubhouseTokenInventory.NumberOfThisItem(ItemLibrary.Get().frunbunsToken);
			case PurchaseHook.Currency.mimpinsToken:
				return TotalCost(quantity) <=
				       InventoryManager.I().clubhouseTokenInventory.NumberOfThisItem(ItemLibrary.Get().mimpinsToken);

			case PurchaseHook.Currency.peaksnubsToken:
				return TotalCost(quantity) <=
				       InventoryManager.I().clubhouseTokenInventory.NumberOfThisItem(ItemLibrary.Get().peaksnubsToken);			
			case PurchaseHook.Currency.mossproutsToken:
				return TotalCost(quantity) <=
				       InventoryManager.I().clubhouseTokenInventory.NumberOfThisItem(ItemLibrary.Get().mossproutsToken);
			
			case PurchaseHook.Currency.gember:
				return TotalCost(quantity) <= InventoryManager.PlayerInv().NumberOfThisItem(ItemLibrary.Get().gember);
			case PurchaseHook.Currency.candies:
				return TotalCost(quantity) <= InventoryManager.PlayerInv().NumberOfThisItem(ItemLibrary.Get().halloweenCandy);
			default:
				return false;
		}
	}

	private string cantBuyReason;

	/// <summary>
	/// Only house upgrades have extra conditions. CanBuyThisUpgrade returns 0 when allowed, and -1,
	/// -2 and -3 map to specific messages. Any other value gives "unknown". The text is left in
	/// cantBuyReason for Buy to show.
	/// </summary>
	private bool CustomCanBuy() {
		if (ItemForSale().IsTaggedAs(ItemTag.houseUpgrade)) {
			int howManyCaveatsDoIHave = WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(ItemForSale());
			if (howManyCaveatsDoIHave == 0) {
				return true;
			}

			if (howManyCaveatsDoIHave == -1) {
				cantBuyReason = "You've already upgraded your house to this size!";
			}
			else if (howManyCaveatsDoIHave == -2) {
				cantBuyReason = "You need to upgrade your house to size 2 first!";
			}
			else if (howManyCaveatsDoIHave == -3) {
				cantBuyReason = "You need to repair your shack first!";
			}
			else {
				cantBuyReason = "unknown";
			}
			return false;
		}
		return true;
	}


	/// <summary>
	/// Non-wearable items always pass. When the item is already in the clothing inventory or being
	/// worn, this method shows the error tip itself, so Buy only has to return.
	/// </summary>
	public bool ClothingAlreadyOwn() {
		WearableItem wi = ItemForSale() as WearableItem;
		if (wi == null) {
			return false;
		}

		if(InventoryManager.I().clothingInventory != null && InventoryManager.I().clothingInventory.Contains(wi)){
			UIManager.I().GetPanel<UI_ErrorTip>().Init("You already own this!");
			return true;
		}
		if(InventoryManager.I().wornItems != null && InventoryManager.I().wornItems.Contains(wi)){
			UIManager.I().GetPanel<UI_ErrorTip>().Init("You already own this!");
			return true;
		}

		return false;
	}
	

	/// <summary>
	/// The checks run in order and each one stops the purchase with its own message: already owned,
	/// can't afford, extra conditions, then pocket space.
	/// </summary>
	public void Buy() {
		if(ClothingAlreadyOwn()){return;}
		
		if (!CanAfford()) {
			UIManager.I().GetPanel<UI_ErrorTip>().Init("You can't afford this!");
			return;
		}

		if (!CustomCanBuy()) {
			UIManager.I().GetPanel<UI_ErrorTip>().Init(cantBuyReason);
			return;
		}

		// Items that do not go to the normal inventory skip the pocket-space check, so a full
		// inventory blocks only items that must fit.
		bool youHaveToFitItem = !InventoryContainer.DoesntGoToNormalInventory(ItemForSale()) && !ItemForSale().doesntGoInInventory;

		if (!InventoryManager.PlayerInv().CanAcceptItem(ItemForSale(), 1)) {
			if (youHaveToFitItem) {
				UIManager.I().GetPanel<UI_ErrorTip>().Init("Your pockets are full!");
				return;
			}
		}

		int totCost = TotalCost(quantity);

		// Payment is taken first. The buttons are then disabled so the same dialog cannot buy
		// again before it closes.
		InventoryManager.I().DepleteMoney(totCost, Currency());

		buyBtn.Disable();

		if (isMultiPurchaseItem) {
			lessBtn.Disable();
			moreBtn.Disable();
		}

		var position = new Vector3(0, 0, 0);
		position.x = Screen.width * 0.5f;
		position.y = 0 - Screen.height * 0.03f;


		AlertPlayer(ItemForSale());
		var itm = ItemForSale();




		// The full chosen quantity is added, and then the same quantity is taken from the shop
		// entry's stock.
		InventoryManager.PlayerInv().Add(itm, quantity, true);

		if (purchaser != null) {
			HelperMonkey.GummyExchange(ItemForSale(), purchaser.transform.position);
		}


		SellItem().DepleteBy(quantity);

		// The world object is rebuilt from the entry only after its stock has been reduced.
		if (purchaser != null) {
			ReloadPurchaser(purchaser);
		}

		didBuy = true;


		// Stats are logged and the dialog starts closing before the purchase event is raised.
		LogStats(itm);
		
		BeginClose();
		
		WorldEventChain.ItemPurchased(itm);
	}

	/// <summary>
	/// The shop stat depends on the current scene, and the four clubhouse scenes share one action.
	/// Clothing and furniture add their own counts. Each action is logged once per purchase,
	/// whatever the quantity.
	/// </summary>
	private void LogStats(CollectableItem itm) {
		switch (GameManager.I().WhatSceneAreWeIn()) {
			case SceneTag.cafe:
				Stats.Statistics.I().LogAction(Stats.ActionType.buyFromDubble, 1);
				break;
			case SceneTag.seedShop:
				Stats.Statistics.I().LogAction(Stats.ActionType.buyFromMeed, 1);
				break;
			case SceneTag.frunbunsClubhouse:
			case SceneTag.peaksnubs:
			case SceneTag.mossprouts:
			case SceneTag.mimpins:
				Stats.Statistics.I().LogAction(Stats.ActionType.buyFromClubhouse, 1);
				break;
		}

		if ((itm as WearableItem) != null) {
			Stats.Statistics.I().LogAction(Stats.ActionType.buyClothing, 1);
		}

		if (itm.IsTaggedAs(ItemTag.furniture)) {
			Stats.Statistics.I().LogAction(Stats.ActionType.buyFurniture, 1);
		}
	}

	/// <summary>
	/// Furniture returns early, so it never also gets the wardrobe alert. The wardrobe check
	/// compares exact types, so only WearableItem and HairMeshItem objects qualify, not other
	/// subclasses. The 0.1 duration is passed with the flag that treats it as a multiplier of
	/// message length.
	/// </summary>
	private void AlertPlayer(CollectableItem itm) {
		if (itm.IsTaggedAs(ItemTag.furniture)) {
			string furnitureText = "[furn] will be delivered at your farmhouse when you get home!".Replace("[furn]",
				GraphicsLibrary.Get().HighlightRichText_Yellow(itm.DisplayName()));

			InventoryManager.I().newFurnitureAlert = true;
			UI_QueuedAlert.NewAlert_B(furnitureText, 0.1f, true);
			return;
		}

		if (itm.GetType() == typeof(WearableItem) || itm.GetType() == typeof(HairMeshItem)) {
			string furnitureText = "[furn] has been added to your wardrobe!".Replace("[furn]",
				GraphicsLibrary.Get().HighlightRichText_Yellow(itm.DisplayName()));

			InventoryManager.I().newClothingAlert = true;
			UI_QueuedAlert.NewAlert_B(furnitureText, 0.1f, true);
		}


		
	}

	/// <summary>
	/// The hook is read before the purchaser object is destroyed, then passed with the same shop
	/// entry to CreateSellable to make a replacement.
	/// </summary>
	private void ReloadPurchaser(PurchaseableItem itm) {
		var hook = purchaser.hook;
		Destroy(purchaser.gameObject);
		ShopManager.I().CreateSellable(SellItem(), hook);
	}

	
	
	

	/// <summary>
	/// Resets state for a new entry. The plus and minus buttons are given repeat actions, and
	/// quantity starts at 1. sellItem must be assigned before Init() and Refresh(), which both read
	/// it.
	/// </summary>
	public void Init(ShopInventory.ShopItem itm) {
		moreBtn.SetRepeatAction(IncreaseQuantity);
		lessBtn.SetRepeatAction(DecreaseQuantity);
		didBuy = false;
		onSale.SetActive(itm.onSale);

		sellItem = itm;
		quantity = 1;

		isMultiPurchaseItem = sellItem.multiBuy;

		Init();

		Refresh();

		// Multi-buy items get no extra lower padding, and single items get 100.
		fitter.lowerPadding = isMultiPurchaseItem ? 0 : 100;
		fitter.Resize(true);

		// Every currency icon gets the same sprite. Token currencies fall through to the default
		// branch and use CurrencyToToken.
		for (int i = 0; i < currencySprites.Length; i++) {
			
			switch (Currency()) {
				case PurchaseHook.Currency.gummies:
					currencySprites[i].sprite = gummySprite;
					break;
				case PurchaseHook.Currency.gember:
					currencySprites[i].sprite = ItemLibrary.Get().gember.sprite;
					break;
				case PurchaseHook.Currency.candies:
					currencySprites[i].sprite = ItemLibrary.Get().halloweenCandy.sprite;
					break;
				default:
					currencySprites[i].sprite = ItemLibrary.Get().CurrencyToToken(Currency()).Sprite;
					break;
			}
		}
	}

	/// <summary>
	/// Shows the player's balance in the dialog's currency, then the unit price, item icon and
	/// description. For example, with 250 gummies the balance reads "250 gummies". With 3 gember it
	/// reads "3" followed by the quantified item name.
	/// </summary>
	void Init() {
		if (Currency() == PurchaseHook.Currency.gummies) {
			gummiesIcon.Render(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);
			playerMoney.text = "x gummies".Replace("x", InventoryManager.I().money.ToString());
		}
		else {
			CollectableItem candies = null;
			int num = 0;
			if (Currency() == PurchaseHook.Currency.gember || Currency() == PurchaseHook.Currency.candies) {
				candies = Currency()==PurchaseHook.Currency.candies? ItemLibrary.Get().halloweenCandy : ItemLibrary.Get().gember;
				num = InventoryManager.PlayerInv().NumberOfThisItem(candies);
				gummiesIcon.Render(candies.mesh, GraphicsLibrary.Get().biggerSwatch);
				playerMoney.text = string.Format("{0} {1}", num, candies.QuantifiedName(num));
			}
			else {
				candies = ItemLibrary.Get().CurrencyToToken(Currency());
				num = InventoryManager.I().clubhouseTokenInventory.NumberOfThisItem(candies);
				gummiesIcon.Render(candies.mesh, null, candies.replacementTexture);
				playerMoney.text = string.Format("{0} {1}", num, candies.QuantifiedName(num));
			}
		}
		
		
		// The single-unit price comes from TotalCost(1), so it follows the same sale and flooring
		// rules as the total.
		singlePrice.SetText(TotalCost(1).ToString());

		if (ItemForSale().useReplacementTexture) {
			icon.Render(ItemForSale().GetUIMesh(true),null,ItemForSale().replacementTexture);
			ItemForSale().SpecialMeshRender(icon.GetRendereredMesh());
		}
		else {
			icon.Render(ItemForSale().GetUIMesh(true), GraphicsLibrary.Get().biggerSwatch);
			ItemForSale().SpecialMeshRender(icon.GetRendereredMesh());
		}

		describer.RenderDescription_Generic(ItemForSale());
	}

	/// <summary>
	/// Builds the buy label from the total. For example, quantity 3 at 25 each gives 75, shown
	/// inside the colour tag.
	/// </summary>
	public void Refresh() {
		string bText = TotalCost(quantity).ToString();
		bText = "buy: <color=#571593>!!!</color>".Replace("!!!", bText);

		buyBtn.GetComponentInChildren<ContainedText>().SetText(bText);

		buyBtn.ResizeBacking(10f);

		multiPurchaseGrp.SetActive(isMultiPurchaseItem);
		// The parent fitter gets 130 of extra height when the quantity picker is visible and none
		// otherwise.
		multiPurchaseGrp.transform.parent.GetComponent<MyContentSizeFitter>().matchThis_padding =
			isMultiPurchaseItem ? new Vector2(0, 130) : new Vector2(0, 0);
		if (!isMultiPurchaseItem) {
			return;
		}

		quantitytxt.text = quantity.ToString();
		if (quantity == 1) {
			lessBtn.Disable();
		}
		else {
			lessBtn.UnDisable();
		}

		// The plus button is disabled once the next unit is unaffordable or the quantity reaches
		// the stock count.
		if (CantAffordMore() || quantity >= SellItem().quantity) {
			moreBtn.Disable();
		}
		else {
			moreBtn.UnDisable();
		}
	}

	/// <summary>
	/// Checks the cost of one more unit. For example, at quantity 2 and a price of 30, it tests 90
	/// against the player's money.
	/// </summary>
	private bool CantAffordMore() {
		int qty = quantity + 1;

		return TotalCost(qty) > InventoryManager.I().money;
	}

	private CollectableItem ItemForSale() {
		return SellItem().item;
	}

	private ShopInventory.ShopItem SellItem() {
		return sellItem;
	}


	/// <summary>
	/// Cancel closes the dialog only while it is the top modal, so dialogs stacked above it take
	/// the input first.
	/// </summary>
	void Update() {
		if (UIManager.I().highestModal != this) {
			return;
		}

		if (InputController.I().CancelBtn()) {
			BeginClose();
		}
	}

	/// <summary>
	/// Flooring happens after multiplying, not per unit. For example, if BuyPrice gives 12.5, three
	/// units give 37.5, which floors to 37.
	/// </summary>
	private int TotalCost(int quant) {
		return Mathf.FloorToInt(ItemForSale().BuyPrice(SellItem().onSale) * quant);
	}
}
