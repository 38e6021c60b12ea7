/*
 * Screen overlay for a world figurine group, with one hook per species in the group list. Each
 * hook is moved onto its slot's screen position every frame. Selecting a filled hook removes its
 * figurine. Selecting an empty hook opens the filtered inventory list for single figurines,
 * greying out those that don't match the hook; SubmitFigurine then consumes one and places it. The
 * player is hidden while the panel is open; closing restores the player, the normal game state and
 * the default camera.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_FigurineGroup : UI_Panel, IRecordInstance
{
	public static UI_FigurineGroup instance;
	public Canvas canvas;
	public ContainedText header;
	public ListBehaviourHandler hooks;

	FigurineGroup figurineGroup;
	FigurineLibrary.FigurineGroupList groupList;

	/// <summary>
	/// Rotated by the group's rotation before being added to each slot's position.
	/// </summary>
	public Vector3 offset;

	public void RecordInstance()
	{
		instance = this;
	}

    internal void Init(FigurineGroup figurineGroup, FigurineLibrary.FigurineGroupList group)
    {
		this.figurineGroup = figurineGroup;
		this.groupList = group;
		Player.BeInvisible();

		hooks.submitDelegate += SelectHook;
		hooks.renderDelegate += RenderHook;

		header.SetText(figurineGroup.figurineGroup);

		Refresh();
    }

    private void Refresh()
    {
		hooks.FillList(groupList.species.Length);
    }

	/// <summary>
	/// Set in SelectHook and read later by SubmitFigurine and FigurineDoesntMatchHook, which the
	/// inventory list calls back afterwards.
	/// </summary>
	int selectedHook = -1;
    private void RenderHook(int index, Transform root)
    {
		// naming isnt too elegant but we can take a pass and do it properly as needed
		root.GetComponentInChildren<ContainedText>().SetText(OobletSpeciesData.Get(groupList.species[index]).visualName);

		// A non-null entry in inSlots at this index marks the slot as filled.
		bool full = HelperMonkey.SafeFetch(index, figurineGroup.groupStatus.inSlots) != null;
		root.Find("addBtn").gameObject.SetActive(!full);
		root.Find("removeBtn").gameObject.SetActive(full);
    }

    private void SelectHook(int index, Transform root)
    {
		selectedHook = index;

		// populated? remove
		if(HelperMonkey.SafeFetch(index, figurineGroup.groupStatus.inSlots) != null)
        {
			figurineGroup.groupStatus.RemoveFigurine(selectedHook);
			figurineGroup.Refresh(true);
			Refresh();
		}
		// empty? add...
		else
        {
            // With no figurines in the inventory, an error tip is shown and no list opens.
            if (!UI_FilteredInventoryList.FilterHasResults(Figurines))
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("You have nothing to put here!");
                return;
            }

            UIManager.I().GetPanel<UI_FilteredInventoryList>();
            UI_FilteredInventoryList.instance.action += SubmitFigurine;
			// Set before Init so that a submit commits exactly one figurine.
			UI_FilteredInventoryList.instance.singleItemsOnly = true;
			UI_FilteredInventoryList.instance.disableFilter += FigurineDoesntMatchHook;
            UI_FilteredInventoryList.instance.Init(Figurines, "Add a figurine to this spot!", "Add");
			Refresh();
		}
	}

	private void SubmitFigurine(InventoryCell cell, int amount)
    {
		FigurineItem fig = cell.template as FigurineItem;
		
		// One figurine leaves the inventory before it is placed on the hook chosen in
		// selectedHook.
		cell.ConsumeOne();
		figurineGroup.FigurineAdded(fig, selectedHook);

		Refresh();
	}

	public static bool Figurines(CollectableItem itm)
    {
		// Exact type match, so subclasses of FigurineItem are not accepted.
		return itm.GetType() == typeof(FigurineItem);
    }

	private bool FigurineDoesntMatchHook(CollectableItem itm)
    {
		FigurineItem fig = itm as FigurineItem;
		return !groupList.FigurineMatchesHook(fig, selectedHook);
    }

	public void Update()
    {
		PositionGrps();

		if (closing) return;
		if (opening) return;
		// While the inventory list is open, cancel is left to it and does not close this panel.
		if (UI_FilteredInventoryList.instance != null) return;

		if (InputController.I().CancelBtn())
        {
			BeginClose();
        }
    }

    /// <summary>
    /// Assumes the group's slots have at least as many children as there are hook rows.
    /// </summary>
    private void PositionGrps()
    {
		for (int i = 0; i < hooks.uiList.items.Length; i++)
		{
			Transform item = hooks.uiList.items[i].transform;
			Vector3 without = figurineGroup.slots.GetChild(i).position;
			Vector3 with = without + figurineGroup.transform.rotation * offset;
			item.GetRTransform().anchoredPosition = UIManager.I().ScreenPosition(with, false, canvas);
		}
    }

    public override void OnPanelIsClosing()
    {
		// see ya lol
		Player.BeVisible();
		GameManager.I().GoToNormalState();
		CameraLerp.InstantDefault();
    }
}
