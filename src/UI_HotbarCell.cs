/*
 * Draws one hotbar slot and forwards clicks on it to UI_HotBar with the slot index that Setup
 * stored. DrawItem and DrawEmpty both go through DrawBg, which reads isSelected, so that field
 * must be set before drawing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using TMPro;

public class UI_HotbarCell : MonoBehaviour
{
	public bool isSelected;
	public TMP_Text cellNumber;
	public Image icon;
	public Image bg;
	public Sprite squareSprite;
	public Sprite circleSprite;

	public Color selectedColor;
	public Color unselectedColor;

	public RectTransform quantityHolder;
	public TMP_Text quantity;

	public UI_LinearMeter meter;

	private int mSlot;

	public void Setup(int slot, int num)
	{
		cellNumber.text = "";
		mSlot = slot;

		// Each call adds another listener, so a second Setup on the same cell makes a click report
		// the slot twice.
		UnityEvent ue = transform.gameObject.GetComponentInChildren<Button>().onClick;
		ue.AddListener(delegate { OnClick(); });
	}

	private void OnClick()
	{
		UI_HotBar.instance.ClickedHotbarItem(mSlot);
	}

	public void DrawEmpty()
	{
		meter.gameObject.SetActive(false);
		DrawBg(true);

		icon.gameObject.SetActive(false);

		quantityHolder.gameObject.SetActive(false);
	}

	private void DrawBg(bool empty = false)
	{
		float size = 1.0f;
		Sprite sp = squareSprite;

		if (isSelected)
		{
			size = 1.2f;
			sp = squareSprite;
			bg.color = selectedColor;
		}
		else
		{
			bg.color = unselectedColor;
		}

		// Empty overrides both sprite and scale: an empty slot is a 0.33 circle whether selected
		// or not, though its colour still follows selection.
		if (empty)
		{
			sp = circleSprite;
			size = 0.33f;
		}

		// Scales the whole cell: 1.2 when selected, 1.0 otherwise.
		transform.localScale = Vector3.one * size;
		bg.sprite = sp;
	}

	public void DrawItem(InventoryCell itm)
	{
		if (itm.ItemTagged(ItemTag.wateringCan))
		{
			meter.gameObject.SetActive(true);
			// Watering cans show the current level against the can's capacity.
			meter.SetValues(InventoryManager.I().GetWateringCanLevel(), (itm.template as WateringCanItem).Capacity);
		}
		else
		{
			meter.gameObject.SetActive(false);
		}

		DrawBg(false);

		// A single item shows no count.
		if (itm.amt > 1)
		{
			quantityHolder.gameObject.SetActive(true);
			quantity.text = itm.amt.ToString();
		}
		else
		{
			quantityHolder.gameObject.SetActive(false);
		}

		DrawIcon(itm);
	}

	private void DrawIcon(InventoryCell itm)
	{
		icon.gameObject.SetActive(true);
		icon.sprite = itm.template.Sprite == null ? GraphicsLibrary.Get().fallbackSprite : itm.template.Sprite;
		HelperMonkey.I().SpriteSizeClamped(icon, 70);
	}
}
