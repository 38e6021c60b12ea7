/*
 * Keeps the serialized list of every collectable item and answers lookups by scanning that array
 * from the start. Lookups by crop, seed, name or UUID return the first match or null, and tag,
 * merchant and filter queries return new collections on each call. Accessory and decor lists are
 * built on first request and kept in non-serialized fields, so later changes to items are not
 * reflected in them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FullItemLibrary : ScriptableObject
{
	/// <summary>
	/// Scanned in order by every lookup below, so when entries collide the earlier one wins.
	/// </summary>
	public CollectableItem[] items;

	/// <summary>
	/// Not saved with the asset; it is reassigned on every GetFurnitureShopItems call rather than
	/// read back.
	/// </summary>
	[NonSerialized]
	private CollectableItem[] furnitureShopItems;

	[NonSerialized]
	private CollectableItem[] oobletAccessories;

	[NonSerialized]
	private CollectableItem[] outerDecor;

	[NonSerialized]
	private CollectableItem[] innerDecor;

	/// <summary>
	/// Reaches the shared instance through the DataManager singleton.
	/// </summary>
	public static FullItemLibrary Get()
	{
		return DataManager.I().FullItemLibrary();
	}

	public HarvestedItem GetCropItem(WorldItemManager.CropTag n)
	{
		for (int i = 0; i < items.Length; i++)
		{
			// Compares exact runtime types, so a subclass of HarvestedItem is not matched.
			if (items[i].GetType() == typeof(HarvestedItem))
			{
				HarvestedItem harvestedItem = items[i] as HarvestedItem;
				if (harvestedItem.associatedCrop2 == n)
				{
					return harvestedItem;
				}
			}
		}
		return null;
	}

	public CollectableItem[] GetFurnitureShopItems()
	{
		List<CollectableItem> list = new List<CollectableItem>();
		for (int i = 0; i < items.Length; i++)
		{
			// Skips null slots, and the exact type test leaves out subclasses of PlaceableItem.
			if (!(items[i] == null) && items[i].GetType() == typeof(PlaceableItem))
			{
				list.Add(items[i]);
			}
		}
		furnitureShopItems = list.ToArray();
		return furnitureShopItems;
	}

	public CollectableItem[] GetOobletAccessories()
	{
		// After the first call the cached array is returned unchanged, even if items has changed
		// since.
		if (oobletAccessories != null)
		{
			return oobletAccessories;
		}
		List<CollectableItem> list = new List<CollectableItem>();
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].GetType() == typeof(OobletAccessory))
			{
				list.Add(items[i]);
			}
		}
		oobletAccessories = list.ToArray();
		return oobletAccessories;
	}

	public CollectableItem[] GetOuterDecor()
	{
		if (outerDecor != null)
		{
			return outerDecor;
		}
		// Builds the cache from ItemLibrary's exterior-decor predicate on first use.
		outerDecor = GetFilteredItemList(ItemLibrary.ItemIsExteriorDecor).ToArray();
		return outerDecor;
	}

	public CollectableItem[] GetInnerDecor()
	{
		if (innerDecor != null)
		{
			return innerDecor;
		}
		innerDecor = GetFilteredItemList(ItemLibrary.ItemIsInteriorDecor).ToArray();
		return innerDecor;
	}

	public CollectableItem GetItem(string n)
	{
		for (int i = 0; i < items.Length; i++)
		{
			// Case-insensitive: "Chair" and "chair" both match an asset named "CHAIR".
			if (!(items[i] == null) && items[i].name.ToLower() == n.ToLower())
			{
				return items[i];
			}
		}
		// A miss logs a warning and returns null, so callers must check the result.
		Debug.LogWarning("couldn't find item");
		return null;
	}

	public CollectableItem GetItemByUUID(string uuid)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (!(items[i] == null) && items[i].referenceUUID == uuid)
			{
				return items[i];
			}
		}
		Debug.LogWarning("couldn't find item");
		return null;
	}

	public SeedItem GetSeedItem(WorldItemManager.CropTag n)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (!(items[i] == null) && items[i].GetType() == typeof(SeedItem))
			{
				SeedItem seedItem = items[i] as SeedItem;
				if (seedItem.associatedCrop == n)
				{
					return seedItem;
				}
			}
		}
		return null;
	}

	public CollectableItem[] GetItemsTaggedWith(ItemTag tag)
	{
		List<CollectableItem> list = new List<CollectableItem>();
		for (int i = 0; i < items.Length; i++)
		{
			if (!(items[i] == null) && items[i].IsTaggedAs(tag))
			{
				list.Add(items[i]);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Returns a new list; each item is tested by whether its sellTypes collection contains the
	/// given type.
	/// </summary>
	public List<CollectableItem> GetItemsByMerchantTag(MerchantData.MerchantSellType sellType)
	{
		List<CollectableItem> list = new List<CollectableItem>();
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].sellTypes.Contains(sellType))
			{
				list.Add(items[i]);
			}
		}
		return list;
	}

	public List<CollectableItem> GetFilteredItemList(ItemFilterDelegate filterDelegate)
	{
		List<CollectableItem> list = new List<CollectableItem>();
		for (int i = 0; i < items.Length; i++)
		{
			// The delegate is called on every entry, null slots included.
			if (filterDelegate(items[i]))
			{
				list.Add(items[i]);
			}
		}
		return list;
	}
}
