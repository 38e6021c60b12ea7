/*
 * Round-trips a ShopInventory.ShopItem. The item becomes a GetRef string and comes back through
 * LoadRef, while quantity and the two flags copy directly. Save stores the int from SaveThis in
 * the item's savedIndex.
 */
using System;

namespace OobSave
{
	[Serializable]
	public class ShopInventoryShopItem_Save : SaveyDavey
	{
		public string item;

		public int quantity;

		public bool multiBuy;

		public bool onSale;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				ShopInventory.ShopItem shopItem = source as ShopInventory.ShopItem;
				item = GetRef(shopItem.item);
				quantity = shopItem.quantity;
				multiBuy = shopItem.multiBuy;
				onSale = shopItem.onSale;
				shopItem.savedIndex = SM().SaveThis(SD().listOfShopInventoryShopItem, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				ShopInventory.ShopItem shopItem = d as ShopInventory.ShopItem;
				// A null or wrong-type target is replaced with a new ShopItem before any field is
				// written.
				if (shopItem == null)
				{
					shopItem = new ShopInventory.ShopItem();
				}
				shopItem.item = (CollectableItem)(object)LoadRef(item);
				shopItem.quantity = quantity;
				shopItem.multiBuy = multiBuy;
				shopItem.onSale = onSale;
				loaded = shopItem;
				isLoaded = true;
			}
		}
	}
}
