/*
 * Draws one inventory slot from an InventoryCell. Draw stores the cell, marks it selected when its
 * index matches InventoryManager's selectedItem, and fills the tooltip labels only for non-empty
 * cells. Highlight swaps the background sprite on its own, and GiveMode dims empty cells.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using System;

public class UI_InventoryCell : MonoBehaviour
{
	public bool isSelected;	// not the same as the hotbar 'selected' concept

	public Image icon;
	public Image bg;

	public Sprite unselectedBg;
	public Sprite selectedBg;

	public RectTransform quantityHolder;
	public TMP_Text quantity;

	[NonSerialized]
	public InventoryCell cell;

	public ToolTippableUI tt;


	private GameObject button;
	private bool hover;


	public void Awake()
	{
		button = GetComponentInChildren<Button>().gameObject;
	}

	public void Draw(InventoryCell c, int index)
	{
		cell = c;
		isSelected = InventoryManager.I().selectedItem == index;

		// Cleared first, so an empty slot doesn't keep the previous item's tooltip.
		tt.tooltipMessage = "";
		tt.xButton = "";
		tt.aButton = "";

		// Null and empty cells draw alike, and the background is left as it is.
		if (cell == null)
		{
			DrawEmpty();
			return;
		}

		if (cell.IsEmpty())
		{
			DrawEmpty();
			return;
		}

		tt.xButton = "move";
		tt.aButton = "actions";
		tt.tooltipMessage = c.template.DisplayName(false);
		DrawCellContents();
	}

	private void DrawEmpty()
	{
		icon.gameObject.SetActive(false);
		quantityHolder.gameObject.SetActive(false);
	}

	public void Highlight(bool b)
	{
		if (b)
		{
			bg.sprite = selectedBg;
			return;
		}

		bg.sprite = unselectedBg;
	}

	public void GiveMode()
	{
		// Only disables; a filled cell keeps its current interactable state and alpha.
		if (cell == null)
		{
			DisableCell();
			return;
		}
		if (cell.IsEmpty())
		{
			DisableCell();
			return;
		}
	}

	private void DisableCell()
	{
		GetComponentInChildren<Button>().interactable = false;
		// Needs a CanvasGroup on this same object.
		GetComponent<CanvasGroup>().alpha = 0.2f;
	}

	private void DrawCellContents()
	{
		if (cell.amt > 1)
		{
			quantityHolder.gameObject.SetActive(true);
			quantity.text = cell.amt.ToString();
		}
		else
		{
			quantityHolder.gameObject.SetActive(false);
		}

		DrawIcon();

		float alpha = 1.0f;

		// Alpha 0 hides the icon and count while leaving them active; 1 restores them.
		if (IsHeldByCursor(cell))
		{
			alpha = 0;
		}

		SetAlpha(icon, alpha);
		SetAlpha(quantityHolder.gameObject.GetComponent<Image>(), alpha);
		SetAlpha(quantity, alpha);
	}

	private void SetAlpha(UnityEngine.UI.MaskableGraphic g, float a)
	{
		// Only alpha changes; the colour's RGB is kept.
		Color c = g.color;
		c.a = a;
		g.color = c;
	}

	public bool AmHoverState()
	{
		return hover;
	}

	private InventoryCell ItemHeldByCursor()
	{
		return null;
	}

	private bool IsHeldByCursor(InventoryCell itm)
	{
		return ItemHeldByCursor() == itm;
	}

	private void DrawIcon()
	{
		icon.gameObject.SetActive(true);
		icon.sprite = cell.template.Sprite == null ? GraphicsLibrary.Get().fallbackSprite : cell.template.Sprite;
		HelperMonkey.I().SpriteSizeClamped(icon, 70);
	}
}
