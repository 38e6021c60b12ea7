/*
 * Grows a pool of clones of sourceItem under the same parent and shows the first N of them.
 * ResizeTo instantiates only what is missing and deactivates extras without destroying them. When
 * resizeRectToCount is 0 or 1, it then sets this RectTransform's height or width to fit. Reset
 * destroys every clone, while PagingOffset and GetComponentsInItems work on the items array as it
 * stands.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UI_List : MonoBehaviour
{
	[Tooltip("off:-1, vertical:0, horizontal:1")]
	public int resizeRectToCount = -1;
	public int countPerRowOrColumn = 1;
	public GameObject sourceItem;
	public GameObject[] items;
	public CanvasGroup canvasGroup;

	public float sizeOfElements;
	public float spaceBetweenElements;
	public float padding;
	[System.NonSerialized]
	public int currentSize;

	// Start is called before the first frame update
	void Start()
	{
		if (sourceItem != null)
		{
			sourceItem.SetActive(false);
		}
	}

	public void Reset()
	{
		if (items == null)
			return;
		for (int i = 0; i < items.Length; i++)
		{
			Destroy(items[i]);
		}
		// Nulled so the next ResizeTo starts from an empty array; Destroy itself is deferred to
		// the end of the frame.
		items = null;
	}

	public void Hide()
	{
		if (canvasGroup == null)
			return;

		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
	}

	public void Show()
	{
		if (canvasGroup == null)
			return;

		canvasGroup.alpha = 1;
		canvasGroup.interactable = true;
	}

	public void ResizeTo(int amount)
	{
		if (sourceItem == null)
			return;
		sourceItem.SetActive(false);

		if (items == null)
		{
			items = new GameObject[] { };
		}

		AddDeficit(amount, items.Length);
		HideExcess(amount);

		currentSize = amount;
		ResizeRect(currentSize);
	}

	private void ResizeRect(int numberOfCells)
	{
		if (resizeRectToCount == -1)
			return;

		// Rows or columns needed: 7 cells at 3 per row gives ceil(7/3) = 3.
		int divDenom = countPerRowOrColumn == 1 ? numberOfCells :
			Mathf.CeilToInt(((float)numberOfCells) / ((float)countPerRowOrColumn) * 1.0f);
		// Gaps sit only between rows, so 3 rows have 2; zero cells clamp to 0 gaps and the size
		// becomes just the padding.
		int divCount = divDenom - 1;
		if (divCount < 0)
			divCount = 0;
		Vector2 v = ((RectTransform)transform).sizeDelta;
		if (resizeRectToCount == 0)
			v.y = (divCount * spaceBetweenElements) + (divDenom * sizeOfElements) + padding;
		if (resizeRectToCount == 1)
			v.x = (divCount * spaceBetweenElements) + (divDenom * sizeOfElements) + padding;
		((RectTransform)transform).sizeDelta = v;
	}

	public int GetIndex(GameObject itm)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] == itm)
				return i;
		}
		return -1;
	}

	public int GetIndexByChild(Transform child)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (child.IsChildOf(items[i].transform) || child == items[i].transform)
				return i;
		}
		return -1;
	}


	private bool IsEmpty()
	{
		if (items == null || items.Length == 0)
		{
			return true;
		}

		return false;
	}

	private void AddDeficit(int desiredQuantity, int currentQuantity)
	{
		// Starts at the current count, so nothing is created when the pool is already big enough.
		for (int i = currentQuantity; i < desiredQuantity; i++)
		{
			GameObject newItem = GameObject.Instantiate(sourceItem);
			// worldPositionStays false keeps the clone's local layout values the same as the
			// template's.
			newItem.transform.SetParent(sourceItem.transform.parent, false);
			newItem.SetActive(true);

			items = HelperMonkey.PushToArray(items, newItem);
		}
	}

	private void HideExcess(int desiredQuantity)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (i < desiredQuantity)
			{
				items[i].gameObject.SetActive(true);
			}
			else
			{
				items[i].gameObject.SetActive(false);
			}
		}
	}

	public void PagingOffset(int start, int end)
	{
		// Shows items with start <= i < end, so 5 and 10 show items 5 to 9. currentSize is not
		// consulted, so an end beyond it re-shows hidden extras.
		for (int i = 0; i < items.Length; i++)
		{
			if (i < start)
			{
				items[i].SetActive(false);
				continue;
			}

			if (i >= end)
			{
				items[i].SetActive(false);
				continue;
			}

			items[i].SetActive(true);
		}
	}

	public List<T> GetComponentsInItems<T>()
	{
		List<T> outList = new List<T>();
		for (int i = 0; i < items.Length; i++)
		{
			// Only active items, so hidden or paged-out ones are left out.
			if (items[i].activeSelf)
			{
				outList.Add(items[i].GetComponent<T>());
			}
		}
		return outList;
	}
}
