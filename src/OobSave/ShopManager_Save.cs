/*
 * Saves and restores a ShopManager's fourteen shop inventories and five tier numbers. Each shop is
 * stored as the int that GetSaved returns for that ShopInventory. Load turns each int back into a
 * ShopInventory through SD().listOfShopInventory, the same list ShopInventory_Save registers
 * itself in. Tiers are plain ints copied both ways. A new shop on the manager needs a matching
 * field here, a GetSaved line in Save and a GetLoadedObject line in Load, or its value will not
 * survive a save and load.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[Serializable]
	public class ShopManager_Save : SaveyDavey
	{
		public int frunbunsShop;

		public int peaksnubsShop;

		public int mimpinsShop;

		public int seedShop;

		public int clothingShop;

		public int furnitureShop;

		public int hairShop;

		public int cafeShop;

		public int mamooniaSeedShop;

		public int vampireBentoShop;

		public int poltShop;

		public int mossproutsShop;

		public int nullwhereShop;

		public int wilbaShop;

		public int meedsSeedsTier;

		public int hairShopTier;

		public int clothingShopTier;

		public int furnitureShopTier;

		public int decorTier;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				ShopManager shopManager = source as ShopManager;
				frunbunsShop = SM().GetSaved(shopManager.frunbunsShop);
				peaksnubsShop = SM().GetSaved(shopManager.peaksnubsShop);
				mimpinsShop = SM().GetSaved(shopManager.mimpinsShop);
				seedShop = SM().GetSaved(shopManager.seedShop);
				clothingShop = SM().GetSaved(shopManager.clothingShop);
				furnitureShop = SM().GetSaved(shopManager.furnitureShop);
				hairShop = SM().GetSaved(shopManager.hairShop);
				cafeShop = SM().GetSaved(shopManager.cafeShop);
				mamooniaSeedShop = SM().GetSaved(shopManager.mamooniaSeedShop);
				vampireBentoShop = SM().GetSaved(shopManager.vampireBentoShop);
				poltShop = SM().GetSaved(shopManager.poltShop);
				mossproutsShop = SM().GetSaved(shopManager.mossproutsShop);
				nullwhereShop = SM().GetSaved(shopManager.nullwhereShop);
				wilbaShop = SM().GetSaved(shopManager.wilbaShop);
				// Tier values are copied as they are. No range is checked here, so whatever int
				// the manager held is restored unchanged.
				meedsSeedsTier = shopManager.meedsSeedsTier;
				hairShopTier = shopManager.hairShopTier;
				clothingShopTier = shopManager.clothingShopTier;
				furnitureShopTier = shopManager.furnitureShopTier;
				decorTier = shopManager.decorTier;
				shopManager.savedIndex = SM().SaveThis(SD().listOfShopManager, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			ShopManager shopManager = d as ShopManager;
			// The UnityEngine.Object comparison also treats a destroyed manager as null. A new
			// GameObject is then created to host a fresh ShopManager component, which adds an
			// object to the current scene.
			if ((UnityEngine.Object)shopManager == (UnityEngine.Object)null)
			{
				shopManager = new GameObject().AddComponent<ShopManager>();
			}
			// Each shop is looked up by its saved int in SD().listOfShopInventory and assigned to
			// the field of the same name.
			shopManager.frunbunsShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(frunbunsShop, SD().listOfShopInventory);
			shopManager.peaksnubsShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(peaksnubsShop, SD().listOfShopInventory);
			shopManager.mimpinsShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(mimpinsShop, SD().listOfShopInventory);
			shopManager.seedShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(seedShop, SD().listOfShopInventory);
			shopManager.clothingShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(clothingShop, SD().listOfShopInventory);
			shopManager.furnitureShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(furnitureShop, SD().listOfShopInventory);
			shopManager.hairShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(hairShop, SD().listOfShopInventory);
			shopManager.cafeShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(cafeShop, SD().listOfShopInventory);
			shopManager.mamooniaSeedShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(mamooniaSeedShop, SD().listOfShopInventory);
			shopManager.vampireBentoShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(vampireBentoShop, SD().listOfShopInventory);
			shopManager.poltShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(poltShop, SD().listOfShopInventory);
			shopManager.mossproutsShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(mossproutsShop, SD().listOfShopInventory);
			shopManager.nullwhereShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(nullwhereShop, SD().listOfShopInventory);
			shopManager.wilbaShop = SM().GetLoadedObject<ShopInventory, ShopInventory_Save>(wilbaShop, SD().listOfShopInventory);
			shopManager.meedsSeedsTier = meedsSeedsTier;
			shopManager.hairShopTier = hairShopTier;
			shopManager.clothingShopTier = clothingShopTier;
			shopManager.furnitureShopTier = furnitureShopTier;
			shopManager.decorTier = decorTier;
			// loaded and isLoaded are set only after every field is written. Any later Load call
			// returns early, and the complete manager is already in loaded.
			loaded = shopManager;
			isLoaded = true;
		}
	}
}
