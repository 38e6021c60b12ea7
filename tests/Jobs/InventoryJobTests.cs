using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InventoryJobTests : GameTest
{
	static int SlotOf(string itemName) => InventoryManager.PlayerInv().itms.FindIndex(c => !c.IsEmpty() && c.template.name == itemName);

	// The mouse moves over a control: its EventTrigger gets the pointer-enter (the hover selects it).
	internal static void Hover(GameObject control)
	{
		control.GetComponent<EventTrigger>().OnPointerEnter(new PointerEventData(EventSystem.current) { pointerEnter = control });
		GameHost.RunFrames(2);
	}

	// A right click where the mouse is.
	internal static void RightClick() => PlayerHands.PressKey(KeyCode.Mouse1);

	// The button of a list row (a UI_List clone) with the given index.
	internal static GameObject Row(Component panel, string listPath, int index)
	{
		var list = panel.transform.Find(listPath).GetComponent<UI_List>();
		Assert.True(list.items != null && list.items.Length > index, "list " + listPath + " has no row " + index);
		return list.items[index].GetComponentInChildren<Button>().gameObject;
	}

	// Opens the journal on its inventory page (Tab), then opens a cell's context menu by pointing
	// at it and right-clicking; returns the menu.
	internal static UI_ContextMenu OpenCellMenu(int slot)
	{
		var page = UI_Inventory.instance != null && !UI_Inventory.instance.closing ? UI_Inventory.instance : null;
		if (page == null) page = PlayerHands.OpenJournal();
		Hover(Row(page, "panel/invHolder/inv/grid", slot));
		RightClick();
		var menu = PlayerHands.WaitForPanel<UI_ContextMenu>();
		PlayerHands.Run(0.2f);
		return menu;
	}

	internal static string[] MenuLabels(UI_ContextMenu menu) => menu.lbh.uiList.items.Where(i => i.activeSelf)
		.Select(i => i.transform.Find("label").GetComponent<TMP_Text>().text).ToArray();

	internal static void Choose(UI_ContextMenu menu, string label)
	{
		var labels = MenuLabels(menu);
		int i = System.Array.IndexOf(labels, label);
		Assert.True(i >= 0, "no '" + label + "' in the menu: " + string.Join(",", labels));
		PlayerHands.Press(Row(menu, "panel/list", i).GetComponent<Button>());
		PlayerHands.Run(0.3f);
	}

	// A click on a hotbar cell and the hotbar-up action select slots; in the journal's
	// inventory page a right click on a cell opens its menu, "drop" puts the stack on the ground and
	// "delete" (after the yes) removes it.
	[Fact]
	public void HotbarInventoryContextMenu()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var inv = InventoryManager.PlayerInv();
		int sunbell = SlotOf("Sunbell"), cookie = SlotOf("cookie");
		Assert.True(sunbell >= 0 && cookie >= 0, "starter items: " + string.Join(",", inv.itms.Select(c => c.IsEmpty() ? "-" : c.template.name + "x" + c.amt)));
		Assert.Equal(2, inv.itms[cookie].amt);

		// The hotbar: click the cookie's cell, then step one slot on with the hotbar-up action.
		Assert.NotNull(UI_HotBar.instance);
		PlayerHands.Press(Row(UI_HotBar.instance, "panel/cells", cookie).GetComponent<Button>());
		GameHost.RunFrames(2);
		Assert.Equal(cookie, InventoryManager.I().selectedItem);
		Assert.Same(inv.itms[cookie], InventoryManager.I().SelectedHotbarItem());
		Assert.True(UI_HotBar.instance.cellsList.items[cookie].GetComponent<UI_HotbarCell>().isSelected);
		PlayerHands.Pad().TapButton("hotbarUp");
		GameHost.RunFrames(2);
		Assert.Equal(cookie + 1, InventoryManager.I().selectedItem);

		// The journal opens on the inventory page: name, money, one cell a pocket with its count.
		var page = PlayerHands.OpenJournal();
		Assert.NotNull(UIManager.I().GetOpenPanel<UI_GrumboireModal>());
		Assert.Equal("Tess", page.playerName[0].text);
		Assert.Equal("100 Gummies", page.moneyText.text);
		var cell = page.invRend.lbh.uiList.items[cookie].transform;
		Assert.Equal("2", cell.Find("btn/amt_bg/amt").GetComponent<TMP_Text>().text);

		// Right click on the sunbell: delete, drop, cancel; drop it (it lands in front of the player).
		var menu = OpenCellMenu(sunbell);
		Assert.Equal("Sunbell", menu.titleText.textComponent.text);
		Assert.Equal(new[] { "delete", "drop", "cancel" }, MenuLabels(menu));
		Choose(menu, "drop");
		Assert.True(inv.itms[sunbell].IsEmpty());
		Assert.Contains(Object.FindObjectsOfType<NewPhysicsPickup>(), p => p.item != null && p.item.name == "Sunbell");
		Assert.Null(UIManager.I().GetOpenPanel<UI_ContextMenu>());

		// Right click on the cookies: consume is offered too; delete asks first.
		menu = OpenCellMenu(cookie);
		Assert.Equal(new[] { "consume", "delete", "drop", "cancel" }, MenuLabels(menu));
		Choose(menu, "delete");
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Contains("Cookie", confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");
		PlayerHands.Run(0.3f);
		Assert.True(inv.itms[cookie].IsEmpty());
		Assert.False(page.invRend.lbh.uiList.items[cookie].transform.Find("btn/amt_bg").gameObject.activeSelf);

		PlayerHands.AssertNoErrors();
	}

	// Food: in the inventory page a right click on the cookies offers "consume"; eating one
	// takes it from the stack, gives its energy (up to the day's cap) and slots its run-speed effect.
	[Fact]
	public void EatFromInventory()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var inv = InventoryManager.PlayerInv();
		int cookie = SlotOf("cookie");
		float before = InventoryManager.I().currentPlayerEnergy;

		var menu = OpenCellMenu(cookie);
		Choose(menu, "consume");
		Assert.Equal(1, inv.itms[cookie].amt);
		var effect = InventoryManager.I().playerEffectSlots[(int)HarvestedItem.ItemConsumeEffect.incRunSpeed];
		Assert.True(effect != null && effect.isNotNull);
		Assert.Equal(20f, effect.value);
		Assert.Equal(System.Math.Min(before + 10, NumberLibrary.PlayerEnergySize(true)), InventoryManager.I().currentPlayerEnergy);
		PlayerHands.AssertNoErrors();
	}

	// Potions: a right click on the grow potion offers "use"; the ooblet picker lists the
	// ooblet following the player; choosing it and saying yes uses the potion on it (one size
	// bigger), and after the little scene the journal comes back.
	[Fact]
	public void UsePotionOnFollowingOoblet()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var inv = InventoryManager.PlayerInv();
		int potion = SlotOf("growPotion");
		var ooblet = OobletManager.I().GetCurrentFollowBabies_Stats().Single();
		int size = ooblet.embiggened_state;

		var menu = OpenCellMenu(potion);
		Assert.Equal(new[] { "use", "delete", "drop", "cancel" }, MenuLabels(menu));
		Choose(menu, "use");
		var picker = PlayerHands.WaitForPanel<UI_GenericOobletList>();
		PlayerHands.Run(0.3f);
		var row = Row(picker, "panel/lists/content/follow/list", 0);
		Assert.Equal(ooblet.nickName, row.transform.Find("oobletName/GameObject/name").GetComponent<TMP_Text>().text);
		PlayerHands.Press(row.GetComponent<Button>());
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Contains(ooblet.nickName, confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");

		Assert.Equal(size + 1, ooblet.embiggened_state);
		Assert.True(inv.itms[potion].IsEmpty());
		bool back = GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_Inventory.instance != null && !UI_Inventory.instance.closing && !UI_Inventory.instance.opening, 900);
		Assert.True(back, "the journal did not come back; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// Pockets: from a save whose pockets hold one planklet and are full otherwise. The five
	// planklets of a snapped branch join the planklet's row; the nurnies of a smashed rock find no
	// room and stay on the ground, even when the player walks up to them; once a cell is freed
	// (the trash deleted in the journal) the player walks to them and all five go into one row.
	[Fact]
	public void PickupsStackAndWaitForRoomInFullPockets()
	{
		SaveLoadTests.PlayFromSave(data, save => FillPocketsInSave(save, "item-planklet", "item-TrashItem", "item-oobsidian",
			"item-fish_minnow", "item-plamp", "item-quib", "item-Cupcake", "item-SunbellSyrup", "item-clomperSeed", "item-shrumboSeed", "item-clickyclawsSeed", "item-GotsaponToken",
			"item-crumberry", "item-clomperSeed_unusual",
			"item-shrumboSeed_unusual", "item-clickyclawsSeed_unusual", "item-clomperSeed_gleamy"));
		var inv = InventoryManager.PlayerInv();
		int rows = inv.itms.Count, planklet = SlotOf("planklet");
		Assert.True(inv.GetEmptyCell() == null, string.Join(",", inv.itms.Select(c => c.IsEmpty() ? "-" : c.template.name)));

		var branch = ForagingJobTests.Grown(RegionLog.StaticPickupData.PickupType.fallenBranch);
		float ground = branch.position.y;
		ForagingJobTests.Tap(branch, () => branch == null);
		ForagingJobTests.Gather("planklet", 6, ground);
		Assert.Equal(6, inv.itms[planklet].amt);
		Assert.Equal(rows, inv.itms.Count);

		var rock = ForagingJobTests.Grown(RegionLog.StaticPickupData.PickupType.nurnyRock);
		ground = rock.position.y;
		ForagingJobTests.Tap(rock, () => rock == null);
		PlayerHands.Run(1.5f);
		var nurnies = Object.FindObjectsOfType<NewPhysicsPickup>().Where(p => p.item.name == "nurny").ToArray();
		Assert.Equal(5, nurnies.Length);
		PlayerHands.WalkTo(nurnies[0].transform.position, 0.3f);
		PlayerHands.Run(1f);
		Assert.Equal(5, Object.FindObjectsOfType<NewPhysicsPickup>().Count(p => p.item.name == "nurny"));
		Assert.Equal(0, FarmingJobTests.Count("nurny"));

		var menu = OpenCellMenu(SlotOf("TrashItem"));
		Choose(menu, "delete");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/yep");
		Assert.True(GameHost.RunUntil(() => UI_ContextMenu.instance == null && UI_ConfirmationDialog.instance == null, 300), "the menu stayed");
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Inventory>() == null, 300), "the journal did not close");
		ForagingJobTests.Gather("nurny", 5, ground);
		Assert.Equal(5, inv.itms[SlotOf("nurny")].amt);
		Assert.Equal(rows, inv.itms.Count);
		PlayerHands.AssertNoErrors();
	}

	// The given items, one each, in the empty cells of the player's pockets (in the save's own form).
	static void FillPocketsInSave(JsonObject save, params string[] uuids)
	{
		foreach (string uuid in uuids) CreatureJobTests.InPocketsInSave(save, uuid);
	}
}
