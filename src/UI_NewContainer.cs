/*
 * Shows the player's inventory beside one furniture piece's container and moves items between
 * them. Init binds the panel to the furniture's contents and hooks render, select and submit
 * handlers on both lists. Clicking a cell sends it through UI_DepositTest.TryTransfer to the other
 * side, then Refresh redraws both lists, the held-item tile and the size fitter. Selecting a cell
 * records the hovered item and its button, which ShowInfoBox uses to place the floating describer.
 * While the held-item tile is visible, Update keeps it on the cursor or on the selected cell.
 */
using Glumberland.Services;
using ProBuilder2.Common;
using System;
using TileStuff;
using UnityEngine;
using UnityEngine.UI;


public class UI_NewContainer : UI_Panel, IRecordInstance
{
	/// <summary>
	/// Set by RecordInstance; RefreshIfInstanced and CloseIfInstanced do nothing while it is null.
	/// </summary>
	public static UI_NewContainer instance;

	/// <summary>
	/// Shown only while UI_DepositTest.heldCell holds an item, and hidden otherwise by
	/// DrawDuplicateTile.
	/// </summary>
	public GameObject duplicateTile;
	public Canvas canvas;

	#region COSMETIC STUFF --------------------------------------------------------------------

	/// <summary>
	/// Template of the last selected cell, or null when that cell was empty or missing.
	/// </summary>
	private CollectableItem hoverItem;
	/// <summary>
	/// Button root of the last selected cell, used as the describer's anchor.
	/// </summary>
	private GameObject lastHoverBtn;

	public ContainedText invName;
	public ContainedText contName;

	public ListBehaviourHandler containerlbh;

	public InventoryContainer container;

	public NewInventoryRenderer invRend;

	public MyContentSizeFitter fitter1;

	#endregion

	public void RecordInstance()
	{
		instance = this;
	}


	public void ShowInfoBox()
	{
		// A null hover item closes any open describer instead of describing nothing.
		if (hoverItem == null)
		{
			UI_FloatingItemDescriber.CloseIfInstanced();
			return;
		}

		var fid = UIManager.I().GetPanel<UI_FloatingItemDescriber>();

		// Needs lastHoverBtn to be set whenever hoverItem is non-null, and SelectCell always sets
		// both together.
		fid.Mode_Slurry().Position(lastHoverBtn.GetComponentInChildren<AltButtonJuice2>().transform).DescribeThis(hoverItem);
	}

	public override void OnPanelIsDestroyed()
	{
		UI_FloatingItemDescriber.CloseIfInstanced();
	}

	#region BUTTON EVENTS ------------------------------------
	public void TransferAllToPlayerInventory()
	{
		// Result codes come from TransferAllBetween: -1 means no stack fitted and 1 means the
		// source was empty; 0 means something moved, and no tip is shown.
		int result = TransferAllBetween(container, Inv());

		if (result == -1)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("Your pockets are full!");
		}
		if (result == 1)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("Nothing to transfer...");
		}
	}

	public void TransferAllToContainer()
	{
		int result = TransferAllBetween(Inv(), container);

		if (result == -1)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("The container is full!");
		}
		if (result == 1)
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init("Nothing to transfer...");
		}
	}

	/// <summary>
	/// Moves each non-empty cell as one whole stack, and only when the target accepts its full
	/// amount; stacks that don't fit stay where they are. Example: the source holds stacks of 3 and
	/// 5 and the target accepts only the 3, so the 3 moves, the 5 stays, and the result is 0.
	/// </summary>
	public int TransferAllBetween(InventoryContainer from, InventoryContainer to)
	{
		int result = -1;

		if (!from.HasStuffInside())
		{
			return 1;
		}

		for (int i = 0; i < from.itms.Count; i++)
		{
			if (from.itms[i].IsEmpty()) { continue; }

			if (to.CanAcceptItem(from.itms[i].template, from.itms[i].amt))
			{
				to.Add(from.itms[i].template, from.itms[i].amt);
				// Runs after Add, so Add still reads the cell's full template and amount.
				from.itms[i].FullyDeplete();
				result = 0;
			}
		}
		return result;
	}
	#endregion

	#region INITIAL DRAWING ------------------------------------

	// draws parts of the UI once 
	public void Init(TileObject_Furniture pwi)
	{
		invName.SetText("your stuff:");
		contName.SetText(pwi.item.DisplayName() + ":");

		// Must be set before the container list is filled, because DrawContainerCell and FillList
		// read it.
		container = pwi.contents;

		invRend.standardTooltip = "deposit";
		invRend.lbh.submitDelegate += ClickedOnInventoryCell;

		invRend.Init();

		invRend.lbh.selectDelegate += SelectCell_Inventory;

		invRend.Refresh();

		// The column count comes from the furniture item, and cells are fixed at 80 by 80.
		containerlbh.GetComponent<GridLayoutGroup>().constraintCount = pwi.item.ContainerColumns();
		containerlbh.GetComponent<GridLayoutGroup>().cellSize = new Vector2(80, 80);
		containerlbh.renderDelegate += DrawContainerCell;
		containerlbh.selectDelegate += SelectCell_Container;
		containerlbh.submitDelegate += ClickedOnContainerCell;
		// One list entry per container slot, empty slots included.
		containerlbh.FillList(container.itms.Count);
		FitFitters();
	}

	private void FitFitters()
	{
		MyContentSizeFitter.RefitThese(new[] { fitter1 });
	}

	#endregion

	public void SelectCell_Container(int index, Transform root)
	{
		SelectCell(container.GetContents(index), root);
	}

	public void SelectCell_Inventory(int index, Transform root)
	{
		SelectCell(InventoryManager.PlayerInv().GetContents(index), root);
	}

	public void SelectCell(InventoryCell cell, Transform root)
	{
		// A null or empty cell clears the hover item, so the describer closes rather than showing
		// stale data.
		hoverItem = ((cell == null) || cell.IsEmpty()) ? null : cell.template;
		lastHoverBtn = root.gameObject;

		ShowInfoBox();
	}

	public void DrawContainerCell(int index, Transform root)
	{
		NewInventoryRenderer.RenderCell(container.GetContents(index), root, false, "take");
	}

	public static void RefreshIfInstanced()
	{
		if (instance != null)
		{
			instance.Refresh();
		}
	}

	public static void CloseIfInstanced()
	{
		if (instance != null && !instance.closing)
		{
			instance.BeginClose();
		}
	}

	/// <summary>
	/// Rebuilds both lists from current slot counts, with the fitter running last so it sizes the
	/// refilled content.
	/// </summary>
	private void Refresh()
	{
		DrawDuplicateTile();
		containerlbh.FillList(container.itms.Count);
		invRend.Refresh();
		FitFitters();
	}

	private void DrawDuplicateTile()
	{
		if (duplicateTile == null) { return; }

		// With no held item, the tile is hidden and nothing else is drawn.
		if ((UI_DepositTest.heldCell == null) || UI_DepositTest.heldCell.IsEmpty())
		{
			duplicateTile.SetActive(false);
			return;
		}
		else
		{
			duplicateTile.SetActive(true);
		}

		Image i = duplicateTile.transform.Find("icon").GetComponent<Image>();
		i.sprite = UI_DepositTest.heldCell.template.Sprite;

		HelperMonkey.I().SpriteSizeClamped(i, 70);
	}

	#region sneakybeaky

	private InventoryContainer Inv()
	{
		return InventoryManager.PlayerInv();
	}

	public void ClickedOnInventoryCell(int index, Transform root)
	{
		InventoryCell aCell = InventoryManager.PlayerInv().GetContents(index);
		// TryTransfer decides what moves; the panel redraws whether or not anything did.
		UI_DepositTest.TryTransfer(aCell, container);

		Refresh();
	}

	public void ClickedOnContainerCell(int index, Transform root)
	{
		InventoryCell aCell = container.GetContents(index);
		UI_DepositTest.TryTransfer(aCell, InventoryManager.PlayerInv());

		Refresh();
	}


	#endregion

	private void Update()
	{
		// Input is ignored while the panel is opening or closing.
		if (opening) { return; }
		if (closing) { return; }

		if (InputController.I().CancelBtn())
		{
			BeginClose();
		}

		// Only an active duplicate tile is repositioned.
		if (duplicateTile == null) { return; }
		if (!duplicateTile.activeSelf) { return; }

		if (InputController.I().UsingMouse())
		{
			UI_Inventory.MatchDuplicateItemToCursor(duplicateTile, canvas);
		}
		else
		{
			UI_Inventory.MatchDuplicateItemToSelectedCell(duplicateTile);
		}
	}

	public void InventorySizeMayHaveChanged()
	{
		// Slot counts are reread on every Refresh, so a resized inventory gets the right number of
		// cells.
		Refresh();
	}
}
