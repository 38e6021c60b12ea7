/*
 * Two-screen item picker. Init stores the filter and lists the matching inventory cells; cells for
 * which disableFilter returns true are greyed out and ignore submits. With singleItemsOnly set, a
 * submit commits a quantity of 1 at once. Otherwise the panel slides to the quantity screen, where
 * plus and minus keep the quantity between 1 and the cell's amount. Commit calls `action` with the
 * cell and quantity, then closes. Cancel steps back from quantity to items, or closes from the
 * items screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_FilteredInventoryList : UI_Panel, IRecordInstance
{
	public static UI_FilteredInventoryList instance;

	/// <summary>
	/// Starts at chooseItem, the enum's default value.
	/// </summary>
	public State state; public enum State { chooseItem, chooseQuantity }
	List<InventoryCell> foundCells;

	[Header("Screen 1")]
	public ListBehaviourHandler renderedItems;

	[Header("Screen 2")]
	public RectTransform quantityGrp;
	public RectTransform cellsGrp;

	public RectTransform onScreen_quantity;
	public RectTransform onScreen_cells;
	public RectTransform offScreen;

	public AltButtonJuice2 plusButton;
	public AltButtonJuice2 minusButton;
	public TMP_Text quantityText;
	public UI_LinearMeter quantityMeter;
	public Image chosenItemSprite;
	public TMP_Text chosenItemText;
	public TMP_Text commitBtnText;

	public ContainedText instructions;

	// filter state / return
	[NonSerialized]
	ItemFilterDelegate filter;
	/// <summary>
	/// Read on submit, so callers set it before the player picks an item.
	/// </summary>
	public bool singleItemsOnly;

	InventoryCell chosenCell;
	int quantity;
	/// <summary>
	/// Time of the last screen slide; Update ignores cancel for 0.5 s after it.
	/// </summary>
	float lastUISlideTime;

	public delegate void DoThis(InventoryCell cell, int amount);
	/// <summary>
	/// Commit invokes this without a null check, so a subscriber is needed before a commit happens.
	/// </summary>
	public event DoThis action;

	// disables (greys out) cells if they match this filter
	// sortof a reverse of filter so it functions whether we even have a filter or not
	// (and still works if the filter function used is null)
	public event ItemFilterDelegate disableFilter;

	public void RecordInstance()
	{
		instance = this;
	}

    /// <summary>
    /// Delegates are subscribed before Refresh so that the first fill renders through RenderCell.
    /// </summary>
    public void Init(ItemFilterDelegate f, string _instructions, string _commitBtnText)
    {
		filter = f;
		renderedItems.renderDelegate += RenderCell;
		renderedItems.submitDelegate += SubmitCell;

		commitBtnText.text = _commitBtnText;
		instructions.SetText(_instructions);

		Refresh();

		plusButton.SetRepeatAction(PlusBtn);
		minusButton.SetRepeatAction(MinusBtn);
	}

	public void Commit()
    {
		action(chosenCell, quantity);
		BeginClose();
    }

	private void RenderCell(int index, Transform root)
	{
		InventoryCell cell = foundCells[index];

		bool disabled = disableFilter != null && disableFilter(cell.template);
		Debug.Log(disabled);

		if (disabled)
        {
			root.GetComponentInChildren<AltButtonJuice2>().Disable();
        }
		else
        {
			root.GetComponentInChildren<AltButtonJuice2>().UnDisable();
		}

		// set graphic sprite to sprite but keep color so we can end up w/ cool things like highlitening and such
		root.Find("btn/img").GetComponent<Image>().sprite = cell.template.sprite;
		root.Find("quant/txt").GetComponent<TMP_Text>().text = cell.amt.ToString();

	}

	/// <summary>
	/// Reads the disabled state that RenderCell set from disableFilter.
	/// </summary>
	private void SubmitCell(int index, Transform root)
	{
		// hardcoded ordering for foundcells & renderitem
		if(root.GetComponentInChildren<AltButtonJuice2>().IsDisabled())
        {
			// disabled
			return;
        }

		chosenCell = foundCells[index];

		if (!singleItemsOnly)
		{
			EnterState(State.chooseQuantity);
		}
		else
        {
			quantity = 1;
			Commit();
        }
	}

	/// <summary>
	/// Entering the current state does nothing. Otherwise it records the slide time and slides the
	/// two groups in opposite directions.
	/// </summary>
	private void EnterState(State s)
    {
		if (state == s) return;

		state = s;
		lastUISlideTime = Time.unscaledTime;

		switch (state)
		{
			case State.chooseItem:
				UIManager.I().SlideSection(cellsGrp, offScreen, onScreen_cells);
				UIManager.I().SlideSection(quantityGrp, quantityGrp, offScreen, false);
				Refresh();
				break;

			case State.chooseQuantity:
				UIManager.I().SlideSection(cellsGrp, cellsGrp, offScreen, false);
				UIManager.I().SlideSection(quantityGrp, offScreen, onScreen_quantity);

				// Each new quantity screen starts at 1.
				quantity = 1;
				chosenItemSprite.sprite = chosenCell.template.sprite;
				chosenItemText.text = chosenCell.template.DisplayName(false);
				Refresh();
				break;
		}
	}

	/// <summary>
	/// The items screen fetches the cells again, so returning to it shows the current inventory.
	/// </summary>
	private void Refresh()
    {
        switch (state)
        {
            case State.chooseItem:
				foundCells = InventoryManager.I().playerInventory.GetFilteredCells(filter);
				renderedItems.FillList(foundCells.Count);
				break;

            case State.chooseQuantity:
				RenderQuantity();
				UpdatePlusMinusButtons();
				break;
        }
	}

    /// <summary>
    /// e.g. 3 chosen from 7 shows "3 / 7", and the meter is set to 3 of 7.
    /// </summary>
    private void RenderQuantity()
    {
		int q = quantity; int a = chosenCell.amt;
		string format = "[x] / [y]".Replace("[x]", q.ToString()).Replace("[y]", a.ToString());
		quantityText.text = format;
		quantityMeter.SetValues(q, a);
    }

	/// <summary>
	/// Plus is enabled only below the cell amount and minus only above 1, so with an amount of 1
	/// both are disabled.
	/// </summary>
	private void UpdatePlusMinusButtons()
    {
		bool plus = quantity < chosenCell.amt;
		bool minus = quantity > 1;

		if (plus)
			plusButton.UnDisable();
		else
			plusButton.Disable();

		if(minus)
			minusButton.UnDisable();
		else
			minusButton.Disable();
    }

    /// <returns>true if panel will launch</returns>
    public static bool LaunchIfFilterHasResults(ItemFilterDelegate f, string _instructions, string _commitBtnText)
	{
		// Returns false without opening a panel when nothing matches.
		if (!FilterHasResults(f)) return false;

		UIManager.I().GetPanel<UI_FilteredInventoryList>().Init(f, _instructions, _commitBtnText);
		return true;
	}

	/// <returns>true if filter has results</returns>
	public static bool FilterHasResults(ItemFilterDelegate f)
	{
		List<InventoryCell> found = InventoryManager.I().playerInventory.GetFilteredCells(f);
		// A null or empty result counts as no results.
		if (found == null || found.Count == 0) return false;
		else return true;
	}

	public void PlusBtn()
    {
		// The disabled check keeps a held repeat action from going past the cell amount.
		if (plusButton.IsDisabled()) return;

		quantity++;
		Refresh();
    }

	public void MinusBtn()
	{
		if (minusButton.IsDisabled()) return;

		quantity--;
		Refresh();
	}

	void Update()
    {
		if (closing || opening) return;
		// e.g. after a slide at t=10.0, cancel is ignored until after 10.5.
		if (Time.unscaledTime - lastUISlideTime <= 0.5f) return;

		if(InputController.I().CancelBtn())
        {
            switch (state)
            {
                case State.chooseItem:
					BeginClose();
					break;

				case State.chooseQuantity:
					EnterState(State.chooseItem);
					break;
            }
		}
    }
}
