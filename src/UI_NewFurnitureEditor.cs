/*
 * Lets the player place furniture and apply decor to their house: wallpaper and flooring inside,
 * paint on the outer walls. Init first calls the inventory manager's furniture and decor send
 * methods, restores two fixed items when they are neither placed nor held, and then takes filtered
 * cell lists that every render and submit handler indexes into. Two tabs switch between the
 * furniture root and the decor root, and the last tab is remembered in a static between openings.
 * The current scene decides which sections show and which submits work. Applying decor toggles one
 * slot on the house, re-renders it and closes the panel, while choosing furniture enters placement
 * mode and also closes. TryFurnish checks the area and whether decorating is allowed before
 * opening the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TileStuff;

public class UI_NewFurnitureEditor : UI_Panel, IRecordInstance
{
	public static UI_NewFurnitureEditor instance;

	public ListBehaviourHandler furnitureList;
	public ListBehaviourHandler wallpaperList;
	public ListBehaviourHandler floorsList;
	public ListBehaviourHandler paintList;

	public GameObject noFurnitureMessage;
	public GameObject noWallpaperMessage;
	public GameObject noFlooringMessage;
	public GameObject noPaintMessage;


	public GameObject furnitureHeader;
	public GameObject wallpaperHeader;
	public GameObject flooringHeader;
	public GameObject paintHeader;

	/// <summary>
	/// Filled in Init. List indices from the handlers point into these lists, so they must match
	/// the counts passed to FillList in Refresh.
	/// </summary>
	public List<InventoryCell> furniture;
	public List<InventoryCell> wallpapers;
	public List<InventoryCell> floors;
	public List<InventoryCell> paints;

	public UI_Tabs tabs;

	public MyContentSizeFitter decorFitter;
	public MyContentSizeFitter furnitureFitter;

	/// <summary>
	/// Static, so the chosen tab carries over to the next opening.
	/// </summary>
	static int mLastOpenedTab;

	public void RecordInstance()
	{
		instance = this;
	}

	private void Awake()
	{
		var modal = UIManager.I().GetPanel<UI_GenericModal>(null, 3);
	}

	public void Init(bool viaGrumboire)
	{
		// Called before the lists are filtered below, so those lists see whatever these calls
		// move.
		InventoryManager.I().SendToFurnitureInventory(null);
		InventoryManager.I().SendToDecorInventory(null);

		// Each fixed item is added to the furniture inventory only if it is missing both from the
		// world's tiles and from that inventory, so a placed or held copy is never duplicated.
		AddItemIfMIssingFromWorldAndInventory(camperStoveUUID);
		AddItemIfMIssingFromWorldAndInventory(camperBedUUID);

		openedViaGrumboire = viaGrumboire;

		if (GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse)
		{
			InventoryManager.I().newFurnitureAlert = false;
		}

		// Opening via Grumboire allows the furniture tab outside the house; otherwise only the
		// house allows it.
		var canDecorateHere = GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse || viaGrumboire;

		furniture = InventoryManager.I().furnitureInventory.GetFilteredCells(ItemLibrary.ItemIsFurniture);
		wallpapers = InventoryManager.I().decorInventory.GetFilteredCells(ItemLibrary.ItemIsWallpaper);
		floors = InventoryManager.I().decorInventory.GetFilteredCells(ItemLibrary.ItemIsFlooring);
		paints = InventoryManager.I().decorInventory.GetFilteredCells(ItemLibrary.ItemIsPaint);

		furnitureList.renderDelegate += RenderFurniture;
		furnitureList.selectDelegate += SelectItem;
		furnitureList.deselectDelegate += DeselectItem;
		furnitureList.submitDelegate += SubmitFurniture;
		furnitureList.rightClickDelegate += RightClickFurniture_Editor;

		tabs.tabChanged += ChangedTab;

		int index = mLastOpenedTab;

		// Tabs are filled before the remembered index is selected; when decorating is not allowed
		// here, the furniture tab is disabled and the decor tab is selected instead.
		tabs.Fill();
		tabs.SelectTab(index);

		if (!canDecorateHere)
		{
			tabs.DisableTab(FURNITURE_TAB);
			tabs.SelectTab(DECOR_TAB);
		}

		wallpaperList.renderDelegate += RenderWallpaper;
		wallpaperList.submitDelegate += SubmitWallpaper;

		floorsList.renderDelegate += RenderFloor;
		floorsList.submitDelegate += SubmitFloor;

		paintList.renderDelegate += RenderPaint;
		paintList.submitDelegate += SubmitPaint;

		Refresh();
	}

	void AddItemIfMIssingFromWorldAndInventory(string uuid)
	{
		var item = FullItemLibrary.Get().GetItemByUUID(uuid);
		bool inWorld = TileManager.I().TilesContainThis(item);
		bool inInv = InventoryManager.I().furnitureInventory.HasItem(item);
		if (!inWorld && !inInv)
		{
			InventoryManager.I().furnitureInventory.Add(item);
		}
	}

	private void RightClickFurniture_Editor(int index, Transform root)
	{
	}

	private void SubmitPaint(int index, Transform root)
	{
		// Paint works only on the farm and changes the outer walls. Picking the paint already
		// applied removes it.
		if (GameManager.I().WhatSceneAreWeIn() != SceneTag.playerFarm)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("You can't use that here!");
			return;
		}

		var paint = paints[index].template as DecorativeItem;

		// The toggle compares references: the same item clears the slot, and any other item
		// replaces it.
		if (House().outerWalls_covering == paint)
		{
			House().outerWalls_covering = null;
		}
		else
		{
			House().outerWalls_covering = paint;
		}

		DecorChanged(false);
	}
	private void SubmitFloor(int index, Transform root)
	{
		if (GameManager.I().WhatSceneAreWeIn() != SceneTag.playerHouse)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("You can't use that here!");
			return;
		}

		// Same toggle as paint, but for the interior floor, and only inside the house.
		var floor = floors[index].template as DecorativeItem;

		if (House().innerFloor == floor)
		{
			House().innerFloor = null;
		}
		else
		{
			House().innerFloor = floor;
		}

		DecorChanged(true);
	}

	private void SubmitWallpaper(int index, Transform root)
	{
		if (GameManager.I().WhatSceneAreWeIn() != SceneTag.playerHouse)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("You can't use that here!");
			return;
		}

		// Same toggle for the interior wall covering.
		var wallpaper = wallpapers[index].template as DecorativeItem;

		if (House().innerWalls_covering == wallpaper)
		{
			House().innerWalls_covering = null;
		}
		else
		{
			House().innerWalls_covering = wallpaper;
		}

		DecorChanged(true);
	}

	private void DecorChanged(bool interior)
	{
		// true re-renders the interior and false the exterior; in both cases the editor closes.
		if (interior)
		{
			WorldItemManager.I().RenderPlayerHouseInterior(House());
		}
		else
		{
			WorldItemManager.I().RenderPlayerHouse(House());
		}
		BeginClose();
	}

	WorldItemManager.PlayerBuildingTemplate House()
	{
		return WorldItemManager.I().playerHouse;
	}

	/// <summary>
	/// Example: 0 items in the right scene hides the list, shows the empty message and keeps the
	/// header; in the wrong scene all three are hidden.
	/// </summary>
	static void ToggleComponents(GameObject header, ListBehaviourHandler list, GameObject noneMessage, int amount, bool correctScene)
	{
		list.gameObject.SetActive(amount >= 1 && correctScene);
		noneMessage.SetActive(amount < 1 && correctScene);
		header.SetActive(correctScene);
	}

	void Refresh()
	{
		var currentScene = GameManager.I().WhatSceneAreWeIn();

		// The furniture, wallpaper and flooring sections show only in the house, and paint only on
		// the farm.
		ToggleComponents(furnitureHeader, furnitureList, noFurnitureMessage, furniture.Count, currentScene == SceneTag.playerHouse);
		ToggleComponents(wallpaperHeader, wallpaperList, noWallpaperMessage, wallpapers.Count, currentScene == SceneTag.playerHouse);
		ToggleComponents(flooringHeader, floorsList, noFlooringMessage, floors.Count, currentScene == SceneTag.playerHouse);
		ToggleComponents(paintHeader, paintList, noPaintMessage, paints.Count, currentScene == SceneTag.playerFarm);

		furnitureList.FillList(furniture.Count);
		wallpaperList.FillList(wallpapers.Count);
		floorsList.FillList(floors.Count);
		paintList.FillList(paints.Count);

		UI_GenericOobletListModule.HookToBase_Arr_S(new Transform[] {wallpaperList.transform, floorsList.transform }, 100);

		// Fitters are resized only when active in the hierarchy, so the hidden tab's root is
		// skipped.
		if (decorFitter.gameObject.activeInHierarchy)
		{
			decorFitter.Resize(true);
		}

		if (furnitureFitter.gameObject.activeInHierarchy)
		{
			furnitureFitter.Resize(true);
		}
	}

	private void RenderPaint(int index, Transform root)
	{
		RenderDecor(paints[index].template as DecorativeItem, root);
	}

	private void RenderFloor(int index, Transform root)
	{
		RenderDecor(floors[index].template as DecorativeItem, root);
	}

	void RenderDecor(DecorativeItem decorativeItem, Transform root)
	{
		root.Find("btn/icon").GetComponent<Image>().sprite = decorativeItem.Sprite;
	}

	void RenderWallpaper(int index, Transform root)
	{
		RenderDecor(wallpapers[index].template as DecorativeItem, root);
	}

	void ChangedTab(int index, Transform root)
	{
		// Both roots are hidden first and then only the one matching index is shown; an index
		// matching neither tab leaves both hidden.
		furnitureList_root.gameObject.SetActive(false);
		decorList_root.gameObject.SetActive(false);

		UI_FloatingItemDescriber.CloseIfInstanced();

		switch (index)
		{
			case FURNITURE_TAB:
			furnitureList_root.gameObject.SetActive(true);
			break;

			case DECOR_TAB:
			decorList_root.gameObject.SetActive(true);
			break;
		}

		// Stored before Refresh so the next Init reopens this tab.
		mLastOpenedTab = index;

		Refresh();
	}

	private void SubmitFurniture(int index, Transform root)
	{
		// Furniture can be placed only inside the house.
		if (GameManager.I().WhatSceneAreWeIn() != SceneTag.playerHouse)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("You can't place that here!");
			return;
		}

		var d = UIManager.I().GetPanel<UI_DecorModeTooltips>();
		InventoryCell cell = furniture[index];

		// Placement mode takes the chosen cell, and the editor closes so placement can proceed.
		PlaceItemHelper.I().EnterPlacementMode(cell);

		BeginClose();
	}


	/// <summary>
	/// Items that Init restores through AddItemIfMIssingFromWorldAndInventory.
	/// </summary>
	public const string camperStoveUUID = "949872f2b118b8c479ef80d5b81be28d";
	public const string camperBedUUID = "05fc7f481d666da41b9fe9c95014db33";

	private void DeselectItem(int index, Transform root)
	{

	}

	private void SelectItem(int index, Transform root)
	{
		// The describer is anchored at the button's AltButtonJuice2 transform, in no special mode.
		UIManager.I().GetPanel<UI_FloatingItemDescriber>().Position(root.GetComponentInChildren<AltButtonJuice2>().transform).Mode_None().DescribeThis(furniture[index].template);
	}

	private void RenderFurniture(int index, Transform root)
	{
		root.Find("btn/icon").GetComponent<Image>().sprite = furniture[index].template.Sprite;
		// The check mark is hidden on every furniture entry.
		root.Find("check").gameObject.SetActive(false);
	}

	public override void OnPanelIsClosing()
	{
		// The generic modal and the describer are closed along with the editor.
		UI_GenericModal.CloseIfInstanced();
		UI_FloatingItemDescriber.CloseIfInstanced();
	}

	const int FURNITURE_TAB = 0;
	const int DECOR_TAB = 1;

	public Transform furnitureList_root;
	public Transform decorList_root;

	private void Update()
	{
		if (closing || opening) { return; }

		// Cancel closes the editor together with the decor tooltips and the most recent
		// placement-mode panel.
		if (InputController.I().CancelBtn())
		{
			BeginClose();
			UI_DecorModeTooltips.Close();
			UI_FurniturePlacementMode.CloseLatest();
			return;
		}
	}
	

	bool openedViaGrumboire;

	public static bool TryFurnish(bool viaGrumboire = false)
	{
		var currentScene = GameManager.I().WhatSceneAreWeIn();
		// The farm and the house are valid areas, and any scene is valid when opened via
		// Grumboire. An invalid area returns false with no message; a valid area where decorating
		// isn't allowed shows a tip and returns false. Example: on the farm with CanDecorate
		// false, the tip appears and the result is false.
		bool validArea = currentScene == SceneTag.playerFarm || currentScene == SceneTag.playerHouse;

		if (viaGrumboire)
		{
			validArea = true;
		}

		SystemToggle.CanDecorate();

		if (!validArea)
		{
			return false;
		}

		if (SystemToggle.CanDecorate())
		{
			UIManager.I().GetPanel<UI_NewFurnitureEditor>().Init(viaGrumboire);
			return true;
		}

		UIManager.I().GetPanel<UI_ErrorTip>().Init("You need to fix up your house first!");
		return false;
	}
}
