/*
 * Flattens a ShopInventory asset for saving and rebuilds it. Enum fields become ints, hidden items
 * and packs become GetRef string arrays, and the available ShopItems become ints from
 * GetSavedObjects_FromArray. The asset name is also kept, so a rebuilt instance carries it. Load
 * reads availableItems back through SD().listOfShopInventoryShopItem, which is the list that
 * ShopInventoryShopItem_Save registers into.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[Serializable]
	public class ShopInventory_Save : SaveyDavey
	{
		public int storeType;

		public int shopTag;

		public string[] hiddenItems;

		public int[] availableItems;

		public bool everFilled;

		public int sceneTag;

		public string[] packs;

		public string name;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				ShopInventory shopInventory = source as ShopInventory;
				storeType = (int)shopInventory.storeType;
				shopTag = (int)shopInventory.shopTag;
				hiddenItems = this.GetRefs_FromArray(shopInventory.hiddenItems);
				availableItems = SM().GetSavedObjects_FromArray(shopInventory.availableItems);
				everFilled = shopInventory.everFilled;
				sceneTag = (int)shopInventory.sceneTag;
				packs = this.GetRefs_FromArray(shopInventory.packs);
				// The name is stored because a ScriptableObject created in Load would otherwise
				// not carry the saved name.
				name = ((UnityEngine.Object)shopInventory).name;
				shopInventory.savedIndex = SM().SaveThis(SD().listOfShopInventory, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			ShopInventory shopInventory = d as ShopInventory;
			// The UnityEngine.Object comparison also treats a destroyed asset as null. In that
			// case a new ScriptableObject is created instead of writing to the destroyed one.
			if ((UnityEngine.Object)shopInventory == (UnityEngine.Object)null)
			{
				shopInventory = ScriptableObject.CreateInstance<ShopInventory>();
				((UnityEngine.Object)shopInventory).name = name;
			}
			shopInventory.storeType = (ShopInventory.StoreType)storeType;
			shopInventory.shopTag = (ShopPack.ShopTag)shopTag;
			shopInventory.hiddenItems = this.LoadRefs_ToArray<CollectableItem>(hiddenItems);
			shopInventory.availableItems = SM().GetLoadedObjects_ToArray<ShopInventory.ShopItem, ShopInventoryShopItem_Save>(availableItems, SD().listOfShopInventoryShopItem);
			shopInventory.everFilled = everFilled;
			shopInventory.sceneTag = (SceneTag)sceneTag;
			shopInventory.packs = this.LoadRefs_ToArray<ShopPack>(packs);
			((UnityEngine.Object)shopInventory).name = name;
			loaded = shopInventory;
			isLoaded = true;
		}
	}
}
